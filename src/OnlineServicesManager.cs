/*
 * A Unity singleton component that holds the feature sub-managers and sends player actions to the
 * Gamedonia backend. Most request methods first call IsOnline. IsOnline reports false at once when
 * OfflineMode is set. Otherwise the method runs a named server script or user query. After a
 * change that succeeds, many methods re-read the user with GamedoniaUsers.GetMe, turn its profile
 * dictionary into PlayerProfileData with DictionaryToObject, and cache it through GlobalAppData's
 * gameDataHandler before they call back. The static accessors read fields of the single instance
 * that Awake sets, so they depend on Awake having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class OnlineServicesManager : MonoBehaviour {
    #region READONLY PROPERTIES
    /// <summary>
    /// Null until the first Awake runs. Any static sub-manager accessor used before then throws
    /// NullReferenceException.
    /// </summary>
    public static OnlineServicesManager OnlineServicesManagerInstance { get; private set; }

    public static OnlineServicesLoginManager LoginManager {
        get { return OnlineServicesManagerInstance.m_LoginManager; }
    }    

    public static OnlineServicesMultiplayManager MultiplayManager {
        get { return OnlineServicesManagerInstance.m_MultiplayManager; }
    }    

    public static OnlineServicesMissionManager MissionManager {
        get { return OnlineServicesManagerInstance.m_MissionManager; }
    }

    public static OnlineServicesPurchaseManager PurchaseManager {
        get { return OnlineServicesManagerInstance.m_PurchaseManager; }
    }

    public static OnlineServicesAchievementManager AchievementManager {
        get { return OnlineServicesManagerInstance.m_AchievementManager; }
    }

    public static OnlineServicesMailManager MailManager {
        get { return OnlineServicesManagerInstance.m_MailManager; }
    }

    /// <summary>
    /// This is static, so it is shared across scenes and instances. While true, IsOnline reports
    /// false without any network check, and every method that calls it takes its offline branch.
    /// </summary>
    private static bool _bIsOfflineMode = false;
    public static bool OfflineMode {
        get { return _bIsOfflineMode; }
        set { _bIsOfflineMode = value; }
    }
    #endregion

    #region DATA MEMBERS
    /// <summary>
    /// Field initializers build these when the component is constructed. A duplicate that Awake
    /// later destroys still builds its own set, but the static accessors only ever expose the
    /// singleton's set.
    /// </summary>
    OnlineServicesLoginManager m_LoginManager = new OnlineServicesLoginManager();
    OnlineServicesMultiplayManager m_MultiplayManager = new OnlineServicesMultiplayManager();
    OnlineServicesMissionManager m_MissionManager = new OnlineServicesMissionManager();
    OnlineServicesPurchaseManager m_PurchaseManager = new OnlineServicesPurchaseManager();
    OnlineServicesAchievementManager m_AchievementManager = new OnlineServicesAchievementManager();
    OnlineServicesMailManager m_MailManager = new OnlineServicesMailManager();
    #endregion

    #region MONOBEHAVIOUR MESSAGES

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads. Any later copy destroys
    /// its whole GameObject, not just this component, so other components on that object go too.
    /// </summary>
    void Awake() {
        if (OnlineServicesManagerInstance == null) {
            OnlineServicesManagerInstance = this;
            DontDestroyOnLoad(this);
        }
        else if (OnlineServicesManagerInstance != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Start follows Awake, so the singleton is already assigned when the purchase handlers are
    /// reached through the static accessor.
    /// </summary>
    void Start() {
        m_LoginManager.InitFacebook();
        PurchaseManager.InitializeInAppPurchaseHandlers();
    }
    #endregion

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// When offline, the callback runs synchronously. Otherwise Gamedonia calls it later, so
    /// callers must handle both timings. The callback is not null-checked here.
    /// </summary>
    public static void IsOnline(Action<bool> callback) {
        if (OfflineMode) {
            callback(false);
            return;
        }

        Gamedonia.isInternetConnectionAvailable(callback);
    }
    #endregion

    #region SERVER REQUESTS
    #region REST

    #region PLAYER PROFILE
    static Action<bool> ProfileRequestCompleteCallback;
    static Action<bool, object> EconomyRequestCompleteCallback;


    /// <summary>
    /// maxFuel is refreshed before the profile is serialized, so the server receives the current
    /// cap. The callback gets the server's success flag. It gets false when offline, and then no
    /// upload is tried.
    /// </summary>
    public void UpdateLocalProfileToServer(Action<bool> updateCompleteCallback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                PlayerProfileData userProfile = GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile;
                // This writes into the cached profile object itself, so the local copy changes
                // even when the upload later fails.
                userProfile.maxFuel = GlobalAppData.GlobalAppDataInstance.GetMaxFuel();
                // Every public property of the profile becomes a key, so the upload sends the
                // whole profile, not only changed fields.
                Dictionary<string, object> dictToUse = ObjectToDictionary(userProfile);
                GamedoniaUsers.UpdateUser(dictToUse, (bool success) => {
                    if (success) {
                        // The data handler is notified only after the server accepts the update.
                        GlobalAppData.GlobalAppDataInstance.gameDataHandler.OnProfileUpdated();
                    }

                    if (updateCompleteCallback != null)
                        updateCompleteCallback(success);
                }, false);
            }
            else if (updateCompleteCallback != null)
                updateCompleteCallback(false);
        });
    }

    /// <summary>
    /// Each public property of T is matched to a key by case-insensitive name, so key "LoginCount"
    /// fills property loginCount. Keys with no matching property are ignored. Properties with no
    /// key keep their default value. Convert.ChangeType converts the value to the property's type,
    /// for example a boxed long 5 from the server into int 5. A value it cannot convert, such as
    /// null for an int, throws InvalidCastException.
    /// </summary>
    public static T DictionaryToObject<T>(Dictionary<string, object> dict) where T : new() {
        T obj = new T();
        PropertyInfo[] properties = obj.GetType().GetProperties();
        foreach (PropertyInfo property in properties) {
            // If two keys differ only by case, First takes whichever the dictionary enumerates
            // first.
            if (dict.Any(x => x.Key.Equals(property.Name, StringComparison.OrdinalIgnoreCase))) {
                var item = dict.First(x => x.Key.Equals(property.Name, StringComparison.OrdinalIgnoreCase));
                Type t = obj.GetType().GetProperty(property.Name).PropertyType;
                //account for nullable types
                Type underlyingType = Nullable.GetUnderlyingType(t) ?? t;
                object safeValue = Convert.ChangeType(item.Value, underlyingType);
                obj.GetType().GetProperty(property.Name).SetValue(obj, safeValue, null);
            }
        }
        return obj;
    }

    /// <summary>
    /// Only public properties are copied, keyed by their exact names. Fields are not included, and
    /// a null argument throws. Values are stored as the getters return them, so reference-type
    /// values are shared with the source object.
    /// </summary>
    public static Dictionary<string, object> ObjectToDictionary(object objectToConvert) {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        PropertyInfo[] properties = objectToConvert.GetType().GetProperties();
        foreach (PropertyInfo property in properties) {
            dict.Add(property.Name, property.GetValue(objectToConvert, null));
        }
        return dict;
    }

    /// <summary>
    /// This makes no IsOnline check and relies on GetMe reporting failure. On success the cached
    /// profile is replaced wholesale by the converted server profile before the callback sees true.
    /// </summary>
    public void GetLatestProfileFromServer(Action<bool> callback) {
        GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) => {
            if (GetUserSuccess) {
                GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(DictionaryToObject<PlayerProfileData>(userData.profile));
                if (callback != null)
                    callback(true);
            }
            else if (callback != null)
                callback(false);

        });
    }
    #endregion

    #region LOGIN REWARDS
    /// <summary>
    /// The continuation runs only after the reward data is stored. On a failed request or when
    /// offline, only a warning is logged and the continuation is never called.
    /// </summary>
    public void GetLoginRewardData(Action continueWithRewardPrep) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaScripts.Run("requestloginrewardsdata", null, (bool bSuccess, object data) => {
                    if (bSuccess) {
                        // If the response is not a dictionary, `as` yields null and the next index
                        // throws.
                        Dictionary<string, object> rewardData = data as Dictionary<string, object>;
                        int serverLoginCount;
                        // A missing key throws; a value that does not parse leaves the count at 0
                        // rather than failing.
                        int.TryParse(rewardData["loginCount"].ToString(), out serverLoginCount);
                        LoginRewardsData loginReward = new LoginRewardsData();
                        loginReward.loginCount = serverLoginCount;
                        // The lists are kept as raw List<object>. They become null if the server
                        // sends another type for these keys.
                        loginReward.rewardsCollected = rewardData["rewardsCollected"] as List<object>;
                        loginReward.loginRewards = rewardData["loginRewards"] as List<object>;
                        GlobalAppData.GlobalAppDataInstance.DailyLoginRewardData = loginReward;
                        if (continueWithRewardPrep != null) continueWithRewardPrep();
                    }
                    else  Debug.LogWarning("Error getting login reward data");
                });
            }
            else Debug.LogWarning("No internet connection available");
        });
    }
    /// <summary>
    /// The server awards the item, and then the profile is re-read so the local cache shows it. The
    /// callback gets true only when both steps succeed.
    /// </summary>
    public void AddItemToProfile(string itemID, int amount, Action<bool> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"itemID", itemID},
                    {"amount", amount}
                };

                GamedoniaScripts.Run("awarditemtoprofile", parameters, (bool bSuccess, object data) => {
                    if (bSuccess) {
                        GetLatestProfileFromServer((bool bGetProfileSuccess) => {
                            if (bGetProfileSuccess) {
                                if (callback != null)
                                    callback(true);
                            }
                            else if (callback != null)
                                callback(false);
                        });
                    }
                    else if (callback != null)
                        callback(false);
                });
            }
            else if (callback != null)
                callback(false);
        });
    }

    /// <summary>
    /// Only rewardIndex is sent. It is handed back to the callback with the server result so the
    /// caller knows which reward the result belongs to. When offline, a warning is logged and the
    /// callback is not invoked.
    /// </summary>
    public void RedeemLoginReward(string userID, int rewardIndex, Action<bool, int> OnCompleteCallback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"rewardIndex", rewardIndex}
                };
                GamedoniaScripts.Run("redeemloginreward", parameters, (bool success, object data) => {
                    if (OnCompleteCallback != null)
                        OnCompleteCallback(success, rewardIndex);
                });
            }
            else   Debug.LogWarning("No internet connection available");
        });
    }
    #endregion

    #region TIMED REWARD MECHANIC
    /// <summary>
    /// Parses the server's timed-reward state into TimedRewardsData, stores it globally and starts
    /// the countdown. Failure or offline only logs a warning and skips completeCallback.
    /// </summary>
    public void GetTimedRewardData(Action completeCallback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaScripts.Run("requesttimedrewardsinformation", null, (bool bSuccess, object data) => {
                    if (bSuccess) {
                        Dictionary<string, object> responseData = data as Dictionary<string, object>;

                        TimedRewardsData timeRewards = new TimedRewardsData();
                        int value;
                        // `value` is reused for each field. TryParse sets it to 0 on failure, so a
                        // bad field reads as 0, not as the previous field's number.
                        int.TryParse(responseData["indexOfAwaitingReward"].ToString(), out value);
                        timeRewards.indexOfAwaitingReward = value;
                        int.TryParse(responseData["timeUntilNextRewardInSeconds"].ToString(), out value);
                        // This receives the server's timeUntilNextRewardInSeconds number
                        // unchanged, with no unit conversion.
                        timeRewards.timeUntilNextRewardInMiliseconds = value;
                        timeRewards.rewards = new List<TimedReward>();
                        List<object> rewardsData = responseData["rewards"] as List<object>;

                        List<TimedReward> rewards = new List<TimedReward>();
                        foreach (object obj in rewardsData) {
                            Dictionary<string, object> rewardEntry = obj as Dictionary<string, object>;
                            TimedReward item = new TimedReward();
                            // Unlike the TryParse fields, Convert.ToInt32 throws on an index it
                            // cannot convert.
                            item.index = Convert.ToInt32(rewardEntry["index"]);
                            item.ID = rewardEntry["ID"].ToString();
                            int.TryParse(rewardEntry["Amount"].ToString(), out value);
                            item.Amount = value;
                            int.TryParse(rewardEntry["Time"].ToString(), out value);
                            item.Time = value;
                            rewards.Add(item);

                        }
                        // OrderBy is stable. Entries that arrive with index 2, 0, 1 are stored as
                        // 0, 1, 2, and equal indexes keep their server order.
                        var sortedRewards = rewards.OrderBy((TimedReward a) => { return a.index; });
                        foreach (TimedReward timedReward in sortedRewards) {
                            timeRewards.rewards.Add(timedReward);
                        }

                        GlobalAppData.GlobalAppDataInstance.TimedRewards = timeRewards;
                        // The countdown is started only after the new data has been assigned.
                        GlobalAppData.GlobalAppDataInstance.StartTimedRewardsCountdown();

                        if (completeCallback != null) {
                            completeCallback();
                            // This clears the captured parameter, so the same closure cannot
                            // invoke the callback a second time.
                            completeCallback = null;
                        }
                    }
                    else  Debug.LogWarning("FAILED TO GET TIMED REWARD DATA");
                });
            }
            else Debug.LogWarning("No internet connection available");
        });
    }


    /// <summary>
    /// The reward is redeemed, the profile is re-read and cached, and then GetTimedRewardData is
    /// called with this callback. The callback therefore fires only after all three steps succeed.
    /// Any failure logs a warning and the callback is dropped.
    /// </summary>
    public void RedeemTimedReward(Action callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaScripts.Run("redeemtimedreward", null, (bool bSuccess, object data) => {
                    if (bSuccess) {
                        GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) => {
                            if (GetUserSuccess) {
                                GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(DictionaryToObject<PlayerProfileData>(userData.profile));
                                GetTimedRewardData(callback);
                            }
                            else
                              Debug.LogWarning("FAILED TO GET UPDATED PROFILE");
                        });
                    }
                    else
                        Debug.LogWarning("Failed To redeem timed Reward");
                });

            }
            else Debug.LogWarning("No internet connection available");
        });
    }
    #endregion

    #region DAILY MISSION
    public void RequestDailyMissionsData(Action<bool> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                int numberOfMissions = GlobalAppData.GlobalAppDataInstance.GetNumberOfDailyMissions();
                // With zero missions the method reports success without calling the server.
                if (numberOfMissions == 0) {
                    if (callback != null)
                        callback(true);
                
                    return;
                }
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"numberOfMissions", numberOfMissions}
                };
                GamedoniaScripts.Run("requestdailymissions", parameters, (bool success, object data) => {
                    if (success) {
                        List<object> responseData = data as List<object>;

                        // Missions are appended to the existing global list, which is not cleared
                        // here, so repeated calls add more entries. A response that is not a list
                        // is null here and makes this loop throw.
                        foreach (object obj in responseData) {
                            Dictionary<string, object> missionDef = obj as Dictionary<string, object>;
                            // Each mission definition goes through the same case-insensitive
                            // property mapping as the profile.
                            DailyMissionsData dailyMission = DictionaryToObject<DailyMissionsData>(missionDef);
                            GlobalAppData.GlobalAppDataInstance.dailyMission.Add(dailyMission);
                        }
                        if (callback != null)
                            callback(true);
                    }
                    else {
                        if (callback != null)
                            callback(false);

                        Debug.LogWarning("FAILED TO CREATE GET DAILY MISSIONS");
                    }
                });

            }
            else {
                if (callback != null)
                    callback(false);
                Debug.LogWarning("No internet connection available");
            }
        });
    }
    #endregion


    #region SUPPLY CRATE
    //buying specific crates
    public void RequestLootItem(string lootTableID, float scBoost, Action<bool, string[], int> callback) {
        // Buys from the named loot table. The profile is re-read before the callback so the cache
        // reflects the purchase. The item IDs and amount come from the script's own response, not
        // from the profile. Every failure path reports false, null and 0.
        IsOnline((bool bOnline) => {
            if (bOnline) {
                // The fractional boost is sent as a whole percent: 0.25 becomes 25.
                // Mathf.RoundToInt rounds halves to even, so 0.125 gives 12.5 and then 12.
                int scBoostPercent = Mathf.RoundToInt(scBoost * 100);

                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"lootTableID", lootTableID},
                    {"scBoost", scBoostPercent}
                };
                GamedoniaScripts.Run("requestlootitem", parameters, (bool success, object data) => {
                    if (success) {
                        GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) => {
                            if (GetUserSuccess) {
                                GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(DictionaryToObject<PlayerProfileData>(userData.profile));
                                if (callback != null) {
                                    Dictionary<string, object> lootResult = data as Dictionary<string, object>;
                                    // The itemID value is passed on as its string form to be split
                                    // into IDs.
                                    string[] ids = GlobalAppData.GlobalAppDataInstance.gameDataHandler.convertObjectToStringArray(lootResult["itemID"].ToString());
                                    int amount = 0;
                                    // An amount that does not parse stays 0, but the callback
                                    // still reports success.
                                    int.TryParse(lootResult["amount"].ToString(), out amount);
                                    callback(true, ids, amount);
                                }
                            }
                            else if (callback != null)
                                callback(false, null, 0);
                        });
                    }
                    else if (callback != null)
                        callback(false, null, 0);
                });
            }
            else {
                Debug.LogWarning("No internet connection available");
                if (callback != null)
                    callback(false, null, 0);
            }
        });
    }
    #endregion


    #region SESSION BUFF
    /// <summary>
    /// Returns the server's result as a string, with no profile refresh. If a successful response
    /// carries null data, ToString throws.
    /// </summary>
    public void AwardRandomSessionBuff(Action<bool, string> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaScripts.Run("awardrandomsessionbuff", null, (bool success, object data) => {
                    if (success) {
                        if (callback != null)
                            callback(true, data.ToString());
                    }
                    else if (callback != null)
                        callback(false, string.Empty);
                });
            }
            else {
                Debug.LogWarning("No internet connection available");
                if (callback != null)
                    callback(false, string.Empty);
            }
        });
    }

    /// <summary>
    /// The buff is consumed on the server, and the profile is re-read so the local cache no longer
    /// shows it. The callback is true only when both calls succeed.
    /// </summary>
    public void UseSessionBuff(string buffID, Action<bool> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"id", buffID},
                };
                GamedoniaScripts.Run("usesessionbuff", parameters, (bool success, object data) => {
                    if (success) {
                        GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) => {
                            if (GetUserSuccess) {
                                GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(DictionaryToObject<PlayerProfileData>(userData.profile));
                                if (callback != null)
                                    callback(true);
                            }
                            else if (callback != null)
                                callback(false);
                        });
                    }
                    else if (callback != null)
                        callback(false);
                });
            }
            else {
                Debug.LogWarning("No internet connection available");
                if (callback != null)
                    callback(false);
            }
        });
    }

    #endregion

    #region PLANE UPGRADE
    /// <summary>
    /// The plane is upgraded on the server and then the profile is re-read. When offline, the
    /// callback gets false and no warning is logged.
    /// </summary>
    public void levelUpPlane(int index, Action<bool> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"planeIndex", index},
                };
                GamedoniaScripts.Run("levelupplane", parameters, (bool success, object data) => {
                    if (success) {
                        GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) => {
                            if (GetUserSuccess) {
                                GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(DictionaryToObject<PlayerProfileData>(userData.profile));
                                if (callback != null)
                                    callback(true);
                            }
                            else if (callback != null)
                                callback(false);
                        });
                    }
                    else if (callback != null)
                        callback(false);
                });
            }
            else if (callback != null)
                callback(false);
        });
    }
    #endregion
    #endregion

    #region GAMEDONIA DIRECT QUERIES
    /// <summary>
    /// Text longer than 1000 characters is cut before the connectivity check. A 1500-character
    /// message sends its first 1000. A null feedback throws at the Length check.
    /// </summary>
    public void CollectUserFeedback(string feedback, Action<bool> callback) {
        string txtToSend = feedback;
        int maxTextCountToSend = 1000;
        if (feedback.Length > maxTextCountToSend) {
            txtToSend = feedback.Substring(0, maxTextCountToSend);
        }
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"feedback", txtToSend},
                };
                GamedoniaScripts.Run("gatherfeedback", parameters, (bool success, object data) => {
                    if (callback != null)
                        callback(success);
                });
            }
            else if (callback != null)
                callback(false);
        });
    }

    /// <summary>
    /// GET_LATEST searches with the empty query "{}", which places no filter on the collection. Any
    /// other job filters on jobName equal to the enum member's name. The doubled braces in the
    /// format string produce literal braces. The callback is not null-checked.
    /// </summary>
    public static void GetScheduledJobsInfo(ScheduledJobInfo.Job eJob, Action<bool, IList> callback) {
        //build query
        string strQuery = "{}";
        string strCollectionName = "ScheduledJobsInfo";
        if (eJob != ScheduledJobInfo.Job.GET_LATEST) {
            strQuery = string.Format("{{ jobName : '{0}' }}", eJob.ToString());
        }
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaData.Search( strCollectionName,  strQuery,(bool bSuccess, IList data) => {
                    if (bSuccess) {
                        callback(true, data);
                    }
                    else {
                        callback(false, null);
                        Debug.LogWarning("Search Failed.");
                    }
                });
            }
            else {                
                callback(false, null);
                Debug.LogWarning("No internet connection available");
            }
        });
    }

    /// <summary>
    /// On success, the script's response string is parsed with DateTime.Parse using the current
    /// culture. A null or unparseable string throws instead of reporting failure. Failure or
    /// offline passes false with the local DateTime.UtcNow, so callers still get a usable time.
    /// </summary>
    public static void GetServerTime(Action<bool, DateTime> callback) {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"Func", "GetServerTime"}
                };
                GamedoniaScripts.Run("accountsystem", parameters, (bool bSuccess, object data) => {
                    if (bSuccess) {
                        string strDate = data as string;
                        DateTime serverTime = DateTime.Parse(strDate);
                        callback(true, serverTime);
                    }
                    else {
                        callback(false, DateTime.UtcNow);
                    }
                });
            }
            else {
                callback(false, DateTime.UtcNow);
                Debug.LogWarning("No internet connection available");
            }
        });
    }

    /// <summary>
    /// Logs once the script returns, whether or not it succeeded. When offline, it does nothing.
    /// </summary>
    public static void CallTestFunction() {
        IsOnline((bool bOnline) => {
            if (bOnline) {
                GamedoniaScripts.Run("testfunction", null, (bool bSuccess, object data) => {
                    Debug.Log("called testfunction");
                });
            }
        });
    }
    #endregion
    #endregion
}

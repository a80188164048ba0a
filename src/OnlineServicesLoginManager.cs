/*
 * Signs the player in to the Gamedonia backend and wraps several of its server scripts.
 * GamedoniaLogin checks connectivity first. On Android and iPhone it runs Google Play Games
 * authentication, which leads to HandleAuthenticate; on other platforms it runs a Gamedonia silent
 * login. Both paths end in FinaliseLogin, which either creates a default profile or fetches the
 * existing one, caches it in the game data handler and reports through the caller's Action<bool,
 * string>. Version queries, the daily first-login check and the ad reward also ask
 * OnlineServicesManager.IsOnline and then run a named server script, often with a "Func" entry.
 * Every result arrives through nested asynchronous callbacks, so callers must continue their work
 * inside the callback and not after the call returns.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System;
using Facebook.Unity;
using UnityEngine.UI;
using AssetBundles;
using Bundle = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// The login flow stores no per-attempt state in fields; each step passes the caller's completion
/// callback down to the next step.
/// </summary>
public class OnlineServicesLoginManager
{
    public Text m_DebugText;

    private const string APP_ID = "YOUR_FACEBOOK_APP_ID";
    private static string[] READ_PERMISSIONS = new string[] { "read_stream", "read_friendlists" };

    private string fbUserName = null;
    private string fbUserId = null;

    static InitDelegate OnInitCompleteDelegate;

    static Action<bool> _OnGoogleSocialCompleteCallback;

    static Action<bool> _OnSocialAuthComplete;

    static Action<bool, object> _OnLinkGamedoniaUserComplete;
    static Action<bool, GDUserProfile> _OnGetGamedoniaUserComplete;

    /// <summary>
    /// Pairs the Google ID token with the Gamedonia user built around it. When no token is obtained
    /// both members stay at their defaults, and HandleAuthenticate treats a null userGamedonia as a
    /// failed login.
    /// </summary>
    private struct UserContainer
    {
        public string strSocialID { get; set; }
        public GDUser userGamedonia { get; set; }
    }

    /// <summary>
    /// Asks Play Games for an ID token asynchronously and builds a GDUser whose credentials carry
    /// that token. The callback fires inside GetIdToken's completion in both cases. On a null or
    /// empty token it receives an empty container rather than an error.
    /// </summary>
    private void _CreateNewGamedoniaUser(Action<UserContainer> callback)
    {       
        UserContainer user = new UserContainer();

        GDUser userGamedonia = new GDUser();
        Credentials credentials = new Credentials();
        userGamedonia.credentials = credentials;
        Debug.Log("[SSLog] Called GetIdToken.");
        GooglePlayGames.PlayGamesPlatform.Instance.GetIdToken((string idToken) => 
            {
            if (string.IsNullOrEmpty(idToken))
            {
                Debug.Log("[SSLog] null idToken");
                callback(user);
            }
            else
            {
                Debug.Log("[SSLog] idToken: " + idToken);

                credentials.google_token_id = idToken;

                user.userGamedonia = userGamedonia;
                // strSocialID holds the ID token itself, not a player id; HandleAuthenticate
                // passes it to LoginUserWithGoogle.
                user.strSocialID = idToken;

                callback(user);
            }
        });
    }

    /// <summary>
    /// Sets up Play Games with the default client configuration and activates it as the Social
    /// platform. AlmeliaSocialAuthenticate runs this on every attempt, before it reads
    /// Social.localUser.
    /// </summary>
    private void _InitGooglePlayPlatform()
    {
        Debug.Log("[SSLog] Start _InitGooglePlayPlatform");

        //     recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.Activate();

        Debug.Log("[SSLog] End _InitGooglePlayPlatform");
    }

    /// <summary>
    /// When offline it reports (false, null) without contacting the server; otherwise
    /// callVersionSystemScript produces the result.
    /// </summary>
    public void GetGameVersion(Action<bool, GameVersionData> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) =>
        {
            if (bOnline == true)
            {
                callVersionSystemScript(callback);
            }
            else
            {
                Debug.LogWarning("No internet connection available");
                callback(false, null);
            }
        });
    }

    /// <summary>
    /// Sends the version and the current platform name to the version script. Whatever data the
    /// script returns is dropped and only the success flag reaches the callback.
    /// </summary>
    public void ApplyAssetBundleVersion(string version, bool forceiOS, Action<bool> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) =>
            {
                if (bOnline == true)
                {
                    string platform = Utility.GetPlatformName();

                    var param = new Dictionary<string, object>(2) { { "Func", "ApplyAssetBundleVersion" } };
                    param.Add("version", version);
                    param.Add("platform", platform);

                    GamedoniaScripts.Run("versionsystem", param, (success, data) => { callback(success); });
                }
                else
                {
                    callback(false);
                }
            });
    }

    /// <summary>
    /// Runs after Google authentication. It builds a Gamedonia user from the ID token, tries
    /// CreateUser and then logs in with Google. Failures report E001 when authentication failed or
    /// no token was obtained, and E002 when the Gamedonia Google login fails. A successful login
    /// continues in FinaliseLogin, which makes the final report.
    /// </summary>
    private void HandleAuthenticate(bool bSuccessAuthenticate, Action<bool, string> cbLoginComplete)
    {
        if (bSuccessAuthenticate == true)
        {
            _CreateNewGamedoniaUser((UserContainer userContainer) =>
            {
                GDUser userGamedonia = userContainer.userGamedonia;
                if (userGamedonia == null)
                {
                    cbLoginComplete(false, "E001 - Failed to login.");
                    return;
                }

                Debug.Log("[SSLog] Called CreateUser.");
                GamedoniaUsers.CreateUser(userGamedonia, (bool bSuccessCreateUser) =>
                {                
                    Debug.Log("[SSLog] CreateUser result:" + bSuccessCreateUser);

                    // A failed CreateUser is only logged; the Google login below is attempted
                    // either way.
                    if (bSuccessCreateUser == false)
                    {
                        Debug.Log("[SSLog] CreateUser failed.");
                    }
                   
                    GamedoniaUsers.LoginUserWithGoogle(userContainer.strSocialID, (bool bSuccessLogin) =>
                    {          
                        if (bSuccessLogin == true)
                        {
                            Debug.Log("[SSLog] Social Login - success!");
                            FinaliseLogin(cbLoginComplete);
                        }
                        else
                        {
                            Debug.Log("[SSLog] Social Login - failure.");
                            if (cbLoginComplete != null)
                            {
                                cbLoginComplete(false, "E002 - Failed to login.");
                            }
                        }
                    });
                });
            });
        }
        else
        {
            Debug.Log("[SSLog] Authenticate failed!");
            cbLoginComplete(false, "E001 - Failed to login.");
        }
    }

    /// <summary>
    /// Skips the sign-in prompt when the local Social user is already authenticated. Otherwise a
    /// failed first Authenticate triggers exactly one retry through the single-argument overload.
    /// Only a second failure reports E003.
    /// </summary>
    public void AlmeliaSocialAuthenticate(Action<bool, string> cbLoginComplete)
    {
        _InitGooglePlayPlatform();

        if (Social.localUser.authenticated)
        {
            Debug.Log("[SSLog] localUser is already Authenticated");
            HandleAuthenticate(true, cbLoginComplete);
        }
        else
        {
            PlayGamesPlatform.Instance.Authenticate((bool bAuth) =>
                {
                    if (bAuth == true)
                    {
                        Debug.Log("[SSLog] PlayGamesPlatform.Authenticate success");
                        HandleAuthenticate(bAuth, cbLoginComplete);
                    }
                    else
                    {
                        PlayGamesPlatform.Instance.Authenticate((bool bAuthAgain) =>
                            {
                                if (bAuthAgain == true)
                                {
                                    Debug.Log("[SSLog] PlayGamesPlatform.Authenticate Again success");
                                    HandleAuthenticate(bAuthAgain, cbLoginComplete);
                                }
                                else
                                {
                                    cbLoginComplete(false, "E003 - Failed to login.");
                                }
                            });
                    }
                }, false);
        }
    }

    /// <summary>
    /// Authenticates with Gamedonia's silent credential type and no extra parameters, then joins
    /// the same FinaliseLogin path as the Google route. On failure the message carries no error
    /// code.
    /// </summary>
    public void AlmeliaSilentAuthenticate(Action<bool, string> cbLoginComplete)
    {
        Debug.Log("[SSLog] Silent Login!");
        GamedoniaUsers.Authenticate(Gamedonia.CredentialsType.Silent, new Dictionary<string, object>(), (bool success) =>
            {
             
                if (success == true)
                {
                    FinaliseLogin(cbLoginComplete);
                }
                else
                {
                    if (cbLoginComplete != null)
                    {
                        cbLoginComplete(false, "Failed to silent-login");
                    }
                }

            });
    }

    /// <summary>
    /// Main login entry point. Android and iPhone both take the Google Play Games route; every
    /// other platform, including the editor, uses silent login. When offline the caller gets
    /// (false, "no connection") before the warning is logged.
    /// </summary>
    public void GamedoniaLogin(Action<bool, string> loginCompleteCallback)
    {
        DebugText.Print("Login Log");

        OnlineServicesManager.IsOnline((bool bOnline) =>
            {
                if (bOnline == true)
                {
                    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                    {
                        Debug.Log("[SSLog] Google Login!");
                        AlmeliaSocialAuthenticate(loginCompleteCallback);
                    }
                    else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                    {
                        AlmeliaSocialAuthenticate(loginCompleteCallback);
                    }
                    else
                    {
                        AlmeliaSilentAuthenticate(loginCompleteCallback);
                    }
                }
                else
                {
                    if (loginCompleteCallback != null)
                    {
                        loginCompleteCallback(false, "no connection");
                    }

                    Debug.LogWarning("No internet connection available");
                }
            });

    }


    /// <summary>
    /// Reads GamedoniaUsers.me.profile synchronously, so it must run only after a successful
    /// Gamedonia login. A profile without "username" leads to a default profile from the server.
    /// Otherwise GetMe fetches the current profile, which is converted to PlayerProfileData and
    /// cached before the caller is told of success.
    /// </summary>
    private void FinaliseLogin(Action<bool, string> loginCompleteCallback)
    {
        //check if the serverside user has no username - serverside user just exists in case when we haven't logged in with google
        if (GamedoniaUsers.me.profile.ContainsKey("username") == false)
        {
            // OK, adding another hacky data reset.
            PlayerPrefs.SetInt("currentPlaneIndex", 0);
            // MakeDefaultUser makes the final report to the caller on this branch.
            MakeDefaultUser(loginCompleteCallback);
        }
        else
        {
            GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) =>
                {
                    if (GetUserSuccess == true)
                    {
                        // The cache is filled before CompleteLogin, so the caller's success
                        // callback can already read the cached profile.
                        GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(OnlineServicesManager.DictionaryToObject<PlayerProfileData>(userData.profile));
                        CompleteLogin(loginCompleteCallback);
                    }
                    else
                    {
                        Debug.LogWarning("UNABLE TO GET UPDATED PROFILE FROM SERVER");
                        FailLogin(loginCompleteCallback, "UNABLE TO GET UPDATED PROFILE FROM SERVER");
                    }
                });
        }
    }

    /// <summary>
    /// On success the message is the fixed text "string" and carries no information; callers should
    /// rely only on the bool.
    /// </summary>
    private void CompleteLogin(Action<bool, string> loginCompleteCallback)
    {
        if (loginCompleteCallback != null)
        {
            loginCompleteCallback(true, "string");
        }
    }

    /// <summary>
    /// Both CompleteLogin and FailLogin accept a null callback and then do nothing.
    /// </summary>
    private void FailLogin(Action<bool, string> loginCompleteCallback, string error)
    {
        if (loginCompleteCallback != null)
        {
            loginCompleteCallback(false, error);
        }
    }

    /// <summary>
    /// Checks connectivity again, runs the "createdefaultprofile" script with no parameters, then
    /// fetches the profile from the server so the cache holds the defaults that script created.
    /// Each failing stage reports its own message: no connection, profile creation, or profile
    /// fetch.
    /// </summary>
    private void MakeDefaultUser(Action<bool, string> loginCompleteCallback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) =>
            {
                if (bOnline == true)
                {
                    GamedoniaScripts.Run("createdefaultprofile", null, (bool success, object data) =>
                        {
                            if (success == true)
                            {
                                GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) =>
                                    {
                                        if (GetUserSuccess == true)
                                        {
                                            GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(OnlineServicesManager.DictionaryToObject<PlayerProfileData>(userData.profile));
                                            CompleteLogin(loginCompleteCallback);
                                        }
                                        else
                                        {
                                            Debug.LogWarning("UNABLE TO GET UPDATED PROFILE FROM SERVER");
                                            FailLogin(loginCompleteCallback, "UNABLE TO GET UPDATED PROFILE FROM SERVER");
                                        }
                                    });
                            }
                            else
                            {
                                Debug.LogWarning("FAILED TO CREATE DEFAULT PROFILE");
                                FailLogin(loginCompleteCallback, "FAILED TO CREATE DEFAULT PROFILE");
                            }
                        });
                }
                else
                {
                    Debug.LogWarning("No internet connection available");
                    FailLogin(loginCompleteCallback, "no connection");
                }
            });
    }
    
    /// <summary>
    /// Reports (script succeeded, first login today). If the script fails, isFirstLogin stays
    /// false. Otherwise the returned data goes through Convert.ToBoolean: a boxed true or the
    /// string "True" gives true, and null data gives false.
    /// </summary>
    public void CheckDailyFirstLogin(Action<bool,bool> callback )
    {
        OnlineServicesManager.IsOnline((bool bOnline) =>
            {
                if (bOnline == true)
                {
                    Bundle param = new Bundle();
                    param["Func"] = "CheckDailyFirstLogin";
                    
                    GamedoniaScripts.Run("accountsystem", param, (bool bSuccess, object data) =>
                        {                            
                            bool isFirstLogin = false;
                            if (bSuccess == true)
                            {
                                isFirstLogin = Convert.ToBoolean(data);
                            }
                            callback(bSuccess, isFirstLogin);
                        });
                }
                else
                {
                    if (callback != null)
                    {
                        callback(false, false);
                    }
                    Debug.LogWarning("No internet connection available");
                }
            });   
    }


    /// <summary>
    /// After a successful init it calls ActivateApp to record an app activation with Facebook. The
    /// null second argument registers no handler for Unity being hidden.
    /// </summary>
    public void InitFacebook()
    {
        FB.Init(delegate ()
        {
            if (FB.IsInitialized)
            {
                Debug.Log("[SSLog] FB is initialized.");
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("[SSLog] FB.Init has failed.");
            }
        }, null);
    }

    /// <summary>
    /// Links the Social platform's local user id, stored as gamecenter_id, to the current Gamedonia
    /// user. If the user is not authenticated it only starts authentication.
    /// SocialAuthenticationComplete does nothing further, so a later call is needed to actually
    /// link.
    /// </summary>
    public void LinkGameCenterToCurrentUser()
    {
        if (Social.localUser.authenticated)
        {
            Credentials credentials = new Credentials();

            UnityEngine.Debug.Log("IS GAME CENTER");
            credentials.gamecenter_id = Social.localUser.id;

            DebugText.Print("linking user.");

            GamedoniaUsers.LinkUser(credentials, OnGameCenterLinkComplete);
        }
        else
        {
            Social.localUser.Authenticate(SocialAuthenticationComplete);
            DebugText.Print("still not authenticated.");
        }
    }

    /// <summary>
    /// After a successful Facebook login, copies fbUserName into the profile's "nickname" key,
    /// replacing or adding it, and sends the whole profile back with UpdateUser. Both failure paths
    /// only log Gamedonia's last error.
    /// </summary>
    private void OnFacebookLogin(bool success)
    {
        if (success)
        {
            Bundle userProfile = GamedoniaUsers.me.profile;

            if (userProfile.ContainsKey("nickname"))
            {
                userProfile["nickname"] = fbUserName;
            }
            else
            {
                userProfile.Add("nickname", fbUserName);
            }

            GamedoniaUsers.UpdateUser(userProfile, (bool updateProfileSuccess) =>
            {
                if (updateProfileSuccess)
                {

                }
                else
                {
                    Debug.Log(Gamedonia.getLastError().ToString());
                }
            }, false);
        }
        else
        {
            //Couldn't link user
            Debug.Log("failed: onFacebookLogin: " + Gamedonia.getLastError().ToString());
        }
    }

    /// <summary>
    /// Reports the link result only through the on-screen debug text.
    /// </summary>
    private void OnGameCenterLinkComplete(bool bSuccess, GDUserProfile profile)
    {
        if (bSuccess)
        {
            DebugText.Print("Linked.");
        }
        else
        {
            DebugText.Print("Not Linked.");
        }
    }

    private void SocialAuthenticationComplete(bool bSuccess)
    {
        if (bSuccess)
        {
        }
        else
        {
        }
    }

    /// <summary>
    /// Reports (server reward check ran, player should be rewarded). Validity needs both a
    /// successful script and non-null data; for example, success with data true gives (true, true),
    /// and success with null data gives (false, false). Offline also gives (false, false).
    /// </summary>
    public void PlayAdvertisement(Action<bool,bool> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) =>
            {
                if (bOnline == true)
                {
                    var param = new Dictionary<string, object>(1) { { "Func", "PlayAdvertisement" } };

                    GamedoniaScripts.Run("accountsystem", param, (bool bSuccess, object data) =>
                        {
                            bool bAdRewardValid = false; // did we execute the Server Side somewhere.
                            bool bRewardPlayer = false;

                            if (bSuccess == true && data != null)
                            {
                                bRewardPlayer = Convert.ToBoolean(data);
                                bAdRewardValid = true;
                            }
                            callback(bAdRewardValid, bRewardPlayer);
                        });
                }
                else
                {
                    callback(false, false);
                }
            });
    }

    /// <summary>
    /// Redeems a deeplink reward once per player. It takes the link ID from the URL and looks up
    /// its config in deepLinkTable. IDs already in the profile's deepLinks list are rejected before
    /// any server call, and so are IDs with no config. Otherwise it adds one reward item, refreshes
    /// the profile from the server, appends the ID and uploads the profile. The callback gets the
    /// result of that final upload, or false at the first failing step.
    /// </summary>
    public void Deeplink(string deepLink, Action<bool> callback)
    {
        PlayerProfileData profile = AlmeliaUtility.GetPlayerProfileData();
        DeepLinkConfig deepLinkConfigData = null;
        string dLinkID = AlmeliaUtility.ParseDeeplinkID(deepLink);
        GlobalAppData.GlobalAppDataInstance.gameDataHandler.deepLinkTable.TryGetValue(dLinkID, out deepLinkConfigData);
        // The already-redeemed check comes first, so a used ID reports false even when its config
        // entry is gone.
        if (profile.deepLinks != null && profile.deepLinks.Contains(dLinkID))
        {
            Debug.Log("Unity Deeplink: already given:" + dLinkID);
            callback(false);
        }
        else if(deepLinkConfigData == null)
        {
            Debug.Log("Unity Deeplink: wrong url:" + dLinkID);
            callback(false);
        }
        else
        {
            OnlineServicesManager.OnlineServicesManagerInstance.AddItemToProfile(deepLinkConfigData.reward, 1, (bool success) =>
                {
                    // The link is recorded as used only once the reward is in the refreshed profile.
                    if (success == false)
                    {
                        callback(false);
                        return;
                    }
                    OnlineServicesManager.OnlineServicesManagerInstance.GetLatestProfileFromServer((bool bRefreshed) =>
                        {
                            if (bRefreshed == false)
                            {
                                callback(false);
                                return;
                            }
                            // The profile is read again after the refresh so the ID is appended to
                            // the data the refresh loaded, not to the profile read before it.
                            profile = AlmeliaUtility.GetPlayerProfileData();
                            if (profile.deepLinks == null)
                                profile.deepLinks = new List<object>();

                            profile.deepLinks.Add(dLinkID);
                            OnlineServicesManager.OnlineServicesManagerInstance.UpdateLocalProfileToServer((bool updated) => { callback(updated); });

                        });
                });
        }

    }

    // DEBUG Method
    public void DEBUGResetProfile() 
    {
        // OK, adding another hacky data reset.
        PlayerPrefs.SetInt("currentPlaneIndex", 0);
        // Runs the same steps as MakeDefaultUser but takes no callback, so callers learn of a
        // failure only from the log.
        OnlineServicesManager.IsOnline((bool bOnline) => 
        {
            if (bOnline == true)
                {
                    GamedoniaScripts.Run("createdefaultprofile", null, (bool success, object data) =>
                        {
                            if (success == true)
                            {
                                GamedoniaUsers.GetMe((bool GetUserSuccess, GDUserProfile userData) =>
                                    {
                                        if (GetUserSuccess == true)
                                        {
                                            GlobalAppData.GlobalAppDataInstance.gameDataHandler.CachePlayerProfileData(OnlineServicesManager.DictionaryToObject<PlayerProfileData>(userData.profile));
                                        }
                                        else
                                        {
                                            Debug.LogWarning("UNABLE TO GET UPDATED PROFILE FROM SERVER");
                                        }
                                    });
                            }
                            else
                            {
                                Debug.LogWarning("FAILED TO CREATE DEFAULT PROFILE");
                            }
                        });
                } else {
                    Debug.LogWarning("No internet connection available");
                }
            });
    }

    #region VersionSystem
    /// <summary>
    /// Runs the version script with no parameters, unlike ApplyAssetBundleVersion. A success with
    /// no data reports (true, null). Otherwise the returned dictionary is converted to
    /// GameVersionData through DictionaryToObject.
    /// </summary>
    private void callVersionSystemScript(Action<bool, GameVersionData> callback)
    {
        GamedoniaScripts.Run("versionsystem", null, (bool bSuccess, object data) =>
            {
                if (bSuccess == true)
                {
                    GameVersionData gameVersionData = null;
                    if (data != null)
                    {
                        Dictionary<string, object> versionData = data as Dictionary<string, object>;
                        gameVersionData = OnlineServicesManager.DictionaryToObject<GameVersionData>(versionData); 
                    }
                    else
                    {
                        Debug.LogWarning("There is no version info.");
                    }

                    if (callback != null)
                    {
                        callback(bSuccess, gameVersionData);
                    }
                }else{
                    callback(false, null);
                }
            });
    }
    #endregion
}

/*
 * Wraps each mission, territory-reward and story request in the same pattern: it asks
 * OnlineServicesManager.IsOnline for connectivity and, only when online, builds a dictionary whose
 * "Func" entry selects the server function and runs it through GamedoniaScripts.Run on the
 * "missionsystem" or "storysystem" script. Results come back only through the caller's callback,
 * so no method returns data directly. Offline, every method except AddPlayedMissionStory reports
 * failure with a null payload and logs a warning. Loosely typed responses are converted with
 * OnlineServicesManager.DictionaryToObject, and story results share ConvertToMissionStoryList,
 * which adds localised chatter text from the global story config table. The class has no fields,
 * so nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineServicesMissionManager
{
    /// <summary>
    /// Sends a territory win or loss for a mission to the server's UpdateTerritory function. The
    /// callback gets the script's success flag, or false with no request sent when offline.
    /// </summary>
    public static void UpdateTerritoryStatusToServer(string strTerritoryID, string strMissionID, bool bWin, Action<bool> callbackUpdateTerritoryStatusToServer)
    {
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> data = new Dictionary<string, object> ();
                data["Func"]          = "UpdateTerritory";
                data["idTerritory"]   = strTerritoryID;
                data["win"]           = bWin;
                data["idMission"]     = strMissionID;

                GamedoniaScripts.Run("missionsystem", data, delegate (bool bSuccess, object rst) {
                    if (bSuccess)
                    {
                        Debug.Log("UpdateTerritoryStatusToServer Success!");
                    }
                    else
                    {
                        Debug.Log("UpdateTerritoryStatusToServer Failed.");
                    }
                    // The callback is invoked here without a null check, so a non-null callback is
                    // required once the device is online.
                    callbackUpdateTerritoryStatusToServer(bSuccess);
                });
            }
            else
            {
                if (callbackUpdateTerritoryStatusToServer != null)
                    callbackUpdateTerritoryStatusToServer(false);

                Debug.LogWarning("No internet connection available");
            }

        };
        // All of the work above happens inside cb, so nothing is sent until IsOnline reports
        // connectivity.
        OnlineServicesManager.IsOnline(cb);
    }

    /// <summary>
    /// Fetches commanders from the GetCommander function and converts each entry to
    /// AICommanderData. A failed call still passes an empty, non-null list with false, while the
    /// offline path passes null.
    /// </summary>
    public static void GetSpawnedAICommander(Action<bool, List<AICommanderData> > callbackGetSpawnedCommander)
    {
        // Read from server
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> data = new Dictionary<string, object> ();
                data["Func"] = "GetCommander";

                GamedoniaScripts.Run("missionsystem", data, delegate (bool bSuccess, object rst) {
                    List<AICommanderData> commanders = new List<AICommanderData>();
                    AICommanderData commanderData = null;

                    if (bSuccess)
                    {
                        if (rst != null)
                        {
                            // A result that is not a list is tolerated and leaves the list empty
                            // rather than throwing.
                            List<object> aryData = rst as List<object>;
                            if (aryData != null)
                            {
                                foreach (var objCommander in aryData)
                                {
                                    // Convert to AICommanderData
                                    commanderData = OnlineServicesManager.DictionaryToObject<AICommanderData>(objCommander as Dictionary<string, object>);
                                    // Whatever DictionaryToObject returns is added without a null
                                    // check.
                                    commanders.Add(commanderData);
                                }
                            }

                        }
                    }
                    else
                    {
                        Debug.Log("GetSpawnedAICommander failed.");
                    }

                    if (callbackGetSpawnedCommander != null)
                        callbackGetSpawnedCommander(bSuccess, commanders);
                });
            }
            else
            {
                if (callbackGetSpawnedCommander != null)
                    callbackGetSpawnedCommander(false, null);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }


    /// <summary>
    /// Reports only the win flag to SendAICommanderCombatResult. The response body is ignored, and
    /// only the success flag is passed on.
    /// </summary>
    public static void SendAICommanderCombatResult(bool bIsWin, Action<bool> callback)
    {
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "SendAICommanderCombatResult";
                dict["isWin"] = bIsWin;

                GamedoniaScripts.Run("missionsystem", dict, delegate (bool bSuccess, object rst)
                {

                    callback(bSuccess);
                });
            }
            else
            {
                if (callback != null)
                    callback(false);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }

    /// <summary>
    /// Returns only rewards that are already due. Each entry of the result dictionary is converted
    /// to TerritoryRewardData and kept under its territory key only when its rewardDate is earlier
    /// than the device clock plus GlobalAppData's deviceTimeDelay.
    /// </summary>
    public static void GetAvailableTerritoryRewards(Action<bool, Dictionary<string, TerritoryRewardData> > callback)
    {
        // Read from server
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "GetAvailableTerritoryRewards";

                GamedoniaScripts.Run("missionsystem", dict, delegate (bool bSuccess, object rst)
                {
                    Dictionary<string, TerritoryRewardData> territoryRewards = new Dictionary<string, TerritoryRewardData>();
                    Dictionary<string, object> dicRewards = rst as Dictionary<string, object>;
                    if (dicRewards != null)
                    {
                        foreach (KeyValuePair<string, object> obj in dicRewards)
                        {
                            // Convert to TerritoryRewardData
                            TerritoryRewardData data = OnlineServicesManager.DictionaryToObject<TerritoryRewardData>(obj.Value as Dictionary<string, object>);

                            if(data != null)
                            {
                                string rewardServerDate = data.rewardDate;
                                // Entries with a null or empty rewardDate are dropped rather than
                                // treated as due.
                                if(rewardServerDate != null && rewardServerDate.Length>0)
                                {
                                    // Convert.ToDateTime parses with the current culture and
                                    // throws on a string it cannot parse, which would end this
                                    // callback before the caller is answered.
                                    DateTime rewardDate = Convert.ToDateTime(rewardServerDate);
                                    // With Now at 10:00 and a delay of five minutes, the cutoff is
                                    // 10:05, so a reward dated 10:03 is kept and one dated 10:06
                                    // is skipped.
                                    if (rewardDate < (DateTime.Now + GlobalAppData.GlobalAppDataInstance.deviceTimeDelay))
                                    {
                                        territoryRewards[obj.Key] = data;
                                    }
                                }
                            }

                        }
                        // An empty result becomes null, so callers test for null rather than Count
                        // to learn that nothing can be claimed. bSuccess is passed through
                        // unchanged either way.
                        if (territoryRewards.Count == 0)
                            territoryRewards = null;

                        callback(bSuccess, territoryRewards);
                    }
                    else
                    {
                        // A result that is not a dictionary, including that of a failed call,
                        // gives null along with the script's own success flag.
                        callback(bSuccess, null);
                    }
                });
            }
            else
            {
                if (callback != null)
                    callback(false, null);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }

    /// <summary>
    /// Asks PickupTerritoryReward to claim the reward for one territory. Only the success flag
    /// reaches the callback.
    /// </summary>
    public static void RequestPickupTerritoryReward(string idTerritory, Action<bool> callback)
    {
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "PickupTerritoryReward";
                dict["idTerritory"] = idTerritory;

                GamedoniaScripts.Run("missionsystem", dict, delegate (bool bSuccess, object rst)
                {
                    callback(bSuccess);
                });
            }
            else
            {
                if (callback != null)
                    callback(false);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }


    /// <summary>
    /// Turns a raw story list into MissionStoryData, keeping only stories whose storyId is found in
    /// the global storyConfigTable. A null, non-list or empty input gives null, while a non-empty
    /// input whose stories are all skipped gives an empty list.
    /// </summary>
    private static List<MissionStoryData> ConvertToMissionStoryList( object data)
    {
        List<object> aryStories = data as List<object>;
        List<MissionStoryData> missionStoryDatas = null;

        if (aryStories != null && aryStories.Count > 0)
        {
            missionStoryDatas = new List<MissionStoryData>();
            foreach ( var objStory in aryStories)
            {
                Dictionary<string, object> dicStoryConfig = objStory as Dictionary<string, object>;
                MissionStoryData missionStoryData = OnlineServicesManager.DictionaryToObject<MissionStoryData>(dicStoryConfig);
                if (missionStoryData != null)
                {
                    StoryConfig storyConfig = null;
                    Dictionary<string, StoryConfig> storyConfigTable = GlobalAppData.GlobalAppDataInstance.gameDataHandler.storyConfigTable;
                    // Dictionary.TryGetValue throws on a null key, so a converted story with a
                    // null storyId ends the conversion with an exception.
                    if (storyConfigTable.TryGetValue(missionStoryData.storyId, out storyConfig))
                    {
                        // The chatter text is looked up locally through the config's stringID, not
                        // taken from the server response.
                        missionStoryData.chatterText_Eng = StratoUtility.GetString(storyConfig.stringID);
                        missionStoryDatas.Add(missionStoryData);
                    }

                }
            }
        }

        return missionStoryDatas;
    }

    // Logic
    //1. screenLocation : playerhome 
    // => Get  MissionStory_playerhome and with idMission : null 
    // AND GetInGameMissionStory
    // 2. screenLocation : ingame 
    // => Get  MissionStory_ingame and with idMission : null
    // 3. screenLocation : ingame  AND with Mission ID
    //=> Get  AICommanderChange_ingame and with idMission 
    //=> Get  CometIncoming_ingame and with idMission
    public static void GetAvailableMissionStories(string strScreenName , string strIdMission , Action<bool, List<MissionStoryData> > callback)
    {
        // Read from server
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "GetMissionStory";

                dict["screenLocation"] = strScreenName; // args for story screen

                // The key is left out entirely, not sent as null, when no mission ID is given.
                if (strIdMission != null)
                    dict["idMission"] = strIdMission;

                // Each story request carries the language ID derived from the current localisation
                // setting.
                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);


                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    if (bSuccess)
                    {
                        List<MissionStoryData> missionStoryDatas = null;
                        if (rst != null)
                        {
                            missionStoryDatas = ConvertToMissionStoryList(rst);
                        }

                        // Success is reported as true even when rst is null or converts to null,
                        // so a null list on this path means no stories rather than an error.
                        callback(true, missionStoryDatas);
                    }
                    else
                    {
                        callback(false, null);
                    }
                });
            }
            else
            {
                if (callback != null)
                    callback(false, null);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }

    // Logic
    // Everytime call by every helper who want to view the story
    // read trigger condition and check server's trigger value ( on, off), and make a call to get the story 
    public static void GetGeneralMissionStory(string strTrigger, string strTriggerArg, Action<bool, List<MissionStoryData>> callback)
    {
        // Read from server
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "GetGeneralStory";
                dict["trigger"] = strTrigger;
                // An empty string is treated like null and the key is omitted.
                if(!string.IsNullOrEmpty(strTriggerArg))
                    dict["triggerArg"] = strTriggerArg;

                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);


                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    // Unlike GetAvailableMissionStories, the result is converted even when the
                    // call failed. A result that is not a list simply converts to null.
                    List<MissionStoryData> missionStoryDatas = ConvertToMissionStoryList(rst);
                    callback(bSuccess, missionStoryDatas);
                });
            }
            else
            {
                if (callback != null)
                    callback(false, null);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }


    // Logic
    // Call only from MissionSceneController to view stories in InGame
    // idMission not null
    public static void GetAvailableInGameMissionStory(string idMission, Action<bool, List<MissionStoryData>> callback)
    {
        // Read from server
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "GetInGameMissionStory";

                // idMission is always set here, even to null, whereas GetAvailableMissionStories
                // omits the key when it is null.
                dict["idMission"] = idMission;

                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);

                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    List<MissionStoryData> missionStoryDatas = ConvertToMissionStoryList(rst);
                    callback(bSuccess, missionStoryDatas);
                });
            }
            else
            {
                if (callback != null)
                    callback(false , null);

                Debug.LogWarning("No internet connection available");
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }



    /// <summary>
    /// Records a story as played through AddPlayedMissionStory on the missionsystem script. The
    /// callback always receives true, whether the request succeeded, failed or was never sent
    /// because the device was offline, and the offline path logs no warning.
    /// </summary>
    public static void AddPlayedMissionStory(string strIdStory , Action<bool> callback)
    {
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "AddPlayedMissionStory";
                dict["idStory"] = strIdStory;

                GamedoniaScripts.Run("missionsystem", dict, delegate (bool bSuccess, object rst)
                {
                    if(callback != null)
                        callback(true);
                });
            }
            else
            {
                if (callback != null)
                    callback(true);
            }

        };
        OnlineServicesManager.IsOnline(cb);
    }
}

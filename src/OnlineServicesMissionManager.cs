using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineServicesMissionManager
{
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
        OnlineServicesManager.IsOnline(cb);
    }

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
                    AICommanderData commandData = null;

                    if (bSuccess)
                    {
                        if (rst != null)
                        {
                            List<object> aryData = rst as List<object>;
                            if (aryData != null)
                            {
                                foreach (var objCommender in aryData)
                                {
                                    // Convert to AICommanderData
                                    commandData = OnlineServicesManager.DictionaryToObject<AICommanderData>(objCommender as Dictionary<string, object>);
                                    commanders.Add(commandData);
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


    public static void SendAICommanderCombatResult(bool bIsWin, Action<bool> callback)
    {
        Action<bool> cb = (bOnline) =>
        {
            if (bOnline)
            {
                Dictionary<string, object> OAdataToGD = new Dictionary<string, object>();
                OAdataToGD["Func"] = "SendAICommanderCombatResult";
                OAdataToGD["isWin"] = bIsWin;

                GamedoniaScripts.Run("missionsystem", OAdataToGD, delegate (bool bSuccess, object rst)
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
                    Dictionary<string, object> aryData = rst as Dictionary<string, object>;
                    if (aryData != null)
                    {
                        foreach (KeyValuePair<string, object> obj in aryData)
                        {
                            // Convert to TerritoryRewardData
                            TerritoryRewardData data = OnlineServicesManager.DictionaryToObject<TerritoryRewardData>(obj.Value as Dictionary<string, object>);

                            if(data != null)
                            {
                                string rewardServerDate = data.rewardDate;
                                if(rewardServerDate != null && rewardServerDate.Length>0)
                                {
                                    DateTime rewardDate = Convert.ToDateTime(rewardServerDate);
                                    if (rewardDate < (DateTime.Now + GlobalAppData.GlobalAppDataInstance.deviceTimeDelay))
                                    {
                                        territoryRewards[obj.Key] = data;
                                    }
                                }
                            }

                        }
                        if (territoryRewards.Count == 0)
                            territoryRewards = null;

                        callback(bSuccess, territoryRewards);
                    }
                    else
                    {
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


    private static List<MissionStoryData> ConvertToMissionStoryList( object data)
    {
        List<object> aryStorys = data as List<object>;
        List<MissionStoryData> missionStroyDatas = null;

        if (aryStorys != null && aryStorys.Count > 0)
        {
            missionStroyDatas = new List<MissionStoryData>();
            foreach ( var objStory in aryStorys)
            {
                Dictionary<string, object> dicStoryConfig = objStory as Dictionary<string, object>;
                MissionStoryData missionStoryData = OnlineServicesManager.DictionaryToObject<MissionStoryData>(dicStoryConfig);
                if (missionStoryData != null)
                {
                    StoryConfig storyConfig = null;
                    string strIDStoryID = null;
                    Dictionary<string, StoryConfig> storyConfigTable = GlobalAppData.GlobalAppDataInstance.gameDataHandler.storyConfigTable;
                    if (storyConfigTable.TryGetValue(missionStoryData.storyId, out storyConfig))
                    {
                        missionStoryData.chatterText_Eng = StratoUtility.GetString(storyConfig.stringID);
                        missionStroyDatas.Add(missionStoryData);
                    }

                }
            }
        }

        return missionStroyDatas;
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

                if (strIdMission != null)
                    dict["idMission"] = strIdMission;

                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);


                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    if (bSuccess)
                    {
                        List<MissionStoryData> missionStroyDatas = null;
                        if (rst != null)
                        {
                            missionStroyDatas = ConvertToMissionStoryList(rst);
                        }

                        callback(true, missionStroyDatas);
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
                if(!string.IsNullOrEmpty(strTriggerArg))
                    dict["triggerArg"] = strTriggerArg;

                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);


                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    List<MissionStoryData> missionStroyDatas = ConvertToMissionStoryList(rst);
                    callback(bSuccess, missionStroyDatas);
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

                dict["idMission"] = idMission;

                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);

                GamedoniaScripts.Run("storysystem", dict, delegate (bool bSuccess, object rst)
                {
                    List<MissionStoryData> missionStroyDatas = ConvertToMissionStoryList(rst);
                    callback(bSuccess, missionStroyDatas);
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

/*
 * Handles the league multiplayer calls: fetching the event list from the "newleaguesystem" script
 * and reporting match results to the "elosystem" script. Each call is gated by
 * OnlineServicesManager.IsOnline and answered through a callback. These are instance methods,
 * though no instance state is used. Event entries are converted with DictionaryToObject and then
 * extended by hand with their opponents, parsed by ParseOpponentData, and their leaderboard,
 * sorted by descending elo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OnlineServicesMultiplayManager
{
    /// <summary>
    /// Builds a LeagueOpponentData from a raw opponent dictionary by hand. The keys profileName,
    /// profileXP, rawPlaneData, rawGunData, rawMissileData and uid must be present, or the indexer
    /// throws. Each raw equipment field keeps only the first list element, converted to a string.
    /// </summary>
    LeagueOpponentData ParseOpponentData(Dictionary<string, object> oppData) {
        LeagueOpponentData data = new LeagueOpponentData();
        data.profileName = oppData["profileName"].ToString();
        int profileXP;
        // TryParse leaves profileXP at 0 when the text is not an integer, so "12.5" gives 0.
        int.TryParse(oppData["profileXP"].ToString(), out profileXP);
        data.profileXP = profileXP;
        data.rawPlaneData = (oppData["rawPlaneData"] as List<object>)[0].ToString();
        data.rawGunData = (oppData["rawGunData"] as List<object>)[0].ToString();
        data.rawMissileData = (oppData["rawMissileData"] as List<object>)[0].ToString();
        data.uid = oppData["uid"] as string;
        if (oppData.ContainsKey("elo")) {
            data.elo = Convert.ToInt32(oppData["elo"]);
        } else {
            Debug.LogWarning("Opponent doesn't have elo. It could be a bot.");
            // A missing elo falls back to 1000, so a bot opponent still takes part in rating
            // updates.
            data.elo = 1000;
        }
        return data;
    }

    /// <summary>
    /// Fetches GetLeagueList in the player's language and returns the events. On failure or offline
    /// it returns null, and because there is no success flag, null is the only error signal.
    /// </summary>
    public void GetAvailableMultiplayEventList(Action<List<MultiplayerEventData>> callback) {
        OnlineServicesManager.IsOnline((bOnline) => {
            if (bOnline) {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "GetLeagueList";
                string strLangID = StratoUtility.ConvertToLangID(GlobalAppData.GlobalAppDataInstance.LocalisationID);
                dict.Add("langID", strLangID);
                GamedoniaScripts.Run("newleaguesystem", dict, (bSuccess, rst) => {
                    if (bSuccess) {
                        List<MultiplayerEventData> eventList = new List<MultiplayerEventData>();
                        var data = rst as List<object>;
                        // Every element of the result must be a dictionary, or the cast in this
                        // foreach throws.
                        foreach (Dictionary<string, object> obj in data) {
                            MultiplayerEventData eventInfo = OnlineServicesManager.DictionaryToObject<MultiplayerEventData>(obj);
                            if (obj.ContainsKey("opponents")) {
                                var opponents = obj["opponents"] as List<object>;
                                foreach (var opponentEntry in opponents) {
                                    var oppData = opponentEntry as Dictionary<string, object>;
                                    LeagueOpponentData opponent = ParseOpponentData(oppData);
                                    // Each opponent is stamped with its event's groupId, so the
                                    // opponent carries its group on its own.
                                    opponent.groupId = eventInfo.groupId;
                                    eventInfo.opponents.Add(opponent);
                                }
                            }
                            if (obj.ContainsKey("leaderboardList")) {
                                var leaderboardList = obj["leaderboardList"] as List<object>;
                                foreach (var leaderboardEntry in leaderboardList) {
                                    LeaderboardUserData leaderboardData = OnlineServicesManager.DictionaryToObject<LeaderboardUserData>(leaderboardEntry as Dictionary<string, object>);
                                    eventInfo.leaderboard.Add(leaderboardData);
                                }
                                // The sort runs after all entries are added and replaces the list,
                                // so the highest elo comes first, for example 1200, 1000, 950.
                                eventInfo.leaderboard = eventInfo.leaderboard.OrderByDescending(o => o.elo).ToList();
                            }
                            eventList.Add(eventInfo);
                        }
                        if (callback != null) callback(eventList);
                    } else if (callback != null) {
                        callback(null);
                    }
                });
            } else if (callback != null) {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Sends both players' uids and current elo, the outcome and groupId to UpdateElo. On success
    /// the response dictionary is converted to EloResultData.
    /// </summary>
    public void UpdateEloToServer(string uidPlayer, int eloPlayer, string uidEnemy, int eloEnemy, bool bIsWin, string groupId, Action<bool, EloResultData> callback) {
        OnlineServicesManager.IsOnline((bOnline) => {
            if (bOnline) {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["Func"] = "UpdateElo";
                dict["uidPlayer"] = uidPlayer;
                dict["uidEnemy"] = uidEnemy;
                dict["eloPlayer"] = eloPlayer;
                dict["eloEnemy"] = eloEnemy;
                dict["isWin"] = bIsWin;
                dict["groupId"] = groupId;
                GamedoniaScripts.Run("elosystem", dict, (bSuccess, rst) => {
                    if (bSuccess) {
                        Debug.Log("UpdateEloToServer success!");
                        // Parse response data
                        var rawData = rst as Dictionary<string, object>;
                        EloResultData response = OnlineServicesManager.DictionaryToObject<EloResultData>(rawData);
                        // The callback is invoked without a null check on both online paths, so a
                        // non-null callback is required once the device is online.
                        callback(true, response);
                    } else {
                        Debug.LogWarning("UpdateEloToServer failed.");
                        callback(false, null);
                    }
                });
            } else if (callback != null) {
                callback(false, null);
            }
        });
    }
}

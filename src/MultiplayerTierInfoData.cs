/*
 * Describes one multiplayer event tier: its IDs, text, mode and limits, bucket size, reward
 * brackets string, currency and XP ranges, fuel cost and loot table.
 */
using UnityEngine;

public class MultiplayerTierInfoData
{
	public MultiplayerTierInfoData() {}
	
    public int eventId { get; set; }
    public int leagueId { get; set; }

    public string name { get; set; }
    public string description { get; set; }
    public string gameMode { get; set; }
    public string multiplayerTierLimit { get; set; }
    public string planeQualityLimit {get;set;}
    public int bucketSize { get; set; }
    /// <summary>
    /// MultiplayerEventData.GetRewardsData parses this string and returns null when it is null.
    /// </summary>
    public string rewards {get;set;} //Rewards for the bracket. "EndRank:RewardType:Amount|EndRank:RewardType:Amount"
    public int maxSC {get;set;}
    public int minSC {get;set;}
    public int maxXP {get;set;}
    public int minXP {get;set;}
    public int fuelCost {get;set;}
    public string Loottable { get; set; }	
}

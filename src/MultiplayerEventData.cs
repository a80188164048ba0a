/*
 * Extends tier info with the player's event standing, opponents and leaderboard, and a static
 * Current slot for the active event. GetRewardsData turns the inherited rewards string into
 * contiguous rank brackets.
 */
using System.Collections.Generic;

public class MultiplayerEventData : MultiplayerTierInfoData
{
	public int elo { get; set; }
	public int rank { get; set; }
	public string groupId { get; set; }
	public string endDate { get; set; }
	
	public List<LeagueOpponentData> opponents = new List<LeagueOpponentData>();
	public List<LeaderboardUserData> leaderboard = new List<LeaderboardUserData>();
		
	static public MultiplayerEventData Current { get; set; }
	
	public MultiplayerEventData() {}
	
	public List<MultiplayRewardsData> GetRewardsData()
	{
		if(rewards == null)
		{
			return null;
		}
		
		List<MultiplayRewardsData> rewardsList = new List<MultiplayRewardsData>();
		string[] brackets = rewards.Split('|');
		
		// The first bracket starts at rank 1 and each later one starts one past the previous
		// EndRank, so "10:A:500|50:A:200" gives ranks 1–10 and 11–50. A field that is missing or
		// not a number throws, and so does an empty string.
		int currentIndex = 1;
		for(int i = 0; i < brackets.Length; ++i)
		{
			MultiplayRewardsData rewardsData = new MultiplayRewardsData();
			string[] bracketFields = brackets[i].Split(':');
			rewardsData.StartRank = currentIndex;

			rewardsData.EndRank = System.Convert.ToInt32(bracketFields[0]);
			rewardsData.RewardType = bracketFields[1];
			rewardsData.Amount = System.Convert.ToInt32(bracketFields[2]);
			rewardsList.Add(rewardsData);

			currentIndex = rewardsData.EndRank + 1;
		}

		return rewardsList;
	}	
}

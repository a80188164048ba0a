/// <summary>
/// One player on a league leaderboard.
/// </summary>
public class LeaderboardUserData : MultiplayerUserData {
	public LeaderboardUserData() {}
}

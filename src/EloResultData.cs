/// <summary>
/// The player's Elo and league rank after a multiplayer result.
/// </summary>
public class EloResultData {
	public EloResultData() {}

	public int newElo { get; set; }
	public int newRank { get; set; }
}

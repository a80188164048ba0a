/// <summary>
/// One reward bracket: an inclusive rank range with its reward type and amount.
/// </summary>
public class MultiplayRewardsData
{
	public MultiplayRewardsData ()	{}

	public int StartRank { get; set; }
	public int EndRank { get; set; }
	public int Amount { get; set; }
	public string RewardType { get; set; }
}

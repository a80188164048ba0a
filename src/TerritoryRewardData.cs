/// <summary>
/// A territory reward; it can be picked up once rewardDate has passed on the server's clock.
/// </summary>
public class TerritoryRewardData {
	public TerritoryRewardData() {}

	public string rewardDate { get; set; }
}

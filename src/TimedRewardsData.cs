using System.Collections.Generic;

/// <summary>
/// Timed rewards ordered by index, and the server's count until the awaited one is ready.
/// </summary>
public class TimedRewardsData {
	public TimedRewardsData() {}

	public int indexOfAwaitingReward { get; set; }
	public int timeUntilNextRewardInMiliseconds { get; set; }
	public List<TimedReward> rewards { get; set; }
}

using System.Collections.Generic;

/// <summary>
/// Daily login rewards as the server reports them.
/// </summary>
public class LoginRewardsData {
	public LoginRewardsData() {}

	public int loginCount { get; set; }
	public List<object> rewardsCollected { get; set; }
	public List<object> loginRewards { get; set; }
}

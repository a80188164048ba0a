/// <summary>
/// One achievement or challenge; Rewards is a colon-separated amount per level.
/// </summary>
public class AchievementData {
	public AchievementData() {}

	public string ids { get; set; }
	public string iconID { get; set; }
	public string stringID_name { get; set; }
	public string stringID_desc { get; set; }
	public string Rewards { get; set; }
	public string RewardType { get; set; }
}

/// <summary>
/// The outcome of one mission, as reported to analytics.
/// </summary>
public class MissionResultData {
	public MissionResultData() {}

	public bool bMissionSuccess { get; set; }
	public int timeInSeconds { get; set; }
	public float accuracy { get; set; }
	public float dodged { get; set; }
	public int missionXPReward { get; set; }
	public EloResultData eloResult { get; set; }
}

/// <summary>
/// The single row of game-wide settings.
/// </summary>
public class GlobalVariablesData {
	public GlobalVariablesData() {}

	public float Boost_XP { get; set; }
	public int MaxFuel { get; set; }
	public int NumberOfDailyMissions { get; set; }
	public string TutorialMissionID { get; set; }
}

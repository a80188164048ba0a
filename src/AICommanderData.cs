/// <summary>
/// An AI commander spawned on a territory, with the mission that fights it.
/// </summary>
public class AICommanderData {
	public AICommanderData() {}

	public string idTerritory { get; set; }
	public string idMission { get; set; }
}

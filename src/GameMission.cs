/// <summary>
/// Tells the kind of a mission from its ID.
/// </summary>
public class GameMission {
	public enum MissionType {
		Campaign,
		Tutorial,
		DailyMission,
		AICommander,
		Multiplayer
	}

	/// <summary>
	/// "DM" is the daily mission, "AI" the AI commander, "MP" multiplayer, the tutorial mission's ID
	/// the tutorial; any other ID is a campaign mission.
	/// </summary>
	public static MissionType GetType(string missionID) {
		switch (missionID) {
			case "DM": return MissionType.DailyMission;
			case "AI": return MissionType.AICommander;
			case "MP": return MissionType.Multiplayer;
		}
		if (missionID == GlobalAppData.GlobalAppDataInstance.TutorialMissionID)
			return MissionType.Tutorial;
		return MissionType.Campaign;
	}
}

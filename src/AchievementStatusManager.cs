/// <summary>
/// Holds the achievement progress of the current session.
/// </summary>
public class AchievementStatusManager {
	private static AchievementStatusManager _instance;
	public static AchievementStatusManager Instance {
		get {
			if (_instance == null)
				_instance = new AchievementStatusManager();
			return _instance;
		}
	}

	private CombatAchievementStatus _combatStatus = new CombatAchievementStatus();

	public CombatAchievementStatus GetCombatAchievementStatus() {
		return _combatStatus;
	}
}

/// <summary>
/// The current phase of the battle and whether the player is attacking or defending.
/// </summary>
public class Attack_Defend_Manager {
	public enum CombatPhase { None, MissileDefense }
	public enum gameState { none, defending }

	public static CombatPhase CurrentCombatPhase { get; set; }
	public static gameState CurrentGameState { get; set; }
}

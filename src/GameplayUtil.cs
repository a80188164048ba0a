/// <summary>
/// Gameplay lookups shared by the combat scripts.
/// </summary>
public static class GameplayUtil {
	/// <summary>
	/// The faction's plane ability upgrade multiplier; 1 when the plane has no Abilities.
	/// </summary>
	public static float GetPlaneUpgradeAbilityMultiplier(Faction eFaction) {
		Abilities abilities = FactionExtension.Get<Abilities>(eFaction);
		return abilities != null ? abilities.UpgradeAbilityMultiplier : 1f;
	}
}

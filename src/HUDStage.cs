/// <summary>
/// What the battle HUD shows.
/// </summary>
public enum HUDStage {
	None,
	GunDefenceStage
}

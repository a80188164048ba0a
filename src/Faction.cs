/// <summary>
/// The two sides of a battle.
/// </summary>
public enum Faction {
	Player,
	Enemy
}

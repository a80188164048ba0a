/// <summary>
/// What an upgrade applies to.
/// </summary>
public enum UpgradeType {
	plane,
	missile,
	gun
}

/// <summary>
/// One player level: it spans XPBase up to and including XPBase + XPNext.
/// </summary>
public class PlayerLevelData {
	public PlayerLevelData() {}

	public int PlayerLevel { get; set; }
	public int XPBase { get; set; }
	public int XPNext { get; set; }
}

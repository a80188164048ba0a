/// <summary>
/// A league opponent with its loadout in the server's raw form.
/// </summary>
public class LeagueOpponentData : MultiplayerUserData {
	public LeagueOpponentData() {}

	public string rawPlaneData { get; set; }
	public string rawGunData { get; set; }
	public string rawMissileData { get; set; }
	public string groupId { get; set; }
}

using System.Collections.Generic;

/// <summary>
/// The player's profile as stored on the server; filled and sent through OnlineServicesManager.
/// </summary>
public class PlayerProfileData {
	public PlayerProfileData() {}

	public int XP { get; set; }
	public int fuel { get; set; }
	public int maxFuel { get; set; }
	public int softCurrency { get; set; }
	public int hardCurrency { get; set; }
	public int nufIndex { get; set; }
	public int userProgression { get; set; }
	public List<object> deepLinks { get; set; }
}

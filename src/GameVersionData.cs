/// <summary>
/// The game and asset-bundle versions the server expects.
/// </summary>
public class GameVersionData {
	public GameVersionData() {}

	public string version { get; set; }
	public string assetBundleVersion { get; set; }
}

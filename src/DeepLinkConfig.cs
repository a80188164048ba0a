/// <summary>
/// A deep link the game rewards, with the item it gives.
/// </summary>
public class DeepLinkConfig {
	public DeepLinkConfig() {}

	public string id { get; set; }
	public string reward { get; set; }
}

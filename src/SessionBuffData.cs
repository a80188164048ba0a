/// <summary>
/// The active session buff: stats is a colon-separated list of the stats it raises by amount.
/// </summary>
public class SessionBuffData {
	public SessionBuffData() {}

	public string stats { get; set; }
	public float amount { get; set; }
}

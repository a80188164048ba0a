/// <summary>
/// One mail in the player's inbox.
/// </summary>
public class MailData {
	public enum MailType {
		multiplayer
	}

	public MailData() {}

	public string mailId { get; set; }
	public string type { get; set; }
}

/// <summary>
/// Multiplayer result mail: adds promotion, rank, group size, tier and a typed currency reward to
/// the base mail.
/// </summary>
public class MultiplayerMailData : MailData
{
	public MultiplayerMailData() {}
	
	public int promotion { get; set; }
	public int rank { get; set; }
	public int groupSize { get; set; }  
	public int currentTier { get; set; }  
	
	// Multiplayer currency
	public int reward { get; set; }
	public string rewardType { get; set; }
}

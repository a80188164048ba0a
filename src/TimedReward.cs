/// <summary>
/// One timed reward: Amount of item ID, ready after Time.
/// </summary>
public class TimedReward {
	public TimedReward() {}

	public int index { get; set; }
	public string ID { get; set; }
	public int Amount { get; set; }
	public int Time { get; set; }
}

/// <summary>
/// A mission handed out for the day by the server.
/// </summary>
public class DailyMissionsData : MissionsData {
	public DailyMissionsData() {}
}

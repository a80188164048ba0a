/// <summary>
/// The server's scheduled jobs, searched in the ScheduledJobsInfo collection.
/// </summary>
public class ScheduledJobInfo {
	/// <summary>
	/// GET_LATEST asks for every job; any other value filters by that job's name.
	/// </summary>
	public enum Job {
		GET_LATEST,
		SPAWN_AI_COMMANDER
	}
}

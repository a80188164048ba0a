/// <summary>
/// Maps a story to the localisation ID of its text.
/// </summary>
public class StoryConfig {
	public StoryConfig() {}

	public string storyId { get; set; }
	public string stringID { get; set; }
}

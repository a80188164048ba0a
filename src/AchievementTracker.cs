using System.Collections.Generic;

/// <summary>
/// Kill records toward achievements; nothing is recorded while paused.
/// </summary>
public static class AchievementTracker {
	public static bool Pause;
	public static List<string> PlaneTypesShotDown = new List<string>();
	public static int PlanesShotDown;
}

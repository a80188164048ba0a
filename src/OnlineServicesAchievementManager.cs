/// <summary>
/// Achievement requests; it has none of its own yet.
/// </summary>
public class OnlineServicesAchievementManager
{
}

/// <summary>
/// The game's version, reported to the analytics services.
/// </summary>
public class GameServiceManager {
    public const string GameVersion = "1.0.0";
}

/// <summary>
/// Multiplayer user profile. Setting profileXP immediately looks up the matching player level
/// through GlobalAppData, so level reflects the most recently assigned XP rather than computing it
/// on each read.
/// </summary>
public class MultiplayerUserData
{
	public MultiplayerUserData() {}

	public string profileName { get; set;}

    private int _profileXP;
    public int profileXP
    {
        get
        {
            return _profileXP;
        }
        set
        {
            _profileXP = value;
            _levelData = GlobalAppData.GlobalAppDataInstance.GetPlayerLevel(_profileXP);
        }
    }
    public string uid { get; set; }
    public int elo { get; set; }

    private PlayerLevelData _levelData;
    public int level
    {
        get
        {
            return _levelData.PlayerLevel;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// App root: holds the game data, the player's reward and mission state and the lookups every
/// screen shares. Only the first instance survives scene loads.
/// </summary>
public class GlobalAppData : MonoBehaviour {
    public static GlobalAppData GlobalAppDataInstance { get; private set; }

    public GameDataHandler gameDataHandler;
    public LoginRewardsData DailyLoginRewardData;
    public TimedRewardsData TimedRewards;
    public List<DailyMissionsData> dailyMission = new List<DailyMissionsData>();
    public SessionBuffData activeSessionBuff;
    /// <summary>
    /// Server time less device time; zero until the server has answered.
    /// </summary>
    public TimeSpan deviceTimeDelay = TimeSpan.Zero;
    public SystemLanguage LocalisationID;

    private int _iCountdownID = 0;

    public string TutorialMissionID {
        get { return gameDataHandler.globalVariables.TutorialMissionID; }
    }

    void Awake() {
        if (GlobalAppDataInstance == null) {
            GlobalAppDataInstance = this;
            DontDestroyOnLoad(this);
            gameDataHandler = new GameDataHandler();
            LocalisationID = Application.systemLanguage;
        }
        else if (GlobalAppDataInstance != this) {
            Destroy(gameObject);
        }
    }

    void Start() {
        OnlineServicesManager.GetServerTime((bool bSuccess, DateTime serverTime) => {
            if (bSuccess) {
                deviceTimeDelay = serverTime - DateTime.Now;
            }
        });
    }

    public int GetMaxFuel() {
        return gameDataHandler.globalVariables.MaxFuel;
    }

    public int GetNumberOfDailyMissions() {
        return gameDataHandler.globalVariables.NumberOfDailyMissions;
    }

    /// <summary>
    /// A negative xp means the cached profile's XP. A level's span includes its end, so XP landing
    /// exactly on it fills that level's bar; XP past the last level's end stays at the last level.
    /// </summary>
    public PlayerLevelData GetPlayerLevel(int xp) {
        if (xp < 0) {
            xp = gameDataHandler.PlayerProfile.XP;
        }
        List<PlayerLevelData> levels = gameDataHandler.PlayerLevels;
        foreach (PlayerLevelData level in levels) {
            if (xp >= level.XPBase && xp <= level.XPBase + level.XPNext) {
                return level;
            }
        }
        return levels[levels.Count - 1];
    }

    public bool PlayerIsMaxLevel() {
        List<PlayerLevelData> levels = gameDataHandler.PlayerLevels;
        return GetPlayerLevel(-1) == levels[levels.Count - 1];
    }

    public float GetLevelProgressFrac(float xp) {
        if (xp < 0f) {
            xp = gameDataHandler.PlayerProfile.XP;
        }
        PlayerLevelData level = GetPlayerLevel((int)xp);
        return Mathf.Clamp01((xp - level.XPBase) / level.XPNext);
    }

    public LocalisationEntry GetLocalisationEntry(string section, string key) {
        return Resources.Load<LocalisationEntry>("Localisation/" + section + "/" + key);
    }

    public Sprite GetIconForID(string id, bool bWarnIfMissing) {
        Sprite icon = Resources.Load<Sprite>("Icons/" + id);
        if (icon == null && bWarnIfMissing) {
            Debug.LogWarning("No icon for " + id);
        }
        return icon;
    }

    /// <summary>
    /// Counts the timed reward down once a second to 0; a new call replaces a running countdown.
    /// </summary>
    public void StartTimedRewardsCountdown() {
        _iCountdownID++;
        StartCoroutine(TimedRewardsCountdown(_iCountdownID));
    }

    private IEnumerator TimedRewardsCountdown(int countdownID) {
        while (TimedRewards != null && TimedRewards.timeUntilNextRewardInMiliseconds > 0) {
            yield return new WaitForSeconds(1f);
            if (countdownID != _iCountdownID) {
                yield break;
            }
            TimedRewards.timeUntilNextRewardInMiliseconds--;
        }
    }
}

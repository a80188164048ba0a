/*
 * Tests GlobalAppData in a scene that App rebuilds for each test. They cover level lookup and
 * progress from the level table, values loaded from the data tables, and localised strings. They
 * also cover the timed-reward countdown driven by Host time, and the device-to-server time delay
 * set on the first tick.
 */
using System;
using UnityEngine;
using Xunit;

public class AppDataTests
{
    /// <summary>
    /// Each test calls this first, so no scene state from an earlier test leaks in. xp becomes the
    /// profile XP that the parameterless level queries read.
    /// </summary>
    static GlobalAppData App(int xp = 0)
    {
        Scene.Reset();
        return Scene.AppRoot(new PlayerProfileData { XP = xp });
    }

    // Levels: 1 [0,100] 2 [100,300] 3 [300,600] 4 [600,1000] 5 [1000,1500]; the first match wins.
    [Fact]
    public void PlayerLevelIsTheRowWhoseSpanHoldsTheXpAndTheLastPastTheEnd()
    {
        GlobalAppData app = App(350);
        // A shared bound goes to the lower level: 100 reads as level 1, while 101 reads as level
        // 2.
        Assert.Equal(1, app.GetPlayerLevel(100).PlayerLevel);
        Assert.Equal(2, app.GetPlayerLevel(101).PlayerLevel);
        Assert.Equal(5, app.GetPlayerLevel(1500).PlayerLevel);
        // With no argument the profile's 350 XP is used, and 300 ≤ 350 ≤ 600 gives level 3.
        Assert.Equal(3, StratoUtility.GetPlayerLevel());
    }

    [Fact]
    public void LevelProgressIsTheShareOfTheLevelSpanClampedAndMaxLevelFollowsTheProfile()
    {
        GlobalAppData app = App(1200);
        // 200 lies in level 2's span of 100 to 300, so (200 − 100) / 200 = 0.5.
        Assert.Equal(0.5f, app.GetLevelProgressFrac(200f), 4);
        Assert.Equal(1f, app.GetLevelProgressFrac(300f), 4);
        // -1 gives 0.4, the same as the profile's 1200 XP in level 5: (1200 − 1000) / 500.
        Assert.Equal(0.4f, app.GetLevelProgressFrac(-1f), 4);
        // 5000 is past every span, and the share is held at 1.
        Assert.Equal(1f, app.GetLevelProgressFrac(5000f), 4);
        Assert.True(app.PlayerIsMaxLevel());
        // 999 XP falls in level 4 (600 to 1000), so the player is no longer at the top level.
        app.gameDataHandler.PlayerProfile.XP = 999;
        Assert.False(app.PlayerIsMaxLevel());
    }

    [Fact]
    public void AppRootLoadsTheShippedTables()
    {
        GlobalAppData app = App();
        GameDataHandler data = app.gameDataHandler;
        Assert.Equal(3, data.Missions.Count);
        Assert.Equal(120, data.Missions["m_001"].maxSC);
        Assert.Equal("Ocean", data.Missions["m_002"].sceneID);
        Assert.Equal(300f, data.RocketArchetypes["ra_sparrow"].upgRange);
        Assert.Equal(3, data.RocketArchetypes["ra_sparrow"].reticuleSize);
        Assert.Equal(5, data.missileUpgrades.Count);
        Assert.Equal(new[] { 1f, 0.95f, 0.9f, 0.85f }, data.missileUpgrades[3].increase);
        Assert.Equal("Story/intro", data.storyConfigTable["story_intro"].stringID);
        Assert.Equal("sb_damage", data.deepLinkTable["spring"].reward);
        Assert.Equal(5, data.PlayerLevels.Count);
        Assert.Equal(600, data.PlayerLevels[3].XPBase);
        Assert.Equal(10, app.GetMaxFuel());
        Assert.Equal(3, app.GetNumberOfDailyMissions());
        Assert.Equal("m_tutorial", app.TutorialMissionID);
    }

    [Fact]
    public void GetStringGivesTheLocalisedTextOrTheIdWhenThereIsNoAsset()
    {
        App();
        Assert.Equal("Done", StratoUtility.GetString("Global/done"));
        Assert.Equal("Global/nothing", StratoUtility.GetString("Global/nothing"));
        Assert.Equal("Welcome to the carrier, pilot.",
            GlobalAppData.GlobalAppDataInstance.GetLocalisationEntry("Story", "intro").localisedString);
    }

    [Fact]
    public void TimedRewardCountdownLowersOnceASecondToZeroAndARestartReplacesIt()
    {
        GlobalAppData app = App();
        app.TimedRewards = new TimedRewardsData { timeUntilNextRewardInMiliseconds = 3 };
        app.StartTimedRewardsCountdown();
        Host.Run(1.5f);
        // One full second has passed, so 3 has dropped once to 2.
        Assert.Equal(2, app.TimedRewards.timeUntilNextRewardInMiliseconds);
        app.StartTimedRewardsCountdown();
        // Only one step is taken in 1.2 s, which shows the earlier countdown no longer runs
        // alongside the restarted one.
        Host.Run(1.2f);
        Assert.Equal(1, app.TimedRewards.timeUntilNextRewardInMiliseconds);
        Host.Run(5f);
        // The countdown stops at zero and does not go negative.
        Assert.Equal(0, app.TimedRewards.timeUntilNextRewardInMiliseconds);
    }

    [Fact]
    public void StartSetsDeviceTimeDelayFromTheServerTime()
    {
        DateTime server = DateTime.Now.AddHours(3);
        App();
        // The script is registered after App() but before the first tick, so it is in place when
        // the start-up time request runs.
        GamedoniaScripts.Register("accountsystem", p =>
            (string)p["Func"] == "GetServerTime" ? server.ToString("o") : null);
        GlobalAppData app = GlobalAppData.GlobalAppDataInstance;
        Assert.Equal(TimeSpan.Zero, app.deviceTimeDelay);
        Host.Tick(0.02f);
        // The lower bound allows for the time that passes between taking server and making the
        // request.
        Assert.InRange(app.deviceTimeDelay.TotalHours, 2.99, 3.0);
    }
}

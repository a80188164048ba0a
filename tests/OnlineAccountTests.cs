/*
 * Tests OnlineServicesManager and OnlineServicesLoginManager through the Gamedonia classes. Each
 * test registers the server scripts it needs by name with Reg, and the stored profile Me plays the
 * account held on the server. Requests complete synchronously, so each callback is checked right
 * after its call. The tests cover login paths, profile push and pull, login, timed and daily
 * rewards, loot and items, session buffs and feedback. They also cover scheduled jobs, versions,
 * deep links, ads and the Facebook and Game Center hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// OnlineServicesManager and OnlineServicesLoginManager against the Gamedonia stand-in.
public class OnlineAccountTests
{
    static OnlineServicesManager Osm => OnlineServicesManager.OnlineServicesManagerInstance;
    static OnlineServicesLoginManager LoginMgr => OnlineServicesManager.LoginManager;
    static GlobalAppData App => GlobalAppData.GlobalAppDataInstance;
    /// <summary>
    /// The locally cached profile, as opposed to Me.
    /// </summary>
    static PlayerProfileData P => App.gameDataHandler.PlayerProfile;
    static Dictionary<string, object> Me => GamedoniaUsers.StoredProfile;
    static void Reg(string name, Func<Dictionary<string, object>, object> script) => GamedoniaScripts.Register(name, script);
    /// <summary>
    /// Counts every call by name, including calls to a script that is not registered.
    /// </summary>
    static int Calls(string name) => GamedoniaScripts.Calls.Count(c => c.Name == name);
    /// <summary>
    /// Reads a stored profile value as an int; a missing key counts as 0.
    /// </summary>
    static int I(string key) => Me.TryGetValue(key, out object v) ? Convert.ToInt32(v) : 0;
    /// <summary>
    /// Server-side award: adds amount to the stored value named by itemID and returns the new
    /// total.
    /// </summary>
    static object Award(Dictionary<string, object> p) => Me[(string)p["itemID"]] = I((string)p["itemID"]) + (int)p["amount"];
    /// <summary>
    /// Signs in silently, so requests that need a logged-in user succeed.
    /// </summary>
    static void Login() => GamedoniaUsers.Authenticate(Gamedonia.CredentialsType.Silent, new Dictionary<string, object>(), null);

    [Fact]
    public void SilentLoginMakesDefaultProfileOnlyForNewUser()
    {
        Scene.Reset();
        Scene.Online();
        var results = new List<bool>();
        LoginMgr.GamedoniaLogin((ok, msg) => results.Add(ok)); // no default profile script: fails
        // Makes what a new user's profile needs: a username and a starting balance.
        Reg("createdefaultprofile", p => { Me["username"] = GamedoniaUsers.DeviceId; return Me["softCurrency"] = 100; });
        PlayerPrefs.SetInt("currentPlaneIndex", 3);
        LoginMgr.GamedoniaLogin((ok, msg) => results.Add(ok));
        Assert.Equal(100, P.softCurrency);
        // A new user's saved plane index is reset to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("currentPlaneIndex"));
        // A returning user (has a username): the stored profile is fetched, nothing is reset.
        Me["softCurrency"] = 40;
        PlayerPrefs.SetInt("currentPlaneIndex", 3);
        LoginMgr.GamedoniaLogin((ok, msg) => results.Add(ok));
        Assert.Equal(new[] { false, true, true }, results);
        Assert.Equal(40, P.softCurrency);
        Assert.Equal(3, PlayerPrefs.GetInt("currentPlaneIndex"));
        // The first, failed attempt also counts; the returning user's login makes no call.
        Assert.Equal(2, Calls("createdefaultprofile"));
    }

    [Fact]
    public void GoogleLoginNeedsSignedInAccountAndGoesOnForExistingUser()
    {
        Scene.Reset();
        Scene.Online();
        Application.platform = RuntimePlatform.Android;
        Reg("createdefaultprofile", p => Me["username"] = "pilot");
        var results = new List<string>();
        Action login = () => LoginMgr.GamedoniaLogin((ok, msg) => results.Add(ok ? "ok" : msg));
        Social.localUser.authenticated = true; // signed in, but the platform gives no id token
        login();
        Social.localUser.authenticated = false;
        // Both of these logins ask PlayGamesPlatform to authenticate: the signed-in one without a
        // token reports E001, and the signed-out one reports E003.
        login();
        Assert.Equal(2, PlayGamesPlatform.AuthenticateCalls);
        PlayGamesPlatform.SignedInIdToken = "tok";
        login();
        login(); // existing account: CreateUser fails, login goes on
        Assert.Equal(new[] { "E001 - Failed to login.", "E003 - Failed to login.", "ok", "ok" }, results);
        // Successful logins activate PlayGamesPlatform, and the default profile is made only for
        // the newly created user.
        Assert.True(PlayGamesPlatform.Activated);
        Assert.Equal(1, Calls("createdefaultprofile"));
    }

    [Fact]
    public void ProfilePushSendsMaxFuelNotifiesOnlyWhenAcceptedAndPullReadsBack()
    {
        Scene.Reset();
        Scene.Online(new PlayerProfileData { softCurrency = 5 });
        App.gameDataHandler.globalVariables.MaxFuel = 12;
        int updated = 0;
        var results = new List<bool>();
        App.gameDataHandler.ProfileUpdated += () => updated++;
        Osm.UpdateLocalProfileToServer(results.Add); // nobody logged in: refused
        // A refused push does not raise ProfileUpdated.
        Assert.Equal(0, updated);
        Login();
        Osm.UpdateLocalProfileToServer(results.Add);
        Assert.Equal(1, updated);
        // maxFuel is taken from the global variables, not from the profile.
        Assert.Equal(12, Me["maxFuel"]);
        Assert.Equal(5, Me["softCurrency"]);
        Me["softCurrency"] = 77;
        Osm.GetLatestProfileFromServer(results.Add);
        Assert.Equal(new[] { false, true, true }, results);
        Assert.Equal(77, P.softCurrency);
        // The pull replaces the local profile with the stored one.
        Assert.Equal(12, P.maxFuel);
    }

    [Fact]
    public void LoginRewardsStoredRedeemEchoesIndexAndFirstLoginChecked()
    {
        Scene.Reset();
        Scene.Online();
        var rewards = new List<object> { "fuel", "sc_100", "hc_5" };
        int logins = 0;
        // loginCount arrives as the string "2" and is read as the number 2.
        Reg("requestloginrewardsdata", p => Scene.Row("loginCount", "2", "rewardsCollected", new List<object> { 0 }, "loginRewards", rewards));
        Reg("redeemloginreward", p => (int)p["rewardIndex"] < rewards.Count ? true : throw new ArgumentException("no such reward"));
        Reg("accountsystem", p => (string)p["Func"] == "CheckDailyFirstLogin" && ++logins == 1);
        bool continued = false;
        Osm.GetLoginRewardData(() => continued = true);
        Assert.True(continued);
        Assert.Equal(2, App.DailyLoginRewardData.loginCount);
        Assert.Same(rewards, App.DailyLoginRewardData.loginRewards);
        var got = new List<string>();
        Osm.RedeemLoginReward("u", 1, (ok, i) => got.Add(ok + ":" + i));
        // Index 7 is past the three rewards, so the script throws; the callback gets false with
        // the index echoed back.
        Osm.RedeemLoginReward("u", 7, (ok, i) => got.Add(ok + ":" + i));
        LoginMgr.CheckDailyFirstLogin((ok, first) => got.Add(ok + "/" + first));
        // The script answers true only on its first call, so the second check reports that this is
        // not the first login.
        LoginMgr.CheckDailyFirstLogin((ok, first) => got.Add(ok + "/" + first));
        Assert.Equal(new[] { "True:1", "False:7", "True/True", "True/False" }, got);
    }

    /// <summary>
    /// Row i has an amount of 10i + 5 as a string, and row 0 has a non-numeric Time.
    /// </summary>
    static Dictionary<string, object> Timed(int i) =>
        Scene.Row("index", i, "ID", "sc" + i, "Amount", (10 * i + 5).ToString(), "Time", i == 0 ? "soon" : "60");

    [Fact]
    public void TimedRewardsSortedCountDownAndRedeemRefreshesProfileThenRewards()
    {
        Scene.Reset();
        Scene.Online();
        Login();
        int awaiting = 0;
        // The rows come out of order (2, 0, 1), and the countdown starts at 5.
        Reg("requesttimedrewardsinformation", p => Scene.Row("indexOfAwaitingReward", awaiting,
            "timeUntilNextRewardInSeconds", 5, "rewards", new List<object> { Timed(2), Timed(0), Timed(1) }));
        Reg("redeemtimedreward", p => Me["softCurrency"] = 10 * ++awaiting);
        int done = 0;
        Osm.GetTimedRewardData(() => done++);
        TimedRewardsData t = App.TimedRewards;
        // Rewards are sorted by index.
        Assert.Equal(new[] { "sc0", "sc1", "sc2" }, t.rewards.Select(r => r.ID));
        Assert.Equal(new[] { 5, 15, 25 }, t.rewards.Select(r => r.Amount));
        Assert.Equal(new[] { 0, 60, 60 }, t.rewards.Select(r => r.Time)); // a bad Time is 0
        Host.Run(2.5f);
        // 2.5 s of countdown take 5 down to 3.
        Assert.Equal(3, t.timeUntilNextRewardInMiliseconds);
        // Redeeming raises awaiting to 1 and sets the stored balance to 10. Both the profile and
        // the timed rewards are fetched again before the callback runs.
        Osm.RedeemTimedReward(() => done++);
        Assert.Equal(2, done);
        Assert.Equal(10, P.softCurrency);
        Assert.Equal(1, App.TimedRewards.indexOfAwaitingReward);
    }

    [Fact]
    public void DailyMissionsAreAppendedAndNoneConfiguredSkipsTheServer()
    {
        Scene.Reset();
        Scene.Online();
        Reg("requestdailymissions", p => Enumerable.Range(0, (int)p["numberOfMissions"])
            .Select(i => (object)Scene.Row("uniqueID", "dm" + i)).ToList());
        var results = new List<bool>();
        Osm.RequestDailyMissionsData(results.Add);
        Osm.RequestDailyMissionsData(results.Add);
        // Each request's three missions are appended to the ones already held.
        Assert.Equal(new[] { "dm0", "dm1", "dm2", "dm0", "dm1", "dm2" }, App.dailyMission.Select(m => m.uniqueID));
        App.gameDataHandler.globalVariables.NumberOfDailyMissions = 0;
        Osm.RequestDailyMissionsData(results.Add);
        Assert.Equal(new[] { true, true, true }, results);
        // With zero missions configured, the request still succeeds but the server is not called.
        Assert.Equal(2, Calls("requestdailymissions"));
    }

    [Fact]
    public void LootCrateSendsBoostAsPercentAndItemsAreAwarded()
    {
        Scene.Reset();
        Scene.Online();
        Login();
        Reg("requestlootitem", p => Scene.Row("itemID", "[\"" + p["lootTableID"] + "_1\", \"pp_2\"]",
            "amount", Me["softCurrency"] = p["scBoost"]));
        Reg("awarditemtoprofile", Award);
        string[] ids = null;
        int amount = 0, balance = 0;
        Osm.RequestLootItem("ri", 1.25f, (ok, i, n) => { ids = i; amount = n; balance = P.softCurrency; });
        Assert.Equal(new[] { "ri_1", "pp_2" }, ids);
        Assert.Equal(125, amount);
        Assert.Equal(125, balance); // profile recached before the callback
        Reg("requestlootitem", p => Scene.Row("itemID", "[]", "amount", 0));
        Osm.RequestLootItem("ri", 1f, (ok, i, n) => ids = i);
        // An empty item array gives an empty id list, not null.
        Assert.Empty(ids);
        var added = new List<bool>();
        Osm.AddItemToProfile("fuel", 3, added.Add);
        Osm.AddItemToProfile("fuel", 2, added.Add);
        Assert.Equal(5, P.fuel);
        // With the award script removed, the request fails.
        GamedoniaScripts.Register("awarditemtoprofile", null);
        Osm.AddItemToProfile("fuel", 2, added.Add);
        Assert.Equal(new[] { true, true, false }, added);
    }

    [Fact]
    public void SessionBuffAwardedAndUsedByIdAndPlaneLevelUpRefreshesProfile()
    {
        Scene.Reset();
        Scene.Online();
        Login();
        Me["softCurrency"] = 500;
        Reg("awardrandomsessionbuff", p => Me["buff"] = "sb_damage");
        Reg("usesessionbuff", p => (string)p["id"] == (string)Me["buff"] ? Me["fuel"] = 1 : throw new ArgumentException("not yours"));
        Reg("levelupplane", p => Me["softCurrency"] = I("softCurrency") - 100 * ((int)p["planeIndex"] + 1));
        string buff = null;
        var results = new List<bool>();
        Osm.AwardRandomSessionBuff((ok, id) => buff = id);
        // sb_speed is not the buff the profile holds, so the script throws and the use fails.
        Osm.UseSessionBuff("sb_speed", results.Add);
        Osm.UseSessionBuff(buff, results.Add);
        Osm.levelUpPlane(2, results.Add);
        Assert.Equal("sb_damage", buff);
        Assert.Equal(new[] { false, true, true }, results);
        Assert.Equal(1, P.fuel);
        // Levelling plane 2 costs 100 × (2 + 1) = 300, so 500 − 300 = 200, which is read back into
        // the local profile.
        Assert.Equal(200, P.softCurrency);
    }

    [Fact]
    public void FeedbackIsCutAt1000Characters()
    {
        Scene.Reset();
        Scene.Online();
        var sent = new List<string>();
        Reg("gatherfeedback", p => { sent.Add((string)p["feedback"]); return sent.Count; });
        bool ok = false;
        // 1001 characters go in and only the first 1000 go out: 999 a's and the b.
        Osm.CollectUserFeedback(new string('a', 999) + "bc", r => ok = r);
        // A null callback is allowed.
        Osm.CollectUserFeedback("short", null);
        Assert.True(ok);
        Assert.Equal(new[] { new string('a', 999) + "b", "short" }, sent);
    }

    [Fact]
    public void ScheduledJobsFilteredByJobNameAndServerTimeParsed()
    {
        Scene.Reset();
        Scene.Online();
        GamedoniaData.Add("ScheduledJobsInfo", Scene.Row("jobName", "SPAWN_AI_COMMANDER", "n", 1));
        GamedoniaData.Add("ScheduledJobsInfo", Scene.Row("jobName", "RESET_LEAGUES", "n", 2));
        IList all = null, spawn = null;
        // GET_LATEST returns every row; any other job value returns only the rows with that
        // jobName.
        OnlineServicesManager.GetScheduledJobsInfo(ScheduledJobInfo.Job.GET_LATEST, (ok, d) => all = d);
        OnlineServicesManager.GetScheduledJobsInfo(ScheduledJobInfo.Job.SPAWN_AI_COMMANDER, (ok, d) => spawn = d);
        Assert.Equal(2, all.Count);
        Assert.Equal(1, ((Dictionary<string, object>)Assert.Single(spawn))["n"]);
        var server = new DateTime(2024, 3, 5, 10, 20, 30);
        // The time is sent as a sortable date-time string and parsed back exactly.
        Reg("accountsystem", p => (string)p["Func"] == "GetServerTime" ? server.ToString("s") : throw new ArgumentException());
        var got = new List<(bool, DateTime)>();
        OnlineServicesManager.GetServerTime((ok, time) => got.Add((ok, time)));
        GamedoniaScripts.Register("accountsystem", null);
        // Only the date part is compared, since the fallback time moves on between calls.
        OnlineServicesManager.GetServerTime((ok, time) => got.Add((ok, time.Date))); // failure: local UTC
        Assert.Equal(new[] { (true, server), (false, DateTime.UtcNow.Date) }, got);
    }

    [Fact]
    public void AssetBundleVersionAppliedForPlatformAndGameVersionReadsIt()
    {
        Scene.Reset();
        Scene.Online();
        Application.platform = RuntimePlatform.Android;
        var applied = new Dictionary<string, object>();
        // Called without parameters, the script returns the version row; ApplyAssetBundleVersion
        // stores the version under the platform key.
        Reg("versionsystem", p => p == null ? Scene.Row("version", "1.4", "assetBundleVersion", applied.GetValueOrDefault("Android"))
            : (string)p["Func"] == "ApplyAssetBundleVersion" ? applied[(string)p["platform"]] = p["version"] : throw new ArgumentException());
        bool ok = false;
        GameVersionData v = null;
        // The version is applied for Android, the current platform, so GetGameVersion reads back
        // "7".
        LoginMgr.ApplyAssetBundleVersion("7", false, r => ok = r);
        LoginMgr.GetGameVersion((r, d) => v = d);
        Assert.True(ok);
        Assert.Equal("1.4", v.version);
        Assert.Equal("7", v.assetBundleVersion);
    }

    [Fact]
    public void DeeplinkRewardGivenOnceAndUnknownLinkRefused()
    {
        Scene.Reset();
        Scene.Online();
        Login();
        var results = new List<bool>();
        LoginMgr.Deeplink("strato://reward/welcome", results.Add); // the award fails: not used up
        Reg("awarditemtoprofile", Award);
        // A query string is ignored when the link is matched.
        LoginMgr.Deeplink("strato://reward/welcome?src=mail", results.Add);
        // Once used, the link is refused the second time, and an unknown path is refused as well.
        LoginMgr.Deeplink("strato://reward/welcome", results.Add);
        LoginMgr.Deeplink("strato://reward/nope", results.Add);
        Assert.Equal(new[] { false, true, false, false }, results);
        Assert.Equal(1, I("fuel"));
        // The used link is stored once in the profile's deepLinks list.
        Assert.Equal(new object[] { "welcome" }, (List<object>)Me["deepLinks"]);
    }

    [Fact]
    public void AdRewardIsValidOnlyWhenTheServerAnswers()
    {
        Scene.Reset();
        Scene.Online();
        int ads = 0;
        // The server grants a reward only for the first advertisement.
        Reg("accountsystem", p => (string)p["Func"] == "PlayAdvertisement" ? ++ads <= 1 : throw new ArgumentException());
        var got = new List<string>();
        Action play = () => LoginMgr.PlayAdvertisement((valid, reward) => got.Add(valid + "/" + reward));
        play();
        play();
        GamedoniaScripts.Register("accountsystem", null);
        play();
        // A failed request reports neither a valid ad nor a reward.
        Assert.Equal(new[] { "True/True", "True/False", "False/False" }, got);
    }

    [Fact]
    public void OnlySurvivingManagerInitsFacebookAndGameCenterLinksWhenSignedIn()
    {
        Scene.Reset();
        Scene.Online();
        Login();
        // A second manager is added, yet after the tick FB is initialised and ActivateApp is
        // called only once, so only one instance sets it up.
        Scene.Add<OnlineServicesManager>("Copy");
        Host.Tick(0.02f);
        Assert.True(FB.IsInitialized);
        Assert.Equal(1, FB.ActivateAppCalls);
        Social.localUser.id = "gc42";
        bool linked = false;
        Action gcLogin = () => GamedoniaUsers.Authenticate(Gamedonia.CredentialsType.GameCenter, Scene.Row("gamecenter_id", "gc42"), r => linked = r);
        // Game Center is not signed in, so nothing is linked and the Game Center login below
        // fails.
        LoginMgr.LinkGameCenterToCurrentUser(); // not signed in: nothing linked
        gcLogin();
        Assert.False(linked);
        Social.localUser.authenticated = true;
        // Once signed in, the Game Center id is linked to the current user and the same login
        // succeeds.
        LoginMgr.LinkGameCenterToCurrentUser();
        gcLogin();
        Assert.True(linked);
    }
}

/*
 * Exercises the online managers against script handlers registered with GamedoniaScripts. Each
 * test resets the scene, registers a lambda per script name that answers from local lists or
 * dictionaries, and starts the services with Scene.Online. It then calls a manager and checks both
 * the parsed callback values and the parameter rows the handler saw. Callbacks are asserted right
 * after each call, so the managers answer these handlers synchronously. Registering a null handler
 * makes the next call fail, and the failure checks use this to show that the callback gets false
 * and a null payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Row = System.Collections.Generic.Dictionary<string, object>;

public class OnlineWorldTests
{
    /// <summary>
    /// Returns the parameter row of the most recent recorded call whose Func equals func; Last
    /// throws when no such call exists, so a missing request fails the test instead of yielding
    /// null.
    /// </summary>
    static Row Sent(string func) =>
        GamedoniaScripts.Calls.Last(c => c.Parameters != null && (string)c.Parameters["Func"] == func).Parameters;

    /// <summary>
    /// Builds lists inside payload rows as List&lt;object&gt;, the element type every handler here
    /// uses for lists.
    /// </summary>
    static List<object> L(params object[] items) => items.ToList();

    [Fact]
    public void MailIsListedFilteredRewardedAndDeleted()
    {
        Scene.Reset();
        // Of the three mails, m1 and m3 are multiplayer and m2 is news; only m1 carries the rank,
        // group size and reward fields checked later.
        var box = new List<Row> {
            Scene.Row("mailId", "m1", "type", "multiplayer", "rank", 2, "groupSize", 10, "reward", 50, "rewardType", "SC"),
            Scene.Row("mailId", "m2", "type", "news"),
            Scene.Row("mailId", "m3", "type", "multiplayer", "rank", 7) };
        // Single throws when no mail has the id, so RewardMail("nope") becomes a failed call and
        // adds false to oks.
        Func<Row, Row> mail = p => box.Single(m => m["mailId"].Equals(p["mailId"]));
        GamedoniaScripts.Register("mailsystem", p => {
            switch ((string)p["Func"]) {
                // GetMail filters by type only when the request carries one: GetAllMails gets all
                // three mails, GetMultiplayerMails only m1 and m3.
                case "GetMail": return box.Where(m => !p.ContainsKey("type") || m["type"].Equals(p["type"])).Cast<object>().ToList();
                case "RewardMail": return mail(p)["rewarded"] = true;
                case "DeleteMail": return box.Remove(mail(p));
                // Any other Func is treated as DeleteMailsByType and removes every mail of the
                // sent type, here m1 and m3. It returns the count 2, which still counts as
                // success.
                default: return box.RemoveAll(m => m["type"].Equals(p["type"]));
            }
        });
        Scene.Online();
        OnlineServicesMailManager mails = OnlineServicesManager.MailManager;
        List<MailData> all = null;
        List<MultiplayerMailData> mp = null;
        var oks = new List<bool>();

        mails.GetAllMails((ok, l) => all = l);
        mails.GetMultiplayerMails((ok, l) => mp = l);
        mails.RewardMail("m1", oks.Add);
        mails.RewardMail("nope", oks.Add);
        mails.DeleteMail("m2", oks.Add);
        mails.DeleteMailsByType(MailData.MailType.multiplayer, oks.Add);

        // all was captured before any deletion, so it still lists three mails even though box ends
        // empty.
        Assert.Equal(new[] { "m1", "m2", "m3" }, all.Select(m => m.mailId));
        Assert.Equal(new[] { "m1", "m3" }, mp.Select(m => m.mailId));
        Assert.Equal((2, 10, 50, "SC"), (mp[0].rank, mp[0].groupSize, mp[0].reward, mp[0].rewardType));
        // Holds one flag per mutating call, in order: reward m1, reward nope, delete m2, delete by
        // type.
        Assert.Equal(new[] { true, false, true, true }, oks);
        Assert.Empty(box);
        mails.GetAllMails((ok, l) => all = l);
        Assert.Empty(all);
        // With no handler, the next GetAllMails must report false and a null list; okFail stays
        // true if either is wrong.
        GamedoniaScripts.Register("mailsystem", null);
        bool okFail = true;
        mails.GetAllMails((ok, l) => okFail = ok || l != null);
        Assert.False(okFail);
    }

    [Fact]
    public void TerritoryStatusAndRewardsFollowTheServerClock()
    {
        Scene.Reset();
        var status = new Row();
        // Each reward date is a sortable local timestamp h hours from now: at(-1) is one hour ago
        // and at(2) is two hours ahead.
        Func<double, Row> at = h => Scene.Row("rewardDate", DateTime.Now.AddHours(h).ToString("s"));
        // T3's empty date never counts as due, in either fetch below.
        var rewards = new Row { { "T1", at(-1) }, { "T2", at(2) }, { "T3", Scene.Row("rewardDate", "") } };
        GamedoniaScripts.Register("missionsystem", p => {
            string id = (string)p.GetValueOrDefault("idTerritory");
            switch ((string)p["Func"]) {
                // Records win and mission as text, so true and M4 become "True/M4".
                case "UpdateTerritory": return status[id] = p["win"] + "/" + p["idMission"];
                // A second pickup of the same territory throws, and the manager reports that as
                // false.
                case "PickupTerritoryReward": return rewards.Remove(id) ? id : throw new KeyNotFoundException(id);
                // Any other Func serves GetAvailableTerritoryRewards with a copy, so later pickups
                // do not change rows already handed out.
                default: return new Row(rewards);
            }
        });
        Scene.Online();
        Dictionary<string, TerritoryRewardData> got = null;
        bool okGet = false;
        var oks = new List<bool>();
        Action fetch = () => OnlineServicesMissionManager.GetAvailableTerritoryRewards((ok, r) => { okGet = ok; got = r; });

        OnlineServicesMissionManager.UpdateTerritoryStatusToServer("T1", "M4", true, oks.Add);
        Assert.Equal("True/M4", status["T1"]);
        // With no delay, only T1, dated one hour back, is due; T2 is still two hours away.
        fetch();
        Assert.Equal(new[] { "T1" }, got.Keys);
        // A three-hour deviceTimeDelay moves the clock the dates are judged against three hours
        // ahead, so T2 at now plus two hours becomes due as well.
        GlobalAppData.GlobalAppDataInstance.deviceTimeDelay = TimeSpan.FromHours(3);
        fetch();
        Assert.Equal(new[] { "T1", "T2" }, got.Keys.OrderBy(k => k));

        OnlineServicesMissionManager.RequestPickupTerritoryReward("T1", oks.Add);
        OnlineServicesMissionManager.RequestPickupTerritoryReward("T2", oks.Add);
        OnlineServicesMissionManager.RequestPickupTerritoryReward("T1", oks.Add);
        // Only T3 is left, and its blank date is not due.
        fetch();
        Assert.True(okGet);
        // When nothing is due, the call still succeeds but hands back null rather than an empty
        // dictionary.
        Assert.Null(got);
        Assert.Equal(new[] { true, true, true, false }, oks);
    }

    [Fact]
    public void AICommandersAreReadAndBeatenOnTheServer()
    {
        Scene.Reset();
        var commanders = new List<object> { Scene.Row("idTerritory", "T1", "idMission", "AI_1"), Scene.Row("idTerritory", "T2", "idMission", "AI_2") };
        // GetCommander returns a copy of the list. Any other Func is the combat result, which
        // removes the first commander only on a win and returns whether it did.
        GamedoniaScripts.Register("missionsystem", p => (string)p["Func"] == "GetCommander"
            ? new List<object>(commanders)
            : (object)((bool)p["isWin"] && commanders.Remove(commanders[0])));
        Scene.Online();
        List<AICommanderData> got = null;
        bool sent = false;

        // The win removes T1/AI_1, so the later read sees only T2.
        OnlineServicesMissionManager.SendAICommanderCombatResult(true, ok => sent = ok);
        OnlineServicesMissionManager.GetSpawnedAICommander((ok, l) => got = l);

        Assert.True(sent);
        Assert.Equal(("T2", "AI_2"), (got.Single().idTerritory, got.Single().idMission));
    }

    [Fact]
    public void MissionStoriesAreAskedInThePlayersLanguageAndKeptOnlyWithAConfig()
    {
        Scene.Reset();
        // Only story_intro has sequence and duration; story_unknown shares its trigger, and
        // story_commander appears under two triggers.
        var stories = new List<Row> {
            Scene.Row("storyId", "story_intro", "at", "carrier_screen", "sequence", 1, "duration", 2.5),
            Scene.Row("storyId", "story_unknown", "at", "carrier_screen"),
            Scene.Row("storyId", "story_commander", "at", "AICommanderChange"),
            Scene.Row("storyId", "story_commander", "at", "M7") };
        var played = new List<object>();
        // Returns each story whose trigger equals any parameter value, so one handler answers
        // screen, general and in-game requests by whatever trigger each sends.
        GamedoniaScripts.Register("storysystem", p => stories.Where(s => p.Values.Contains(s["at"])).Cast<object>().ToList());
        // Logs the played id and returns null, and AddPlayedMissionStory still reports success.
        GamedoniaScripts.Register("missionsystem", p => { played.Add(p["idStory"]); return null; });
        Scene.Online();
        // The request language comes from LocalisationID, and French is sent as "fr".
        GlobalAppData.GlobalAppDataInstance.LocalisationID = SystemLanguage.French;
        List<MissionStoryData> screen = null, general = null, inGame = null;
        bool added = false;

        // Passing null for the mission leaves the idMission key out of the request.
        OnlineServicesMissionManager.GetAvailableMissionStories("carrier_screen", null, (ok, l) => screen = l);
        Row asked = Sent("GetMissionStory");
        OnlineServicesMissionManager.GetGeneralMissionStory("AICommanderChange", "", (ok, l) => general = l);
        OnlineServicesMissionManager.GetAvailableInGameMissionStory("M7", (ok, l) => inGame = l);
        OnlineServicesMissionManager.AddPlayedMissionStory("story_intro", ok => added = ok);

        Assert.Equal(("fr", false), ((string)asked["langID"], asked.ContainsKey("idMission")));
        // story_unknown also matches carrier_screen yet is absent, while the kept entry carries
        // English chatter that its server row lacks. So an entry is kept only when a config exists
        // for its storyId, and that config supplies the text.
        MissionStoryData intro = screen.Single();
        // The row's double 2.5 arrives as the float duration.
        Assert.Equal(("story_intro", 2.5f, "Welcome to the carrier, pilot."), (intro.storyId, intro.duration, intro.chatterText_Eng));
        Assert.Equal("An enemy commander has taken a territory.", general.Single().chatterText_Eng);
        // An empty trigger argument is left out of the request, just as a null idMission was.
        Assert.False(Sent("GetGeneralStory").ContainsKey("triggerArg"));
        Assert.Equal("story_commander", inGame.Single().storyId);
        Assert.True(added);
        Assert.Equal(new object[] { "story_intro" }, played);
    }

    [Fact]
    public void LeagueListParsesOpponentsAndSortsTheLeaderboard()
    {
        Scene.Reset();
        // Builds an opponent row and adds elo only when one is given, so the missing-elo fallback
        // can be checked.
        Func<string, int, object, Row> opp = (uid, xp, elo) => {
            Row r = Scene.Row("profileName", uid, "profileXP", xp, "uid", uid,
                "rawPlaneData", L("P_" + uid, "x"), "rawGunData", L("G_" + uid), "rawMissileData", L("M_" + uid));
            if (elo != null) r["elo"] = elo;
            return r;
        };
        // Rows exist only under "de" and the handler indexes by langID, so a request in any other
        // language throws and fails.
        var byLang = new Dictionary<string, object> {
            { "de", L(Scene.Row("eventId", 5, "groupId", "g1", "rewards", "3:SC:100|10:HC:5",
                "opponents", L(opp("ace", 100, 1200), opp("bot", 101, null)),
                "leaderboardList", L(opp("a", 601, 900), opp("b", 5000, 1300), opp("c", 0, 1100)))) } };
        GamedoniaScripts.Register("newleaguesystem", p => byLang[(string)p["langID"]]);
        Scene.Online();
        GlobalAppData.GlobalAppDataInstance.LocalisationID = SystemLanguage.German;
        List<MultiplayerEventData> events = null;

        OnlineServicesManager.MultiplayManager.GetAvailableMultiplayEventList(l => events = l);

        MultiplayerEventData ev = events.Single();
        // Each raw list yields its first entry, bot's missing elo becomes 1000, and groupId is
        // copied from the event. Level follows profileXP: 100 XP is still level 1, while 101 is
        // level 2.
        Assert.Equal(new[] { ("P_ace", "G_ace", "M_ace", 1200, "g1", 1), ("P_bot", "G_bot", "M_bot", 1000, "g1", 2) },
            ev.opponents.Select(o => (o.rawPlaneData, o.rawGunData, o.rawMissileData, o.elo, o.groupId, o.level)));
        // The leaderboard is sorted by elo descending (b 1300, c 1100, a 900), and levels come
        // from XP: 5000 gives 5, 0 gives 1, 601 gives 4.
        Assert.Equal(new[] { ("b", 5), ("c", 1), ("a", 4) }, ev.leaderboard.Select(u => (u.uid, u.level)));
        // Each |-separated part is end rank, type and amount, and a band starts one past the
        // previous end. So 3:SC:100 covers ranks 1 to 3 and 10:HC:5 covers 4 to 10.
        Assert.Equal(new[] { (1, 3, "SC", 100), (4, 10, "HC", 5) },
            ev.GetRewardsData().Select(r => (r.StartRank, r.EndRank, r.RewardType, r.Amount)));
        // An event with no rewards string yields null, not an empty list.
        Assert.Null(new MultiplayerEventData().GetRewardsData());
    }

    [Fact]
    public void EloUpdateReturnsTheServersResult()
    {
        Scene.Reset();
        // newElo moves 16 up on a win and 16 down on a loss; newRank is 3 only for group g1.
        GamedoniaScripts.Register("elosystem", p => Scene.Row(
            "newElo", (int)p["eloPlayer"] + ((bool)p["isWin"] ? 16 : -16),
            "newRank", p["groupId"].Equals("g1") ? 3 : 0));
        Scene.Online();
        EloResultData res = null;
        bool okWin = false, okFail = true;

        // A win from 1000 returns 1016 with rank 3.
        OnlineServicesManager.MultiplayManager.UpdateEloToServer("me", 1000, "foe", 1100, true, "g1", (ok, r) => { okWin = ok; res = r; });
        // Removing the handler makes the second update fail, which okFail checks.
        GamedoniaScripts.Register("elosystem", null);
        OnlineServicesManager.MultiplayManager.UpdateEloToServer("me", 1000, "foe", 1100, false, "g1", (ok, r) => okFail = ok || r != null);

        Assert.True(okWin);
        Assert.Equal((1016, 3), (res.newElo, res.newRank));
        Assert.Equal("foe", Sent("UpdateElo")["uidEnemy"]);
        Assert.False(okFail);
    }

    [Fact]
    public void OfflineModeAnswersWithoutReachingTheServer()
    {
        Scene.Reset();
        // OfflineMode is set before the services are started.
        OnlineServicesManager.OfflineMode = true;
        Scene.Online();
        var answers = new List<object>();

        OnlineServicesManager.MailManager.GetAllMails((ok, l) => answers.Add(ok || l != null));
        OnlineServicesManager.MailManager.RewardMail("m1", ok => answers.Add(ok));
        OnlineServicesMissionManager.UpdateTerritoryStatusToServer("T1", "M1", true, ok => answers.Add(ok));
        OnlineServicesMissionManager.GetAvailableTerritoryRewards((ok, r) => answers.Add(ok || r != null));
        OnlineServicesMissionManager.GetSpawnedAICommander((ok, l) => answers.Add(ok || l != null));
        OnlineServicesMissionManager.GetAvailableMissionStories("carrier_screen", null, (ok, l) => answers.Add(ok || l != null));
        OnlineServicesManager.MultiplayManager.GetAvailableMultiplayEventList(l => answers.Add(l != null));
        OnlineServicesManager.MultiplayManager.UpdateEloToServer("me", 1000, "foe", 1000, true, "g1", (ok, r) => answers.Add(ok || r != null));
        OnlineServicesManager.LoginManager.PlayAdvertisement((valid, reward) => answers.Add(valid || reward));

        // Each of the nine calls answers at once with false and no payload, PlayAdvertisement
        // included, and no script call is recorded.
        Assert.Equal(Enumerable.Repeat((object)false, 9), answers);
        Assert.Empty(GamedoniaScripts.Calls);
    }
}

/*
 * Drives the static Register methods of AnalyticsManager and checks what each one sends to three
 * in-memory sinks: DDNA.Instance.RecordedEvents, the Unity Analytics Events and Transactions
 * lists, and Adjust.TrackedEvents. Every test first calls Setup, which resets the scene, installs
 * a player profile and activates an Analytics object that holds an Adjust component and the
 * manager. The tests then read the sinks back through the Dd, Ua and Tokens helpers. Event names,
 * parameter types and the tokens expected for each sink often differ for the same call, so each
 * test asserts on all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using DeltaDNA;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using AM = AnalyticsManager;
using Step = AnalyticsManager.ProgressionStep;

public class AnalyticsTests
{
    // The boot scene's analytics object: Adjust (app token) added before the manager.
    static PlayerProfileData Setup(int nufIndex = 1)
    {
        // The tutorial test expects Scene.Reset to empty all three sinks, so each test's Single
        // and index checks see only the events it sent itself.
        Scene.Reset();
        // XP 150 is expected to give level 2, which appears as userLevel 2 in DDNA and as the
        // string "2" in Unity Analytics.
        var profile = new PlayerProfileData { XP = 150, nufIndex = nufIndex };
        Scene.AppRoot(profile);
        var go = new GameObject("Analytics");
        // The object stays inactive while components are added, so the Adjust app token is set
        // before activation. Adjust is also added ahead of the manager.
        go.SetActive(false);
        Host.SetField(go.AddComponent<Adjust>(), "appToken", "app123");
        go.AddComponent<AM>();
        go.SetActive(true);
        return profile;
    }

    static List<GameEvent> Dd => DDNA.Instance.RecordedEvents;
    /// <summary>
    /// Single throws unless the named event was recorded exactly once, so this helper also asserts
    /// that count.
    /// </summary>
    static IDictionary<string, object> Ua(string name) => Analytics.Events.Single(e => e.name == name).data;
    static string[] Tokens => Adjust.TrackedEvents.Select(e => e.EventToken).ToArray();

    [Fact]
    public void SingleMissionStart()
    {
        Setup();
        AM.StorePlaneInfo("pi_f16", "ri_1", "gi_1");
        // Null arguments are expected to keep the stored plane while "ri_2" replaces the rocket;
        // the event then reports pi_f16 with ri_2.
        AM.StorePlaneInfo(null, "ri_2", null);
        AM.RegisterStartMissionEvent("m_001");

        var e = Dd.Single();
        Assert.Equal(("missionStarted", "m_001", false), (e.Name, e.Params["missionName"], e.Params["isTutorial"]));
        Assert.Equal((2, "pi_f16", "ri_2"), (e.Params["userLevel"], e.Params["selectedPlane"], e.Params["equippedRocket"]));
        var ua = Ua("MissionStarted");
        // The same flag goes to DDNA as a bool but to Unity Analytics as the int 0 or 1.
        Assert.Equal((0, "2", "m_001"), (ua["isTutorial"], ua["userLevel"], ua["missionID"]));
        var adj = Adjust.TrackedEvents.Single();
        Assert.Equal(("m596xi", "m_001"), (adj.EventToken, adj.CallbackParameters["missionID"]));

        AM.RegisterStartMissionEvent("m_tutorial");
        // An ID of "m_tutorial" is expected to set isTutorial to true, and 1 in Unity Analytics.
        Assert.Equal(true, Dd.Last().Params["isTutorial"]);
        Assert.Equal(1, Analytics.Events.Last().data["isTutorial"]);
    }

    [Fact]
    public void MultiplayerMissionStart()
    {
        Setup();
        AM.RegisterStartMissionEvent("MP", true, new MultiplayerEventData { leagueId = 3, elo = 1200, rank = 5 });

        Assert.Equal("multiplayerMissionStarted", Dd.Single().Name);
        var ua = Ua("MultiplayerMissionStarted");
        Assert.Equal((3, 1200, 5), (ua["userLeague"], ua["userELO"], ua["userLeaguePosition"]));
        // The multiplayer start event carries league, ELO and rank in place of the mission fields.
        Assert.False(ua.ContainsKey("missionID") || ua.ContainsKey("isTutorial"));
        Assert.Equal("p9k9lf", Tokens.Single());
    }

    [Fact]
    public void MissionEndWithFiredMissiles()
    {
        Setup();
        var combat = AchievementStatusManager.Instance.GetCombatAchievementStatus();
        // The expected count is read before the two launches, so any launches already on record do
        // not break the check.
        int fired = combat.GetLaunchedMissileCount(Faction.Player) + 2;
        combat.RecordMissileLaunch(Faction.Player);
        combat.RecordMissileLaunch(Faction.Player);
        var result = new MissionResultData { bMissionSuccess = true, timeInSeconds = 95, accuracy = 0.756f, dodged = 0.5f, missionXPReward = 40 };
        AM.RegisterEndMissionEvent("m_001", result);

        var e = Dd.Last();
        // Fractions become whole percents: 0.756 gives 75, so the value is truncated rather than
        // rounded, and 0.5 gives 50.
        Assert.Equal(("missionCompleted", 95, 75, 50, fired, 40), (e.Name, e.Params["time"], e.Params["accuracy"], e.Params["dodged"], e.Params["missilesFired"], e.Params["xpGained"]));
        Assert.Equal(95, Ua("MissionCompleted")["time"]);

        result.bMissionSuccess = false;
        AM.RegisterEndMissionEvent("m_001", result);
        // A failed mission is expected to omit xpGained and to use a different Adjust token from a
        // success.
        Assert.Equal(("missionFailed", false), (Dd.Last().Name, Dd.Last().Params.ContainsKey("xpGained")));
        Assert.Equal(new[] { "rh9py8", "ypn69b" }, Tokens);
    }

    [Fact]
    public void MultiplayerMissionEndEloOrZeros()
    {
        Setup();
        var mp = new MultiplayerEventData { leagueId = 3, elo = 1200, rank = 5 };
        var result = new MissionResultData { bMissionSuccess = true, timeInSeconds = 60, eloResult = new EloResultData { newElo = 1250, newRank = 4 } };
        AM.RegisterEndMissionEvent("MP", result, true, mp);
        result.bMissionSuccess = false;
        result.eloResult = null;
        AM.RegisterEndMissionEvent("MP", result, true, mp);

        Assert.Equal(new[] { "multiplayerMissionCompleted", "multiplayerMissionFailed" }, Dd.Select(e => e.Name));
        var won = Ua("MultiplayerMissionCompleted");
        // A win reports the new ELO and rank from eloResult (1250, 4) rather than those in the
        // MultiplayerEventData (1200, 5).
        Assert.Equal((1250, 4), (won["userELO"], won["userLeaguePosition"]));
        Assert.False(won.ContainsKey("time"));
        var lost = Ua("MultiplayerMissionFailed");
        // A loss with no eloResult keeps the league from the multiplayer data but reports zero ELO
        // and position.
        Assert.Equal((3, 0, 0), (lost["userLeague"], lost["userELO"], lost["userLeaguePosition"]));
        Assert.Equal(new[] { "zcsumg", "sbdmos" }, Tokens);
    }

    [Fact]
    public void MissionNamesForFixedAndUnknownIDs()
    {
        Setup();
        foreach (var id in new[] { "DM", "AI", "MP", "zz_404" })
            AM.RegisterStartMissionEvent(id);
        // "DM", "AI" and "MP" have fixed names, and any other unknown ID is expected to give "No
        // Name".
        Assert.Equal(new[] { "Daily Mission", "AI Boss Battle", "Multiplayer", "No Name" },
            Dd.Select(e => e.Params["missionName"]));
    }

    [Fact]
    public void ItemPurchaseIsATransaction()
    {
        Setup();
        var info = new AM.ItemPurchaseInfo
        {
            CurrencyType = CurrencyType.hardCurrency, CurrencyAmount = 50, ItemType = ItemType.plane, ItemID = "pi_f16",
            Items = new List<AM.ItemInfo> { new AM.ItemInfo { ItemType = ItemType.planeParts, ItemID = "pp_1", Count = 3 } }
        };
        AM.RegisterPurchaseItemEvent(info);
        info.Items = null;
        AM.RegisterPurchaseItemEvent(info);

        var e = Dd[0];
        Assert.Equal(("transaction", "PURCHASE", "plane"), (e.Name, e.Params["transactionType"], e.Params["productType"]));
        // The spent side is a single item made of the currency name, "GRIND" and the amount.
        Assert.Equal(("hardCurrency", "GRIND", 50), ((Product)e.Params["productsSpent"]).Items.Single());
        Assert.Equal(("pp_1", "planeParts", 3), ((Product)e.Params["productsReceived"]).Items.Single());
        // Transaction IDs are expected to begin with the DDNA user ID and to differ between two
        // otherwise equal purchases.
        Assert.StartsWith(DDNA.Instance.UserID, (string)e.Params["transactionID"]);
        Assert.NotEqual(e.Params["transactionID"], Dd[1].Params["transactionID"]);
        // With Items null, the second purchase omits productsReceived entirely.
        Assert.False(Dd[1].Params.ContainsKey("productsReceived"));
        Assert.Equal(1, Analytics.Events[0].data["productType"]);
    }

    [Fact]
    public void UpgradeNamedByTypeOneBasedIndex()
    {
        Setup();
        foreach (var t in new[] { UpgradeType.plane, UpgradeType.missile, UpgradeType.gun })
            AM.RegisterUpgradeEvent(new AM.ItemUpgradeInfo { UpgradeType = t, UpgradeIndex = (int)t, UpgradeLevel = 4 });

        Assert.Equal(new[] { "upgradePlane", "upgradeRocket", "upgradeGun" }, Dd.Select(e => e.Name));
        Assert.Equal(new object[] { 1, 2, 3 }, Dd.Select(e => e.Params["upgradeType"]));
        var ua = Analytics.Events.Last().data;
        // UpgradeIndex is set to the enum's own value, so the gun event carries upgIndex 2 in
        // Unity Analytics while DDNA's upgradeType for it is expected to be 3, one higher.
        Assert.Equal((4, 2), (Dd[0].Params["upgradeLevel"], ua["upgIndex"]));
        Assert.False(ua.ContainsKey("userSC"));
    }

    [Theory]
    [InlineData("USD", 19.99, 1999)]
    [InlineData("JPY", 300, 300)]
    [InlineData("KWD", 1.5, 1500)]
    public void InAppPurchaseRevenueInMinorUnits(string code, double price, int minor)
    {
        // DDNA is expected to get the price in minor units by the currency's number of decimals:
        // USD 19.99 gives 1999, JPY 300 stays 300, and KWD 1.5 gives 1500.
        Setup();
        AM.RegisterInAppPurchaseEvent("hc_pack", "rcpt", "tx1", code, (decimal)price, 100);

        // The receipt goes through as receiptPurchaseData with a null signature, and Adjust gets
        // the price in major units.
        Assert.Equal(("hc_pack", (decimal)price, code, "rcpt", (string)null), Analytics.Transactions.Single());
        var adj = Adjust.TrackedEvents.Single();
        Assert.Equal(("swh4ah", price, code), (adj.EventToken, adj.Revenue.Value, adj.Currency));
        var e = Dd.Single();
        Assert.Equal("tx1", e.Params["transactionID"]);
        var spent = (Product)e.Params["productsSpent"];
        Assert.Equal((code, minor), (spent.RealCurrencyType, spent.RealCurrencyAmount));
        Assert.Equal(("hardCurrency", "GRIND", 100), ((Product)e.Params["productsReceived"]).VirtualCurrencies.Single());
    }

    [Fact]
    public void UserProgressionOneStepAtATime()
    {
        PlayerProfileData profile = Setup();
        // With 3 stored, only step 4 (PurchasePlane) is accepted. The repeated PurchasePlane and
        // the two other steps are expected to record nothing.
        PlayerPrefs.SetInt("userProgression", 3);
        AM.RegisterUserProgressionEvent(Step.PurchasePlane);
        AM.RegisterUserProgressionEvent(Step.PurchasePlane);
        AM.RegisterUserProgressionEvent(Step.FirstMissionScreen);
        AM.RegisterUserProgressionEvent(Step.SetUserName);

        var e = Dd.Single();
        Assert.Equal(("userProgression", 4, "PurchasePlane"), (e.Name, e.Params["step"], e.Params["desc"]));
        Assert.Equal("PurchasePlane", Ua("userProgression")["desc"]);
        // An accepted step is written both to PlayerPrefs and to the profile.
        Assert.Equal((4, 4), (PlayerPrefs.GetInt("userProgression"), profile.userProgression));

        profile.nufIndex = 0;
        // With nufIndex 0, the stored 4 no longer blocks a lower step: one of these two calls is
        // expected to record step 1, and PlayerPrefs drops to 1.
        AM.RegisterUserProgressionEvent(Step.FirstCarrierScreen);
        AM.RegisterUserProgressionEvent(Step.ClickedStoryBoard);
        Assert.Equal(new object[] { 4, 1 }, Dd.Select(x => x.Params["step"]));
        Assert.Equal(1, PlayerPrefs.GetInt("userProgression"));

        profile.nufIndex = 5;
        PlayerPrefs.SetInt("userProgression", (int)Step.End);
        // A step past End is expected to be rejected, even when it is the one directly after the
        // stored value.
        AM.RegisterUserProgressionEvent(Step.End + 1);
        Assert.Equal(2, Dd.Count);
    }

    [Fact]
    public void NufEvent()
    {
        Setup(nufIndex: 2);
        AM.RegisterNUFEvent();
        Assert.Equal((2, "ym04mj", "newUserFlow", 2), (Ua("NewUserFlow")["nufIndex"], Tokens.Single(), Dd.Single().Name, Dd.Single().Params["step"]));
    }

    [Fact]
    public void NoAdjustTokenOnlyWarns()
    {
        Setup(nufIndex: 9);
        AM.RegisterNUFEvent();
        // An index with no Adjust token sends nothing to Adjust, while DDNA and Unity Analytics
        // still record the event.
        Assert.Empty(Tokens);
        Assert.Equal((9, 9), (Ua("NewUserFlow")["nufIndex"], Dd.Single().Params["step"]));
    }

    [Fact]
    public void StoryBoardIsTutorialStageZero()
    {
        Setup();
        AM.RegisterStoryBoardEvent();
        Assert.Equal(("wkz2oy", "TUT_0_STORYBOARD", "storyBoard", 1), (Tokens.Single(), Ua("Tutorial")["stage"], Dd.Single().Name, Dd.Single().Params["entered"]));
    }

    [Fact]
    public void TutorialStagesUnlessDisabled()
    {
        Setup();
        // TutorialStage is expected to have exactly the seven values named below, and they are
        // sent in declaration order.
        foreach (Tutorial.TutorialStage s in Enum.GetValues(typeof(Tutorial.TutorialStage)))
            AM.RegisterTutorialEvent(s);
        string[] stages = { "TUT_1_MISSILE", "TUT_2_GUN", "TUT_3_FLARE", "TUT_4_EVADE", "TUT_5_JOYSTICK", "TUT_6_ABILITY", "TUT_7_BOSS" };
        Assert.Equal(stages.Select(x => "gameplayTutorial " + x), Dd.Select(e => e.Name + " " + e.Params["stage"]));
        Assert.Equal(stages, Analytics.Events.Select(e => e.data["stage"]));
        Assert.Equal(new[] { "98e90l", "eqva9g", "l24i4q", "gnoic4", "d46117", "t1rf2s", "dd3zpj" }, Tokens);

        Scene.Reset();
        // The flag is static, so the finally block restores it; otherwise later tests would lose
        // their tutorial events.
        AM.DisableTutorialEvent = true;
        try { AM.RegisterTutorialEvent(Tutorial.TutorialStage.Boss); }
        finally { AM.DisableTutorialEvent = false; }
        Assert.Empty(Dd.Select(x => x.Name).Concat(Analytics.Events.Select(x => x.name)).Concat(Tokens));
    }

    [Fact]
    public void LevelUp()
    {
        Setup();
        AM.RegisterLevelUpEvent(7);
        var e = Dd.Single();
        Assert.Equal(("levelUp", 7, "level7"), (e.Name, e.Params["nextLevel"], e.Params["levelUpName"]));
        Assert.Equal(7, Ua("levelUp")["nextLevel"]);
    }

    [Fact]
    public void LoginErrorConnectionOrLogin()
    {
        Setup();
        AM.RegisterLoginErrorEvent(true);
        AM.RegisterLoginErrorEvent(false);
        // The same false argument is expected to give "authentication" in DDNA but "login" in
        // Unity Analytics.
        Assert.Equal(new[] { "loginFailed connection", "loginFailed authentication" }, Dd.Select(e => e.Name + " " + e.Params["errorType"]));
        Assert.Equal(new[] { "connection", "login" }, Analytics.Events.Select(e => e.data["errorType"]));
    }

    [Fact]
    public void ItemTypeFollowsIdPrefix()
    {
        string[] ids = { "pi_1", "gi_1", "ri_1", "pp_1", "wp_1", "sb_1", "fuel10", "st_1", "xx_1" };
        ItemType[] types = { ItemType.plane, ItemType.gun, ItemType.missile, ItemType.planeParts, ItemType.weaponParts,
            ItemType.sessionBuff, ItemType.fuel, ItemType.skinToken, ItemType.none };
        Assert.Equal(types, ids.Select(AM.ItemInfo.GetTypeFromID));
        // The type is chosen from the ID's prefix ("fuel10" gives fuel, an unknown prefix gives
        // none), and a null ID is expected to throw.
        Assert.Throws<NullReferenceException>(() => AM.ItemInfo.GetTypeFromID(null));
    }
}

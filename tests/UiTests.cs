/*
 * Drives UI handlers the way their scenes do: each is built with Scene.Add with its Text and Image
 * fields wired, then initialised with data. Its labels, fill amounts, sprites and active states
 * are then read back. The result-screen tests share the fields above through Result, which builds
 * a PlayerLevelHandler over a profile and a boost and counts transition callbacks in fired.
 * Host.Run then advances time so the typing, bar fill, level-up and transition can be checked at
 * set moments.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    Text header, xpText, cur, next;
    WritingAnimation writer;
    Image primary, secondary;
    GameObject levelUp;
    /// <summary>
    /// Counts how many times the transition callback has run; xUnit gives each test a fresh
    /// instance, so it starts at 0.
    /// </summary>
    int fired;

    static Text T() => Scene.Add<Text>("text");
    static Image I() => Scene.Add<Image>("image");

    /// <summary>
    /// Rewards holds one amount per level (10, 20 and 30). The icon id has no sprite, so handlers
    /// show the placeholder, and the name id localises to Mission accomplished.
    /// </summary>
    static AchievementData Data(string type) => new AchievementData {
        ids = "noIcon", iconID = "noIcon", stringID_name = "ResultScreen/missionWon",
        stringID_desc = "ach_desc", Rewards = "10:20:30", RewardType = type };

    [Fact]
    public void AchievementRowShowsTextsProgressRewardAndIcon()
    {
        Scene.Reset();
        Text name = T(), desc = T(), progress = T(), level = T(), amount = T();
        Image icon = I(), bar = I(), rewardIcon = I();
        var row = Scene.Add<AchievementListButtonElementHandler>("row", "iconHolder", icon, "headerTF", name,
            "descriptionTF", desc, "progressTF", progress, "progressbar", bar, "levelTF", level,
            "rewardAmount", amount, "rewardIcon", rewardIcon);
        // Progress 3 of 4 fills the bar to 0.75, and level 2 picks the second reward, 20; a coins
        // reward shows no icon sprite.
        row.Initialise(Data("coins"), 3, 4, 2, 3);
        Assert.Equal("Mission accomplished", name.text);
        Assert.Equal("ach_desc", desc.text);
        Assert.Equal("3/4", progress.text);
        Assert.Equal("2/3", level.text);
        Assert.Equal("20", amount.text);
        Assert.Equal(0.75f, bar.fillAmount);
        Assert.Equal("placeholder", icon.sprite.name);
        Assert.Null(rewardIcon.sprite);

        // A plane reward shows an amount of 1 and the plane icon instead of the level's value of
        // 30.
        row.Initialise(Data("plane"), 1, 4, 3, 3);
        Assert.Equal("1", amount.text);
        Assert.Equal("PlaneIcon", rewardIcon.sprite.name);

        row.Initialise(Data("coins"), 5, 10, 4, 4); // no reward entry for level 4
        Assert.Equal("1", amount.text);
        Assert.Equal(0.5f, bar.fillAmount);
    }

    [Fact]
    public void ScrollerEntryShowsNameAndPlaceholderIcon()
    {
        Scene.Reset();
        Text name = T();
        Image icon = I();
        Scene.Add<AchievementScrollerEntryHandler>("entry", "headerTF", name, "iconHolder", icon).Initialise(Data("coins"));
        Assert.Equal("Mission accomplished", name.text);
        Assert.Equal("placeholder", icon.sprite.name);
    }

    [Fact]
    public void ChallengeRowShowsProgressRewardAndDoneState()
    {
        Scene.Reset();
        Scene.AppRoot();
        Text name = T(), desc = T(), progress = T(), amount = T();
        Image back = I(), icon = I(), bar = I(), rewardIcon = I();
        var row = Scene.Add<ChallengeListButtonElementHandler>("row", "background", back, "iconHolder", icon,
            "headerTF", name, "descriptionTF", desc, "progressTF", progress, "progressbar", bar,
            "rewardAmount", amount, "rewardIcon", rewardIcon);
        // Unlike on the achievement row, a PlaneIcon reward keeps the level's amount, 10, and its
        // sprite is named after the reward type.
        row.Initialise(Data("PlaneIcon"), 1, 4, 1, 3);
        Assert.Equal("Mission accomplished", name.text);
        Assert.Equal("ach_desc", desc.text);
        Assert.Equal("1/4", progress.text);
        Assert.Equal("10", amount.text);
        Assert.Equal("PlaneIcon", rewardIcon.sprite.name);
        Assert.Equal(0.25f, bar.fillAmount);
        Assert.Equal("placeholder", icon.sprite.name);
        Assert.Equal(Color.white, back.color);

        // Done at level 2: level 2's reward; a level past the Rewards list leaves it as it was.
        AchievementData other = Data("coins");
        other.Rewards = "99:98";
        row.Initialise(other, 4, 0, 2, 3);
        Assert.Equal("Done", progress.text);
        Assert.Equal(Color.green, back.color);
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal("98", amount.text);
        Assert.Null(rewardIcon.sprite);
        row.Initialise(Data("PlaneIcon"), 4, 0, 3, 3);
        // A level past the list leaves both the amount and the sprite from the previous call, even
        // though this data's type is coins.
        row.Initialise(other, 4, 0, 3, 3);
        Assert.Equal("30", amount.text);
        Assert.Equal("PlaneIcon", rewardIcon.sprite.name);
    }

    [Fact]
    public void OverlayShowActivatesItselfAndHideDeactivatesTheImage()
    {
        Scene.Reset();
        Image overlay = I();
        var handler = Scene.Add<ScreenOverlayHandler>("overlay", "overlay", overlay);
        handler.gameObject.SetActive(false);
        // Showing activates the handler's own inactive GameObject, while hiding turns off only the
        // overlay image's object.
        handler.ShowOverlay(true);
        Assert.True(handler.gameObject.activeSelf);
        handler.HideOverlay(true);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.True(handler.gameObject.activeSelf);
    }

    PlayerLevelHandler Result(int profileXP, int award, bool won, float boost = 1f)
    {
        Scene.Reset();
        // Boost_XP is set on the app root's global variables before the handler is initialised.
        Scene.AppRoot(new PlayerProfileData { XP = profileXP }).gameDataHandler.globalVariables.Boost_XP = boost;
        levelUp = new GameObject("levelUp");
        // Starts hidden so the tests can see whether a level-up turns it on.
        levelUp.SetActive(false);
        var handler = Scene.Add<PlayerLevelHandler>("result",
            "screenHeaderTF", writer = Scene.Add<WritingAnimation>("header", "textElement", header = T()),
            "currentLevelTF", cur = T(), "nextLevelTF", next = T(), "primaryFillBar", primary = I(),
            "secondaryFillBar", secondary = I(), "XPRewardDisplayTF", xpText = T(), "LevelUpDisplay", levelUp);
        handler.Initialise(award, won, () => fired++);
        return handler;
    }

    // 180 XP + 120 lands exactly on level 2's end (100..300): the bar fills to 1, no level-up.
    [Fact]
    public void ResultScreenTypesHeaderShowsXPAnimatesBarThenTransitions()
    {
        // At boost 1.5, 120 XP is 80 base plus a 40 bonus, shown in brackets; the starting bar is
        // (180 - 100) / 200 = 0.4.
        Result(180, 120, true, 1.5f);
        Assert.Equal("+120XP (+40)", xpText.text);
        Assert.Equal("2", cur.text);
        Assert.Equal("3", next.text);
        Assert.Equal(0.4f, primary.fillAmount, 4);
        Host.Run(1f);
        // StartsWith takes the prefix first: after one second the header holds a typed prefix of
        // the title.
        Assert.StartsWith(header.text, "Mission accomplished");
        Assert.InRange(header.text.Length, 1, 10);
        Host.Run(2.5f);
        // Partway through the fill, the secondary bar sits between its start of 0.4 and its end of
        // 1.
        Assert.InRange(secondary.fillAmount, 0.55f, 0.85f);
        Host.Run(1f);
        Assert.Equal(1f, secondary.fillAmount);
        Host.Run(0.9f);
        Assert.Equal("Mission accomplished", header.text);
        // Even with the bar full and the header typed at 5.4 s, the transition waits until 5.7 s.
        Assert.Equal(0, fired);
        Host.Run(0.3f);
        Assert.Equal(1, fired);
        Assert.False(levelUp.activeSelf);
        // The writer can be restarted with new text, and it types that text out within a second.
        writer.Initialise("Done");
        Host.Run(1f);
        Assert.Equal("Done", header.text);
    }

    [Fact]
    public void LevelUpShowsDisplayRefillsBarAndWaitsLonger()
    {
        // 150 XP crosses from level 1 into level 2 (100 to 300), so after the first fill the
        // display and labels advance and the bars restart from empty. They end at (150 - 100) /
        // 200 = 0.25, and with no boost there is no bracket.
        Result(50, 100, false);
        Assert.Equal("+100XP", xpText.text);
        Host.Run(4.2f);
        Assert.True(levelUp.activeSelf);
        Assert.Equal("2", cur.text);
        Assert.Equal("3", next.text);
        Assert.Equal(0f, primary.fillAmount);
        Assert.InRange(secondary.fillAmount, 0f, 0.1f);
        Host.Run(1f);
        Assert.Equal(0.25f, secondary.fillAmount);
        // With a level-up, the transition comes only after about 12.8 s in all, against 5.7 s
        // without one.
        Host.Run(7.2f);
        Assert.Equal("Mission failed", header.text);
        Assert.Equal(0, fired);
        Host.Run(0.4f);
        Assert.Equal(1, fired);
    }

    [Theory]
    [InlineData(100, 0.6f)]
    [InlineData(400, 1f)]
    public void MaxLevelCapsTheBarInsteadOfLevellingUp(int award, float end)
    {
        // 1200 XP is the top level, shown as MAX; the bar rises toward its end value and the
        // level-up display stays off.
        Result(1200, award, true);
        Assert.Equal("MAX", next.text);
        Host.Run(4.2f);
        Assert.Equal(end, secondary.fillAmount, 4);
        Assert.False(levelUp.activeSelf);
        Host.Run(1.5f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void SkipDisplayFiresTheTransitionAtOnceAndOnlyOnce()
    {
        // skipDisplay runs the callback at once, and the animation left running does not run it
        // again within six seconds.
        Result(0, 10, true).skipDisplay();
        Assert.Equal(1, fired);
        Host.Run(6f);
        Assert.Equal(1, fired);
    }
}

/*
 * Checks RocketInstanceData's stat totals and its Power score. The totals combine the archetype
 * base, upgrade level factors, plane skin boosts and the app's active session buff. Each test
 * resets the scene and rebuilds the app root, so the buff and the archetype edits do not carry
 * over.
 */
using Xunit;

public class MissileTests
{
    // ra_sidewinder: range 200, counter 50, damage/lockon/cooldown/ability 20 (Data/RocketArchetypes.csv).
    private static RocketInstanceData Rocket() =>
        new RocketInstanceData { archetypeID = "ra_sidewinder", upgCounter = 1, upgDamage = 2, upgLockOn = 3, upgCooldown = 1.4f, upgAbility = 2 };

    /// <summary>
    /// Stats are colon-separated names, and every buff here is worth 50%.
    /// </summary>
    private static void Buff(string stats) =>
        GlobalAppData.GlobalAppDataInstance.activeSessionBuff = new SessionBuffData { stats = stats, amount = 0.5f };

    [Fact]
    public void TotalsCombineLevelSkinBoostAndSessionBuff()
    {
        Scene.Reset();
        Scene.AppRoot();
        Buff("upgCounter:upgDamage");
        RocketInstanceData rocket = Rocket();
        // Skin boosts are pipe-separated name:fraction pairs.
        PlaneInstanceData plane = new PlaneInstanceData { equippedSkinBoosts = "missileCounterBoost:0.1|missileDamageBoost:0.25|missileCooldownBoost:0.5" };

        Assert.Equal(66f, rocket.TotalCounter(plane, false), 3);        // 50 * 1.2 + 10%: the comment's example
        Assert.Equal(96f, rocket.TotalCounter(plane, true), 3);         // + buff 50% of 60
        Assert.Equal(24f * 1.75f, rocket.TotalDamage(plane, true), 3);  // 20 * 1.2, + 25% skin, + 50% buff
        Assert.Equal(23f, rocket.TotalLockon(plane, true), 3);          // 20 * 1.15, no boost, not buffed
        Assert.Equal(28.5f, rocket.TotalCooldown(plane, true), 3);      // 20 * 0.95 + 50% skin, not buffed
        Assert.Equal(30f, rocket.TotalAbility(null, true), 3);          // 20 * 1.5
        Assert.Equal(200f, rocket.TotalRange());
    }

    [Fact]
    public void EachBuffMatchesOnlyItsOwnStatName()
    {
        Scene.Reset();
        Scene.AppRoot();
        // "upgcounter", with the wrong case, and "upgDamage ", with a trailing space, match
        // nothing, so counter and damage stay unbuffed.
        Buff("upgLockOn:upgCooldown:upgAbility:upgcounter:upgDamage ");
        RocketInstanceData rocket = Rocket();

        Assert.Equal(60f, rocket.TotalCounter(null, true), 3);
        Assert.Equal(24f, rocket.TotalDamage(null, true), 3);
        // Lock-on is buffed, 23 × 1.5 = 34.5, and so is ability, 30 × 1.5 = 45.
        Assert.Equal(34.5f, rocket.TotalLockon(null, true), 3);
        Assert.Equal(28.5f, rocket.TotalCooldown(null, true), 3);
        Assert.Equal(45f, rocket.TotalAbility(null, true), 3);
        Assert.Equal(23f, rocket.TotalLockon(null, false), 3);
        // An empty skin-boost list gives 0.
        Assert.Equal(0f, new PlaneInstanceData().GetBoostBySkin("missileLockBoost"));
    }

    [Fact]
    public void PowerIsRootOfStatsOverRangeAndRangeClampsToOne()
    {
        Scene.Reset();
        // Without app data the total is 1, not a computed value.
        Assert.Equal(1f, Rocket().TotalCounter(null, true));  // no app data yet
        Scene.AppRoot();
        var archetypes = GlobalAppData.GlobalAppDataInstance.gameDataHandler.RocketArchetypes;
        archetypes["even"] = new RocketArchetypeData { upgRange = 200, upgCounter = 20, upgDamage = 20, upgLockon = 20, upgCooldown = 20, upgAbility = 20 };
        archetypes["short"] = new RocketArchetypeData { upgRange = 0.25f };
        RocketInstanceData rocket = new RocketInstanceData { archetypeID = "even" };

        Assert.Equal(9, rocket.Power(null));  // sqrt(10 * 20^5 / 400000) = sqrt(80)
        Buff("upgCounter");
        // Power ignores the buff unless the second argument is true. With it the counter becomes
        // 30, giving sqrt(10 · 20⁴ · 30 / 400000) = sqrt(120) ≈ 10.95, which comes out as 11.
        Assert.Equal(9, rocket.Power(null));
        Assert.Equal(11, rocket.Power(null, true));  // sqrt(120)
        // A range below 1 is raised to 1.
        Assert.Equal(1f, new RocketInstanceData { archetypeID = "short" }.TotalRange());
    }
}

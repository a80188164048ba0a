/*
 * Tests Damage_Manager_AI, the missile lock-on and counter-measure defence, and the Follow and
 * Interpolator movers. Each test runs in a scene the constructor rebuilds: a player and an enemy
 * plane, the HUD, the game manager, input, a main camera and the crosshair. The damage tests check
 * the order in which armour and health absorb a hit, crits, a health floor, kill records in
 * AchievementTracker, damage over time and floating damage text. The defence tests place a
 * missile, let lock-on run under Host time and tap the screen through EasyTouch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LockOn = Weapon_Manager_Missile.LockOnState;

public class CombatTests
{
    readonly Damage_Manager_AI player, enemy;
    readonly toggle enemyRoot;
    readonly HUDHandler hud;
    readonly Game_Manager gm;

    // A battle as the scene holds it: two planes, the HUD, the game manager, input, camera, reticule.
    public CombatTests()
    {
        // xUnit makes a new instance for each test, but AchievementTracker and
        // Attack_Defend_Manager hold static state, so that state is reset before the planes are
        // made.
        Scene.Reset();
        AchievementTracker.Pause = false;
        AchievementTracker.PlaneTypesShotDown = new List<string>();
        AchievementTracker.PlanesShotDown = 0;
        Attack_Defend_Manager.CurrentGameState = Attack_Defend_Manager.gameState.none;
        Attack_Defend_Manager.CurrentCombatPhase = Attack_Defend_Manager.CombatPhase.None;
        player = Plane(Faction.Player, out _);
        enemy = Plane(Faction.Enemy, out enemyRoot);
        hud = Scene.Add<HUDHandler>("HUD", "PlayerPlaneTrackingIcon", Rect("PlayerIcon"),
            "enemyPlaneTrackingIconRectTransform", Rect("EnemyIcon"), "gunHitDisplay", Off("GunHit"),
            "counterMeasureCoolingDownDisplay", Off("Cooling"),
            "counterMeasureLockFill", new GameObject("Fill").AddComponent<Image>(), "missileTracker", Rect("MissileTracker"));
        // CurrentEnemyPlane is the plane type that a kill records.
        gm = Scene.Add<Game_Manager>("GameManager", "CurrentEnemyPlane", "Zero");
        Scene.Add<Input_Manager>("Input");
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Scene.Add<GUI_Crosshair_Position>("Crosshair");
        Damage_Manager_AI.DamageTextEnabled = true;
        // One tick lets the components run their start-up against the full scene before any test
        // acts.
        Host.Tick(0.02f);
    }

    /// <summary>
    /// Builds a plane as the damage code finds it. A faction root holds an inactive explosion, and
    /// a child plane carries named effect objects, both weapon managers, combo, abilities and
    /// damage. The plane starts at 100 health and no armour.
    /// </summary>
    static Damage_Manager_AI Plane(Faction faction, out toggle root)
    {
        GameObject boom = Off(faction + "Explosion");
        root = Scene.Add<toggle>(faction + "Root", "explosion", boom);
        boom.transform.SetParent(root.transform);
        faction.RegisterPlane(root.gameObject);
        GameObject plane = Child("Plane", root.transform);
        // Fx finds these effects by object name, so the names must stay as they are.
        Child("P_FX_Ricochet", plane.transform).AddComponent<ParticleSystem>();
        Child("FX_SmokeTrail", plane.transform).AddComponent<ParticleSystem>();
        Child("P_FX_ContrailLeft", plane.transform).AddComponent<TrailRenderer>();
        plane.AddComponent<Weapon_Manager_Gun>();
        plane.AddComponent<Weapon_Manager_Missile>();
        plane.AddComponent<ComboController>();
        plane.AddComponent<Abilities>();
        Damage_Manager_AI damage = plane.AddComponent<Damage_Manager_AI>();
        damage.setHealthAndArmour(100, 0);
        return damage;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static GameObject Off(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static RectTransform Rect(string name) => new GameObject(name).AddComponent<RectTransform>();

    /// <summary>
    /// Returns null when no child of type T has that name.
    /// </summary>
    static T Fx<T>(Damage_Manager_AI plane, string name) where T : Component =>
        Array.Find(plane.GetComponentsInChildren<T>(), c => c.name == name);

    Weapon_Manager_Missile Launcher => player.GetComponent<Weapon_Manager_Missile>();

    [Fact]
    public void HitPassesThroughExtraArmourArmourExtraHealthThenHealth()
    {
        enemy.setHealthAndArmour(100, 10);
        enemy.ExtraArmour = 5;
        enemy.ExtraHealth = 8;
        ComboController combo = enemy.GetComponent<ComboController>();
        combo.ComboEnergy = 100;
        // 40 costs 5 extra armour (of 20), leaving 40-2*5=30; 10 armour (of 15), leaving 10; 8 extra health, 2 health.
        enemy.TakeDamage(40, new PassiveAbility { ArmourDamageFactor = 0.5f, ArmourDamageToBaseDamageFactor = 2 }, null);
        Assert.Equal((0f, 0f, 0f, 98f), (enemy.ExtraArmour, enemy.Armour, enemy.ExtraHealth, enemy.Health));
        // Only the 2 points that reached health count as damage taken.
        Assert.Equal(2f, enemy.TotalDamageTaken);
        // Being hit costs the enemy combo energy, which falls from 100 to 75.
        Assert.Equal(75f, combo.ComboEnergy);
        // A hit on the enemy shows the gun-hit marker on the HUD.
        Assert.True(hud.gunHitDisplay.activeSelf);
    }

    [Fact]
    public void CritAndDamageAbilityMultiplyOnlyWhenTheyApply()
    {
        // The upgrade multiplier is set on the attacking side, the player.
        player.GetComponent<Abilities>().UpgradeAbilityMultiplier = 1.2f;
        // A chance of 1 always crits: 10 × 2 crit × 1.5 ability × 1.2 multiplier = 36, which
        // leaves 64.
        enemy.TakeDamage(10, new PassiveAbility { CriticalChance = 1, CriticalDamageMultiplier = 2 }, new DamageAbility { Arg1 = 1.5f });
        Assert.Equal(64f, enemy.Health, 3);
        // No crit chance, and an ability that is not a DamageAbility: plain damage.
        enemy.TakeDamage(10, new PassiveAbility { CriticalDamageMultiplier = 3 }, new AttackAbility { Arg1 = 5 });
        Assert.Equal(54f, enemy.Health, 3);
    }

    [Fact]
    public void HealthFloorKeepsAFractionOfMaxHealth()
    {
        enemy.setHealthAndArmour(200, 0);
        // The 0.1 floor keeps 10% of the 200 max health, so health stops at 20 and only 180 counts
        // as taken.
        enemy.TakeDamage(500, 0.1f, null, null);
        Assert.Equal(20f, enemy.Health);
        Assert.Equal(180f, enemy.TotalDamageTaken);
        // Stopping at the floor is not a kill.
        Assert.Null(gm.ShotDownFaction);
        // The damaged plane starts its smoke trail.
        Assert.True(Fx<ParticleSystem>(enemy, "FX_SmokeTrail").isPlaying);
    }

    [Fact]
    public void KillRecordsPlaneTypeOnceSortedAndCountsEachKill()
    {
        // Seeds the list with one type so the sorting and the single entry per type can be seen
        // below.
        AchievementTracker.PlaneTypesShotDown.Add("Zero");
        gm.CurrentEnemyPlane = "Bf109";
        AttackAbility ability = new AttackAbility();
        ability.Enable(true);
        enemy.GetComponent<Abilities>().PlaneAbility = ability;
        enemy.TakeDamage(150, null, null);
        Assert.Equal(Faction.Enemy, gm.ShotDownFaction);
        // The kill disables the shot plane's ability.
        Assert.False(ability.IsEnabled);
        enemy.TakeDamage(150, null, null);
        // Hitting a plane already at 0 changes nothing: damage taken stays at 100, capped by
        // health, and the kill is not counted again.
        Assert.Equal((0f, 100f, 1), (enemy.Health, enemy.TotalDamageTaken, AchievementTracker.PlanesShotDown));
        enemy.setHealthAndArmour(100, 0);
        enemy.TakeDamage(150, null, null);
        // On the second kill of the same type the count rises, but Bf109 is stored once and sorted
        // ahead of Zero.
        Assert.Equal(new[] { "Bf109", "Zero" }, AchievementTracker.PlaneTypesShotDown);
        Assert.Equal(2, AchievementTracker.PlanesShotDown);
    }

    [Fact]
    public void PlayerDeathAndPausedKillsAreNotRecorded()
    {
        player.GetComponent<Weapon_Manager_Gun>().enabled = false;
        player.TakeDamage(150, null, null);
        Assert.Equal(Faction.Player, gm.ShotDownFaction);
        // A hit on the player does not show the gun-hit marker.
        Assert.False(hud.gunHitDisplay.activeSelf);
        AchievementTracker.Pause = true;
        enemy.TakeDamage(150, null, null);
        Assert.Equal(Faction.Enemy, gm.ShotDownFaction);
        // With the tracker paused, the kill still reports its faction but nothing is recorded.
        Assert.Equal(0, AchievementTracker.PlanesShotDown);
        Assert.Empty(AchievementTracker.PlaneTypesShotDown);
    }

    [Fact]
    public void DamageOverTimeTicksUntilItsEndAndReapplyingOnlyExtendsIt()
    {
        PassiveAbilityOverTime Burn(float factor) =>
            new PassiveAbilityOverTime { AbilityName = "Burn", Duration = 1, Tick = 0.3f, TickDamageFactor = factor };
        enemy.TakeDamage(10, Burn(0.5f), null); // t 0.02: 10, then 5 every 0.3 s until 1.02
        Host.Run(0.4f);
        // 10 direct damage plus the tick at 0.32 s gives 100 − 15 = 85.
        Assert.Equal(85f, enemy.Health);
        enemy.TakeDamage(10, Burn(2), null); // t 0.42: 10; the end moves to 1.42, the ticks stay 5
        // 20 direct damage plus five ticks of 5 takes 45 in all, which leaves 55.
        Host.Run(3);
        Assert.Equal(55f, enemy.Health); // ticks at 0.32, 0.62, 0.92, 1.22, 1.52
    }

    [Fact]
    public void DestroyAfterSecondsExplodesAndRaisesDestructAfterTheDelay()
    {
        Damage_Manager_AI destroyed = null;
        Damage_Manager_AI.destructionHandler handler = sender => destroyed = sender;
        Damage_Manager_AI.destruct += handler;
        try
        {
            // DestroyAfterSeconds is a coroutine, so it has to be started on the plane.
            enemy.StartCoroutine(enemy.DestroyAfterSeconds(1));
            Host.Run(0.9f);
            // At 0.9 s nothing has happened yet; by 1.1 s the root's explosion is active and
            // destruct has fired with this plane.
            Assert.False(enemyRoot.explosion.activeSelf);
            Assert.Null(destroyed);
            Host.Run(0.2f);
            Assert.True(enemyRoot.explosion.activeSelf);
            Assert.Same(enemy, destroyed);
            // Destruction switches off the contrail's trail renderer.
            Assert.False(Fx<TrailRenderer>(enemy, "P_FX_ContrailLeft").enabled);
        }
        finally
        {
            // destruct is a static event, so the handler is removed even if an assertion fails.
            Damage_Manager_AI.destruct -= handler;
        }
    }

    [Fact]
    public void HitShowsFloatingTextsUnderTheTrackerThatRiseFadeAndGo()
    {
        enemy.setHealthAndArmour(100, 5);
        // 12.5 against 5 armour shows 5 in blue for armour and 7.5 in red for health, each as a
        // child text of the enemy tracker.
        enemy.TakeDamage(12.5f, null, null);
        Transform icon = hud.enemyPlaneTrackingIconRectTransform;
        Text armour = icon.GetChild(0).GetComponent<Text>(), health = icon.GetChild(1).GetComponent<Text>();
        Assert.Equal(("5.00", "7.50"), (armour.text, health.text));
        Assert.True(armour.color == Color.blue && health.color == Color.red);
        Assert.Equal(new Vector3(50, -25, 0), health.transform.localPosition); // stacked under the first
        Host.Run(2);
        // After 2 s the first text has risen to y 100 and faded to half alpha; after 4.1 s both
        // texts are gone.
        Assert.Equal(100.0, armour.transform.localPosition.y, 0.5);
        Assert.Equal(0.5, armour.color.a, 0.02);
        Host.Run(2.1f);
        Assert.Equal(0, icon.childCount);

        // With the static flag off a hit makes no text; the flag is switched back on before the
        // next hit.
        Damage_Manager_AI.DamageTextEnabled = false;
        player.TakeDamage(3, null, null);
        Assert.Equal(0, hud.PlayerPlaneTrackingIcon.childCount);
        Damage_Manager_AI.DamageTextEnabled = true;
        player.TakeDamage(3, null, null);
        Assert.Equal("3.00", hud.PlayerPlaneTrackingIcon.GetChild(0).GetComponent<Text>().text);
    }

    Missile Incoming(float energy)
    {
        // CounterMeasureEnergy drives the lock: 0 starts unlocked, and -2.5 counts as already
        // locked in the tests below.
        Missile missile = Scene.Add<Missile>("Missile", "CounterMeasureEnergy", energy);
        missile.transform.position = new Vector3(480, 270, 10);
        missile.ShowTracker(true);
        Launcher.IncomingMissiles.AddLast(missile);
        return missile;
    }

    Missile Defence(float energy)
    {
        Scene.Add<DefensePhaseDeployCounterMeasures>("Defence", "Reticules", new[] { new Texture { name = "reticule-3" } });
        // The defending state lets the defence phase run, and the tick lets it pick up the
        // missile.
        Attack_Defend_Manager.CurrentGameState = Attack_Defend_Manager.gameState.defending;
        Missile missile = Incoming(energy);
        Host.Tick(0.02f);
        return missile;
    }

    static void Tap(float x)
    {
        // A tap is a touch start at x; the tick lets the defence handle it.
        EasyTouch.RaiseTouchStart(new Gesture { startPosition = new Vector2(x, 500) });
        Host.Tick(0.02f);
    }

    [Fact]
    public void LockOnOverFramesThenRightHalfTapDeploysCounterMeasure()
    {
        Missile missile = Defence(0);
        // After 1 s the lock is still building, with the fill at about 0.41 and the tracker
        // anchored at a quarter of the screen.
        Host.Run(1);
        Assert.Equal(LockOn.Locking, missile.LockState);
        Assert.Equal(0.41, hud.counterMeasureLockFill.fillAmount, 0.02);
        Assert.Equal(new Vector2(0.25f, 0.25f), hud.missileTracker.anchorMin);
        // By 3 s the lock is complete and the fill is full.
        Host.Run(2);
        Assert.Equal(LockOn.Locked, missile.LockState);
        Assert.Equal(1f, hud.counterMeasureLockFill.fillAmount);
        Tap(100); // left half: ignored
        Assert.Equal(0, DefensePhaseDeployCounterMeasures.dodged);
        Tap(1500);
        // A deployed counter measure sets the missile's energy to NaN, counts a dodge, hides the
        // missile's tracker and shows the cooling-down display.
        Assert.True(float.IsNaN(missile.CounterMeasureEnergy));
        Assert.Equal(1, DefensePhaseDeployCounterMeasures.dodged);
        Assert.False(missile.TrackerShown);
        Assert.True(hud.counterMeasureCoolingDownDisplay.activeSelf);
    }

    [Fact]
    public void OverheatedLauncherDropsTapAndTheLastCounterMeasureReturnsToGunDefence()
    {
        Launcher.CounterMeasures = 2;
        Defence(-2.5f); // already locked
        Tap(1500); // deploys; the launcher cools down for a second
        Launcher.IncomingMissiles.Clear();
        Missile second = Incoming(-2.5f);
        Host.Tick(0.02f);
        // This tap comes during the cool-down and is dropped, not held for later, since the
        // missile is unchanged 1.1 s on.
        Tap(1500);
        Host.Run(1.1f);
        Assert.Equal(-2.5f, second.CounterMeasureEnergy);
        Assert.Equal(1, DefensePhaseDeployCounterMeasures.dodged);
        // One counter measure is still left, so the HUD has not moved to gun defence.
        Assert.NotEqual(HUDStage.GunDefenceStage, hud.CurrentStage);
        Tap(1500);
        Assert.Equal(2, DefensePhaseDeployCounterMeasures.dodged);
        Assert.Equal(0, Launcher.CounterMeasures);
        // Using the last counter measure moves the HUD to its gun-defence stage.
        Assert.Equal(HUDStage.GunDefenceStage, hud.CurrentStage);
    }

    [Fact]
    public void FollowStaysBetweenPlayerSocketAndBackAtRatio()
    {
        GameObject socket = new GameObject("Socket") { tag = "PlayerPlaneSocket" };
        GameObject back = new GameObject("Back");
        back.transform.position = new Vector3(40, 20, 0);
        Follow follow = Scene.Add<Follow>("Follow", "back", back.transform, "ratio", 0.25f);
        Host.Tick(0.02f);
        // The follower sits at ratio 0.25 of the way from the socket toward back: with the socket
        // at the origin that is 0.25 × (40, 20) = (10, 5).
        Assert.Equal(new Vector3(10, 5, 0), follow.transform.position);
        socket.transform.position = new Vector3(0, 100, 0);
        Host.Tick(0.02f);
        // With the socket at (0, 100), y = 100 + 0.25 × (20 − 100) = 80 and x = 0 + 0.25 × 40 =
        // 10.
        Assert.Equal(new Vector3(10, 80, 0), follow.transform.position);
    }

    [Fact]
    public void InterpolatorHoldsForLatencyThenReachesMovingTargetAndResetsOrbit()
    {
        Camera_Orbit orbit = Scene.Add<Camera_Orbit>("Orbit", "Yaw", 45f);
        GameObject from = Child("From", orbit.transform);
        from.transform.position = new Vector3(10, 20, 0);
        GameObject to = new GameObject("To");
        to.transform.position = new Vector3(100, 0, 0);
        to.transform.rotation = new Quaternion(0, 1, 0, 0);
        Interpolator lerp = Scene.Add<Interpolator>("Lerp", "From", from.transform, "To", to.transform, "Duration", 2f, "LatencyAmount", 0.2f);
        Host.Run(0.3f); // latency: 0.4 s
        // During the latency the orbit's 45° yaw is reset to 0 and the object holds at From.
        Assert.Equal(0f, orbit.Yaw);
        Assert.Equal(new Vector3(10, 20, 0), lerp.transform.position);
        Host.Run(1.8f);
        // 2.1 s in, the move has reached To in both position and rotation.
        Assert.Equal(new Vector3(100, 0, 0), lerp.transform.position);
        Assert.True(lerp.transform.rotation == to.transform.rotation);
        to.transform.position = new Vector3(100, 50, 0);
        Host.Tick(0.02f);
        // Once it has arrived, the object follows To on each tick.
        Assert.Equal(new Vector3(100, 50, 0), lerp.transform.position);
    }
}

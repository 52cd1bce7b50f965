/*
 * Drives the game's combat code on the stub engine with xUnit. Each test builds a scene, spawns
 * units from the EnemyDatabase resource, advances frames with EngineHost.Step, Run or Until, and
 * fakes weapon contacts through Hit. It then checks health, removed components, sounds, UI and
 * prefs. The kills counter, KillNotifier's event, Settings and the battle data are static and
 * outlive a test, so tests reset or restore what they change.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CombatTests
{
    /// <summary>
    /// Counts kill events since the last CountKills call; being static, it is shared by every test
    /// in the class.
    /// </summary>
    static int kills;
    static void Count(object s, EventArgs e) => kills++;

    /// <summary>
    /// Unsubscribing first keeps a single Count handler however often tests call this, so one kill
    /// never counts twice; the tally then restarts at zero.
    /// </summary>
    static void CountKills()
    {
        KillNotifier.onEnemyKilled -= Count;
        KillNotifier.onEnemyKilled += Count;
        kills = 0;
    }

    /// <summary>
    /// Clones enemy prefab i from the EnemyDatabase resource, placed x units along the x axis with
    /// no rotation.
    /// </summary>
    static GameObject Unit(int i, float x = 0f) => Object.Instantiate(Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase").enemies[i].prefab, new Vector3(x, 0f, 0f), Quaternion.identity);

    static float Hp(GameObject g) => g.GetComponent<HealthComponent>().Health;

    /// <summary>
    /// Zeroing the damage cooldown lets back-to-back Hit calls with no frame between them each
    /// land, as the two helmet hits (to 88, then 58) need; the contact point is the target's own
    /// position.
    /// </summary>
    static void Hit(Weapon w, GameObject target)
    {
        w.addDamageCooldown(0f);
        EngineHost.Collide(w.gameObject, target, target.transform.position);
    }

    /// <summary>
    /// Starts a fresh host with an active 40-damage "Blade" at the origin, so an unarmoured landed
    /// hit costs 40 (100 to 60); cut sets cutEnemy.
    /// </summary>
    static Weapon Blade(bool cut)
    {
        TestHost.Start();
        Scenes.Add<SceneTimeFix>("SceneTimeFix");
        Weapon w = PlayerTests.Item<Weapon>("Blade", Vector3.zero);
        w.damage = 40f;
        w.deactivated = false;
        w.cutEnemy = cut;
        return w;
    }

    /// <summary>
    /// Steps at most 60 frames and stops early once done holds; if done still fails after that, the
    /// assert fails the test here.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 60 && !done(); i++) EngineHost.Step();
        Assert.True(done());
    }

    [Fact]
    public void OrderedUnitsSwingInReachAndOnlyASwingHurts()
    {
        TestHost.Start();
        Scenes.Add<SceneTimeFix>("SceneTimeFix");
        GameObject red = Unit(1), blue = Unit(0, 6f);
        Scenes.Add<UnitManager>("UnitManager").StartWork();
        AI ai = red.GetComponent<AI>();
        Weapon sword = red.GetComponentInChildren<Weapon>(), blueSword = blue.GetComponentInChildren<Weapon>();
        Until(() => ai.target != null);
        // A contact before any swing: AttackAllowed is still false and, as the later Hp check
        // shows, blue is unhurt.
        Hit(sword, blue);
        Assert.False(ai.AttackAllowed);
        Until(() => Vector3.Distance(red.transform.position, blue.transform.position) < 1.51f);
        Until(() => ai.AttackAllowed);
        Assert.Equal(1, red.GetComponent<Animator>().GetInteger("IsAttacking"));
        Until(() => !ai.AttackAllowed);
        // A contact after the swing has ended also leaves blue at its full 100.
        Hit(sword, blue);
        Assert.Equal(100f, Hp(blue));

        CountKills();
        Until(() => ai.AttackAllowed);
        Hit(sword, blue);
        EngineHost.Run(0.1f);
        // A hit during a swing kills blue: within 0.1 s it loses its Unit, AI and HealthComponent,
        // its sword is deactivated and unparented, and exactly one kill is counted.
        Assert.True(blue.GetComponent<Unit>() == null && blue.GetComponent<AI>() == null);
        Assert.True(blue.GetComponent<HealthComponent>() == null);
        Assert.True(blueSword.deactivated);
        Assert.Null(blueSword.transform.parent);
        Assert.Equal(1, kills);
        EngineHost.Run(1f);
        Assert.False(ai.AttackAllowed);
    }

    [Fact]
    public void HealthRegeneratesAndThePlayersDeathMakesARagdoll()
    {
        var p = PlayerTests.Player(Vector3.zero);
        HealthComponent h = p.GetComponent<HealthComponent>();
        // 30 damage leaves 70, and addDamage returns true while the player lives; regeneration
        // makes it 73 after 1 s, compared to one decimal.
        h.refillHealth = true;
        Assert.True(h.addDamage(30f));
        EngineHost.Run(1f);
        Assert.Equal(73f, h.Health, 1);
        CountKills();
        // 80 more kills the player, so addDamage returns false; the player and its Animator are
        // gone within 0.1 s, and the death adds no kill.
        Assert.False(h.addDamage(80f));
        EngineHost.Run(0.1f);
        Assert.True(p == null && h.GetComponent<Animator>() == null);
        Assert.Equal(0, kills);
    }

    [Fact]
    public void OwnersRidersHorsesAndTeamMatesAreNotHit()
    {
        Weapon blade = Blade(false);
        GameObject blue = Unit(0), red = Unit(1), rider = Unit(2);
        EngineHost.Step();
        // The blade's last and second-last owners are spared: red and rider stay at 100 + 100,
        // while blue drops to 60.
        blade.lastOwner = red;
        blade.secondLastOwner = rider;
        Hit(blade, red);
        Hit(blade, rider);
        Hit(blade, blue);
        Assert.Equal(200f, Hp(red) + Hp(rider));
        Assert.Equal(60f, Hp(blue));

        blade.lastOwner = blade.secondLastOwner = null;
        // Neither the rider holding the blade nor its horse is hurt: 100 + 60.
        blade.transform.SetParent(rider.transform);
        rider.AddComponent<Rider_AI>().horse = blue;
        Hit(blade, rider);
        Hit(blade, blue);
        Assert.Equal(160f, Hp(rider) + Hp(blue));

        rider.GetComponent<Rider_AI>().horse = null;
        // With teamkill off, only red drops (60 + 60 = 120), so blue is on the rider's side;
        // turning teamkill on then takes blue from 60 to 20.
        CustomBattleEditorRuntimeData.currentBattleData = new CustomBattleData();
        Hit(blade, blue);
        Hit(blade, red);
        Assert.Equal(120f, Hp(blue) + Hp(red));
        CustomBattleEditorRuntimeData.currentBattleData.teamkillEnabled = true;
        Hit(blade, blue);
        // Cleared before the assert, so a failure here cannot leak battle data into other tests.
        CustomBattleEditorRuntimeData.currentBattleData = null;
        Assert.Equal(20f, Hp(blue));
    }

    [Fact]
    public void ArmourShieldsBladesTowersCastlesThrowsAndStuckShots()
    {
        Weapon blade = Blade(true);
        GameObject a = Unit(1), b = Unit(3);
        GameObject helmet = Scenes.Obj("Helmet", a);
        helmet.AddComponent<Armor>();
        Tower tower = Scenes.Add<Tower>("Tower");
        GameObject help = Scenes.Obj("Help", tower.gameObject);
        help.layer = LayerMask.NameToLayer("Weapon_HelpCollider");
        Castle castle = Scenes.Add<Castle>("Castle");
        castle.partHealth = 20f;
        GameObject wall = Scenes.Obj("Wall", castle.gameObject);
        EngineHost.Step();
        Settings.soundEffectVolume = 0.5f;

        // Through Armor, a cutting hit costs 12 (100 to 88) and plays a Shield_Arrow sound at
        // volume 0.5; a non-cutting hit then costs 30 (to 58).
        Hit(blade, helmet);
        Assert.Equal(88f, Hp(a), 3);
        Assert.Equal(0.5f, GameObject.Find("Shield_Arrow").GetComponent<AudioSource>().volume);
        blade.cutEnemy = false;
        Hit(blade, helmet);
        Assert.Equal(58f, Hp(a), 3);
        Hit(blade, Scenes.Add<Shield>("Shield", a).gameObject);
        Hit(blade, a.GetComponentInChildren<Weapon>().gameObject);
        Assert.Equal(58f, Hp(a), 3);
        // With sound off, hitting the tower's help-collider child still damages the tower (to 480)
        // but spawns no Sword_Wood sound; a direct hit then costs 40 (to 440).
        Settings.soundEffects = false;
        Hit(blade, help);
        Assert.Equal(480f, tower.health);
        Assert.Null(GameObject.Find("Sword_Wood"));
        Settings.soundEffects = true;
        Settings.soundEffectVolume = 1f;
        Hit(blade, tower.gameObject);
        Assert.Equal(440f, tower.health);
        // Two hits on a wall of a castle with partHealth 20 destroy the wall but not the castle.
        Hit(blade, wall);
        Hit(blade, wall);
        EngineHost.Step();
        Assert.True(wall == null && castle != null);

        blade.deactivated = true;
        Hit(blade, b);
        blade.deactivated = false;
        blade.isThrowing = true;
        Hit(blade, b);
        Assert.Equal(60f, Hp(b));
        blade.cutEnemy = true;
        Hit(blade, a);
        EngineHost.Step();
        Assert.True(a.GetComponent<Unit>() == null);

        // A 15-damage projectile with FreezeOnImpact. On impact it sticks to b, loses its
        // Rigidbody and FreezeOnImpact, disables its collider and deactivates, and b drops from 60
        // to 45.
        GameObject arrow = Scenes.Obj("Arrow");
        arrow.AddComponent<BoxCollider>();
        arrow.AddComponent<Rigidbody>();
        Weapon shot = arrow.AddComponent<Weapon>();
        shot.damage = 15f;
        shot.deactivated = false;
        shot.cutEnemy = false;
        arrow.AddComponent<FreezeOnImpact>();
        EngineHost.Step();
        EngineHost.Collide(arrow, b, Vector3.zero);
        EngineHost.Step();
        Assert.Same(b.transform, arrow.transform.parent);
        Assert.True(arrow.GetComponent<Rigidbody>() == null && arrow.GetComponent<FreezeOnImpact>() == null);
        Assert.False(arrow.GetComponent<Collider>().enabled);
        Assert.True(shot.deactivated);
        Assert.Equal(45f, Hp(b));
    }

    [Fact]
    public void ADroppedWeaponDespawnsUnlessPickedUpOrKeptByACustomBattle()
    {
        Weapon w = Blade(true);
        EngineHost.Step();
        // Picking the blade up after the reset keeps it alive past 61 s.
        w.resetWeapon();
        w.pickedUpWeapon();
        EngineHost.Run(61f, 0.5f);
        Assert.False(w == null);
        w.resetWeapon();
        // After a plain reset it lasts 49.5 s but is gone by 60.5 s.
        EngineHost.Run(49.5f, 0.5f);
        Assert.False(w == null);
        EngineHost.Run(11f, 0.5f);
        Assert.True(w == null);

        // LoadScene only records the scene; the Step lets it load with its "Kept" weapon before
        // the lookup.
        EngineHost.RegisterScene("CustomBattleRuntime", () => PlayerTests.Item<Weapon>("Kept", Vector3.zero));
        UnityEngine.SceneManagement.SceneManager.LoadScene("CustomBattleRuntime");
        EngineHost.Step();
        w = Object.FindObjectOfType<Weapon>();
        // In that scene, noDespawn stops resetWeapon from scheduling DestroyWeapon; once it is
        // off, the call is scheduled again.
        Settings.noDespawn = true;
        w.resetWeapon();
        Assert.False(w.IsInvoking("DestroyWeapon"));
        Settings.noDespawn = false;
        w.resetWeapon();
        Assert.True(w.IsInvoking("DestroyWeapon"));
    }

    static GladiatorArenaScreen Arena(int highscore, out GladiatorArenaAmbience crowd)
    {
        var p = PlayerTests.Player(Vector3.zero);
        // Stored before the first Step; 6 kills beat a saved 5 in the first arena test, while 2
        // kills only tie a saved 2.
        PlayerPrefs.SetInt("gladiatorArenaHighscore", highscore);
        Scenes.Add<Shield>("Shield", p.GetComponent<CharacterAnimationHelper>().leftHandBone.GetChild(0).gameObject);
        GladiatorArenaScreen a = Scenes.Add<GladiatorArenaScreen>("Arena");
        GameObject g = a.gameObject;
        a.backgroundImage = Scenes.NewImage("Background", g);
        a.scoreText = Scenes.Label("Score", g);
        a.newHighscoreImage = Scenes.NewImage("NewHighscore", g);
        a.dedicatedPauseMenu = Scenes.NewImage("Pause", g);
        a.player = p.gameObject;
        a.timeController = Scenes.Add<TimeController>("TimeController");
        Scenes.NewPauseMenu();
        a.cursorController = Scenes.Add<CursorController>("CursorController");
        a.goodColor = Color.green;
        a.badColor = Color.red;
        crowd = Scenes.Add<GladiatorArenaAmbience>("Crowd");
        EngineHost.Step();
        return a;
    }

    [Fact]
    public void AnArenaGameCountsKillsUntilThePlayerDiesAndSavesTheHighscore()
    {
        var a = Arena(5, out var crowd);
        Assert.Null(a.player.GetComponentInChildren<Shield>());
        Assert.False(a.backgroundImage.gameObject.activeSelf);
        AudioChorusFilter chorus = crowd.GetComponent<AudioChorusFilter>();
        // One kill sets mood to 0.2 and, a frame later, crowd volume to 0.3. Six kills at that
        // rate would pass 1, but mood stays at 1, then decays to 0.99 over 10 s.
        KillNotifier.enemyKilled();
        Assert.Equal(0.2f, crowd.mood, 3);
        Assert.True(chorus.wetMix2 >= 1f);
        EngineHost.Step();
        Assert.Equal(0.3f, crowd.GetComponent<AudioSource>().volume, 3);
        for (int i = 0; i < 5; i++) KillNotifier.enemyKilled();
        Assert.Equal(1f, crowd.mood);
        EngineHost.Run(10f);
        Assert.Equal(0.99f, crowd.mood, 3);
        Assert.True(chorus.wetMix1 > 0.5f && chorus.wetMix2 < 1f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // Dying with 6 kills against a saved 5 shows the new-highscore image, green background and
        // pause menu and saves 6. Time then slows, reaching scale 0 by 2.5 s, and the cursor
        // unlocks.
        a.player.GetComponent<HealthComponent>().addDamage(100f);
        EngineHost.Run(0.05f);
        Assert.True(a.backgroundImage.gameObject.activeSelf && a.newHighscoreImage.gameObject.activeSelf);
        Assert.Equal("Score:\t\t\t6\nHighscore:\t6", a.scoreText.text);
        Assert.Equal(Color.green, a.backgroundImage.color);
        Assert.Equal(6, PlayerPrefs.GetInt("gladiatorArenaHighscore"));
        Assert.True(a.dedicatedPauseMenu.gameObject.activeSelf);
        EngineHost.Run(1f);
        Assert.InRange(Time.timeScale, 0.1f, 0.9f);
        EngineHost.Run(1.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void TheArenaAmbienceNeverMixesBelowHalfAndATieIsNoNewHighscore()
    {
        var a = Arena(2, out var crowd);
        // wetMix1 rests at its 0.5 floor; a 2-kill tie gets the red colour and no new-highscore
        // image.
        EngineHost.Run(1f);
        Assert.Equal(0.5f, crowd.GetComponent<AudioChorusFilter>().wetMix1);
        KillNotifier.enemyKilled();
        KillNotifier.enemyKilled();
        a.player.GetComponent<HealthComponent>().addDamage(100f);
        EngineHost.Run(0.05f);
        Assert.Equal("Score:\t\t\t2\nHighscore:\t2", a.scoreText.text);
        Assert.Equal(Color.red, a.backgroundImage.color);
        Assert.False(a.newHighscoreImage.gameObject.activeSelf);
    }
}

/*
 * Drives the player character through a scripted engine host. Player spawns a character with
 * default controls, camera preferences, a HUD and optional armor, and each test then feeds axes,
 * keys and collisions frame by frame. The tests check movement, camera views, melee and thrown
 * weapons, ranged reloads and control of siege engines. The static hud is reassigned on every
 * Player call, so each test reads the HUD of its own spawn. Tap, Hold and Man wrap key input with
 * the frames the game needs to see a press or release before the next assertion.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    internal static HUD hud;

    /// <summary>
    /// Resets the engine, the controls and the sensitivity first, because all of them are static
    /// and would otherwise carry over from the previous test.
    /// </summary>
    internal static CharacterMovementController Player(Vector3 at, int armor = 0, float mouse = 5f)
    {
        TestHost.Start();
        Controls.restoreDefaults();
        Settings.mouseSensitivity = mouse;
        // Writes the camera defaults into PlayerPrefs: indices 0 to 2 take the position and 3 to 5
        // the rotation, each picked by i % 3, so i = 4 stores defaultCameraRotation[1] under
        // cameraRotY.
        string[] keys = { "cameraPosX", "cameraPosY", "cameraPosZ", "cameraRotX", "cameraRotY", "cameraRotZ" };
        for (int i = 0; i < 6; i++)
            PlayerPrefs.SetFloat(keys[i], (i < 3 ? CameraSettings.defaultCameraPosition : CameraSettings.defaultCameraRotation)[i % 3]);
        hud = Scenes.NewHud();
        Scenes.Add<SceneTimeFix>("SceneTimeFix");
        GameObject p = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Character"), at, Quaternion.identity);
        // Each armor piece is added under the middle transform of CharacterArmorBones; armor = 2
        // gives two pieces.
        for (int i = 0; i < armor; i++) Scenes.Add<Armor>("Armor", p.GetComponent<CharacterArmorBones>().middle);
        // One step lets the new objects run their startup code before the controller is handed
        // back.
        EngineHost.Step();
        return p.GetComponent<CharacterMovementController>();
    }

    internal static T Item<T>(string name, Vector3 at) where T : Component
    {
        GameObject g = Scenes.Obj(name);
        g.transform.position = at;
        // The collider and the rigidbody go on before T, so both already exist when T is added.
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>();
        return g.AddComponent<T>();
    }

    static int Anim(CharacterMovementController p, string name) => p.GetComponent<Animator>().GetInteger(name);

    /// <summary>
    /// One step after the tap lets the game see the press before the caller asserts.
    /// </summary>
    static void Tap(KeyCode key) { EngineHost.Tap(key); EngineHost.Step(); }

    [Fact]
    public void WalksAndSwitchesView()
    {
        // Spawns with two armor pieces and a sensitivity of 3, then changes the sensitivity to 5.
        // mouseSpeed is still expected to be 30, ten times the 3 that was in place at spawn, and
        // speed is expected to be 4.8 with the armor on.
        var p = Player(Vector3.zero, 2, 3f);
        Settings.mouseSensitivity = 5f;
        Transform cam = Camera.main.transform;
        Assert.Equal(new Vector3(3f, 2f, 0f), cam.localPosition);
        Assert.Equal(270f, cam.localEulerAngles.y, 3);
        Assert.Equal(4.8f, p.speed, 3);
        Assert.Equal(30f, p.mouseSpeed);

        // One second of full forward input should land the character at x = -4.8, its speed times
        // the time.
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.Run(1f);
        EngineHost.SetAxis("Vertical", 0f);
        Assert.Equal(-4.8f, p.transform.position.x, 1);
        EngineHost.SetAxis("Mouse X", 1f);
        EngineHost.Run(1f);
        EngineHost.SetAxis("Mouse X", 0f);
        Assert.Equal(15f, p.transform.eulerAngles.y, 1);

        // The view key switches to first person: the camera moves under the head_end bone, the
        // near clip plane drops to 0.25 and the bow crosshair is centred. A second press restores
        // the third-person offset, the 0.3 clip plane and the crosshair at (40, 25).
        Tap(Controls.changeViewKey);
        Assert.True(p.isFirstPerson);
        Assert.Same(p.GetComponent<CharacterArmorBones>().head_end.transform, cam.parent);
        Assert.Equal(0.25f, Camera.main.nearClipPlane);
        Assert.Equal(Vector2.zero, hud.bowCrosshair.GetComponent<RectTransform>().anchoredPosition);
        Tap(Controls.changeViewKey);
        Assert.Same(p.transform, cam.parent);
        Assert.Equal(new Vector3(3f, 2f, 0f), cam.localPosition);
        Assert.Equal(0.3f, Camera.main.nearClipPlane);
        Assert.Equal(new Vector2(40, 25), hud.bowCrosshair.GetComponent<RectTransform>().anchoredPosition);

        // A character below y = -101 is removed, and Unity's == then reports the destroyed object
        // as null.
        p.transform.position = new Vector3(0f, -101f, 0f);
        EngineHost.Step();
        Assert.True(p == null);
    }

    [Fact]
    public void PicksUpAttacksThrowsAndDropsAWeapon()
    {
        var p = Player(Vector3.zero);
        Weapon fist = p.fistWeapon.GetComponent<Weapon>();
        // The sword sits 3 units away and the axe 4; the notice should name the sword.
        Weapon sword = Item<Weapon>("Sword", new Vector3(0f, 0f, 3f));
        Weapon far = Item<Weapon>("Axe", new Vector3(0f, 0f, 4f));
        EngineHost.Step();
        Assert.Equal("Press Tab to pick up Sword", hud.pickUpText.text);
        Assert.True(hud.pickUpNotice.gameObject.activeSelf);

        Tap(KeyCode.Tab);
        Assert.Same(p.GetComponent<CharacterBodyParts>().rightHand.transform, sword.transform.parent);
        Assert.Same(sword.gameObject, p.currentWeapon);
        Assert.True(fist.deactivated);
        Assert.False(sword.deactivated);

        GameObject enemy = Object.Instantiate(Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase").enemies[1].prefab);
        // With the pointer over UI the attack key starts no attack; the second tap, with the
        // pointer off UI, starts one.
        EngineHost.PointerOverUI = true;
        Tap(KeyCode.Mouse0);
        Assert.Equal(0, Anim(p, "IsAttacking"));
        EngineHost.PointerOverUI = false;
        Tap(KeyCode.Mouse0);
        Assert.True(p.GetComponent<CharacterAnimationHelper>().AttackAllowed);
        // After 0.6 s the attack window has closed.
        EngineHost.Run(0.6f);
        Assert.False(p.GetComponent<CharacterAnimationHelper>().AttackAllowed);
        // The sword hitting the enemy should leave the enemy's Unit in place.
        EngineHost.Collide(sword.gameObject, enemy, Vector3.zero);
        Assert.NotNull(enemy.GetComponent<Unit>());

        // Holding Mouse1 while attacking throws. The camera is turned to a set rotation first,
        // because the throw velocity is checked against the camera's forward times 20.
        EngineHost.SetKey(KeyCode.Mouse1, true);
        Camera.main.transform.localRotation = Quaternion.Euler(10f, 320f, 0f);
        Tap(KeyCode.Mouse0);
        Assert.Equal(2, Anim(p, "IsThrowingWeapon"));
        EngineHost.Run(0.55f);
        EngineHost.SetKey(KeyCode.Mouse1, false);
        Assert.Null(sword.transform.parent);
        Assert.True(sword.isThrowing);
        Assert.Same(p.gameObject, sword.lastOwner);
        Assert.Equal(Camera.main.transform.forward * 20f, sword.GetComponent<Rigidbody>().velocity);
        Assert.True(fist.deactivated);
        // The fist stays deactivated during the throw and comes back 0.3 s later.
        EngineHost.Run(0.3f);
        Assert.False(fist.deactivated);

        // Standing on the axe, Tab picks it up and X drops it. The drop flings the axe along
        // -right at speed 20 and leaves no current weapon.
        p.transform.position = far.transform.position;
        Tap(KeyCode.Tab);
        Tap(KeyCode.X);
        EngineHost.Run(0.55f);
        Assert.Equal(-p.transform.right * 20f, far.GetComponent<Rigidbody>().velocity);
        Assert.Null(p.currentWeapon);
    }

    /// <summary>
    /// Builds a ranged weapon of the given type whose bullet prefab carries a collider, a rigidbody
    /// and a Projectile with damage 10.
    /// </summary>
    static DistanceWeapon Ranged(string name, WeaponType type, Vector3 at)
    {
        DistanceWeapon w = Item<DistanceWeapon>(name, at);
        w.type = type;
        w.bulletSpawnPosition = Scenes.Obj("Spawn", w.gameObject);
        w.bulletPrefab = Scenes.Prefab("Arrow");
        w.bulletPrefab.AddComponent<BoxCollider>();
        w.bulletPrefab.AddComponent<Rigidbody>();
        w.bulletPrefab.AddComponent<Projectile>().damage = 10f;
        return w;
    }

    // Shoots by the attack key and waits for the shot's clip: the new projectile, or null.
    static Projectile Shoot()
    {
        int before = Object.FindObjectsOfType<Projectile>().Length;
        Tap(KeyCode.Mouse0);
        EngineHost.Run(0.35f);
        Projectile[] shots = Object.FindObjectsOfType<Projectile>();
        // Takes the last projectile found as the new shot, but only when the count grew after the
        // tap.
        return shots.Length > before ? shots[shots.Length - 1] : null;
    }

    [Fact]
    public void ShootsABowAfterDroppingTheShield()
    {
        var p = Player(Vector3.zero);
        Shield shield = Item<Shield>("Shield", new Vector3(0f, 0f, 1f));
        DistanceWeapon bow = Ranged("Bow", WeaponType.Bow, new Vector3(0f, 0f, 2f));
        DistanceWeapon crossbow = Ranged("Crossbow", WeaponType.Crossbow, new Vector3(0f, 0f, 40f));
        DistanceWeapon cannon = Ranged("Cannon", WeaponType.HandCannon, new Vector3(0f, 0f, 80f));
        EngineHost.Run(0.1f);
        Assert.Equal("Press Q to pick up Shield", hud.pickUpShieldText.text);
        // Q puts the shield under ShieldHolder; the bow crosshair stays hidden until a bow is
        // held.
        Tap(KeyCode.Q);
        Assert.Equal("ShieldHolder", shield.transform.parent.name);
        Assert.False(hud.bowCrosshair.gameObject.activeSelf);

        // Taking the bow drops the shield and shows the crosshair and a TargetLine. The Q tap
        // after it should not pick the shield back up.
        Tap(KeyCode.Tab);
        Assert.Equal(CharacterMovementController.WeaponBehaviour.Bow, p.weaponBehaviour);
        Assert.Null(shield.transform.parent);
        Assert.True(hud.bowCrosshair.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("TargetLine").GetComponent<LineRenderer>());
        EngineHost.Run(0.1f);
        Tap(KeyCode.Q);
        Assert.Null(shield.transform.parent);
        Assert.False(hud.pickUpShieldNotice.gameObject.activeSelf);

        Projectile arrow = Shoot();
        Assert.False(p.GetComponent<CharacterAnimationHelper>().AttackAllowed);
        // Under the name Bow the shot does 30 from a prefab damage of 10. After the rename to
        // Sling below, the shot keeps the prefab's 10.
        Assert.Equal(30f, arrow.damage);
        Assert.Equal(50f, arrow.GetComponent<Rigidbody>().velocity.magnitude, 3);
        EngineHost.Run(1f);
        // One second into the reload the bar should be about half full and a shot refused; after
        // 1.1 s more the reload panel should be gone.
        Assert.True(hud.reloadBackground.activeSelf);
        Assert.InRange(hud.reloadProgress.fillAmount, 0.45f, 0.55f);
        Assert.Null(Shoot());
        EngineHost.Run(1.1f);
        Assert.False(hud.reloadBackground.activeSelf);
        bow.name = "Sling";
        Assert.Equal(10f, Shoot().damage);

        EngineHost.Run(2.1f);
        // Crossbow shots should leave at 50 like the bow's, and hand cannon shots at 200; the 2.1
        // s waits let each reload finish first.
        p.transform.position = crossbow.transform.position;
        Tap(KeyCode.Tab);
        Assert.Equal(50f, Shoot().GetComponent<Rigidbody>().velocity.magnitude, 3);
        EngineHost.Run(2.1f);
        p.transform.position = cannon.transform.position;
        Tap(KeyCode.Tab);
        Assert.Equal(200f, Shoot().GetComponent<Rigidbody>().velocity.magnitude, 3);
    }

    static GameObject Shot(string name)
    {
        GameObject g = Scenes.Prefab(name);
        g.AddComponent<Rigidbody>();
        return g;
    }

    /// <summary>
    /// Releases the key and runs two 1/60 s frames so the release is seen before the caller
    /// asserts.
    /// </summary>
    static void Hold(KeyCode key, float seconds)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Run(seconds);
        EngineHost.SetKey(key, false);
        EngineHost.Run(2f / 60f);
    }

    /// <summary>
    /// Moves the player, steps so the siege notice can update for the new spot, then taps G to take
    /// control.
    /// </summary>
    static void Man(CharacterMovementController p, Vector3 at)
    {
        p.transform.position = at;
        EngineHost.Step();
        Tap(KeyCode.G);
    }

    [Fact]
    public void MansAimsDrivesAndFiresSiegeEngines()
    {
        var p = Player(Vector3.zero);
        Catapult_AI cat = Item<Catapult_AI>("Catapult", new Vector3(0f, 0f, 3f));
        cat.gameObject.AddComponent<CharacterController>();
        // These values set the numbers checked below: the marker starts 12 ahead of the catapult
        // at z 3, so at z 15, and the catapult moves at 2 units a second.
        cat.minAttackDistance = 12f;
        cat.attackDistance = 20f;
        cat.movementSpeed = 2f;
        cat.projectilePrefab = Shot("Stone");
        Hwacha_AI hwacha = Item<Hwacha_AI>("Hwacha", new Vector3(0f, 0f, -30f));
        Ballista_AI ballista = Item<Ballista_AI>("Ballista", new Vector3(30f, 0f, 0f));
        ballista.ballistaMechanics = Scenes.Obj("Mechanics", ballista.gameObject);
        ballista.ballistaMechanics.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        ballista.projectilePrefab = Shot("Bolt");
        // Runs the scene for 1.1 s, then puts the player back at the origin next to the catapult.
        EngineHost.Run(1.1f);
        p.transform.position = Vector3.zero;
        EngineHost.Step();
        Assert.Equal("Press G to use Catapult", hud.siegeNoticeText.text);

        Tap(KeyCode.G);
        Assert.Same(p.GetComponent<Unit>(), cat.controlUnit);
        Assert.True(cat.deactivated);
        EngineHost.Run(2f / 60f);
        Transform marker = p.targetPoint.transform;
        Assert.Equal(new Vector3(0f, 0f, 15f), marker.position);
        // Holding R for a second should put the marker at z 23, the catapult's 3 plus the attack
        // distance of 20. F should bring it back to 15, which is 3 plus the minimum of 12.
        Hold(KeyCode.R, 1f);
        Assert.Equal(23f, marker.position.z, 3);
        Hold(KeyCode.F, 1f);
        Assert.Equal(15f, marker.position.z, 3);

        // D should turn the catapult 20 degrees in a second, and W should move it 2 units at a
        // movementSpeed of 2. The marker should stay 12 ahead along the new forward.
        Hold(KeyCode.D, 1f);
        Assert.Equal(20f, cat.transform.eulerAngles.y, 0);
        Hold(KeyCode.W, 1f);
        Assert.Equal(2f, Vector3.Distance(new Vector3(0f, 0f, 3f), cat.transform.position), 1);
        Assert.True(Vector3.Distance(cat.transform.position + cat.transform.forward * 12f, marker.position) < 1e-3f);

        // Firing should send the stone at 40 toward the marker and start an 8 s reload; one second
        // later the bar should show 0.125, which is 1 of 8.
        Tap(KeyCode.Mouse0);
        Rigidbody shot = GameObject.Find("Stone(Clone)").GetComponent<Rigidbody>();
        Assert.Equal(40f, Vector3.Dot(shot.velocity, (marker.position - cat.transform.position).normalized), 2);
        Assert.Equal(8f, cat.shootTimer, 1);
        EngineHost.Run(1f);
        Assert.Equal(0.125f, hud.reloadProgress.fillAmount, 1);
        Assert.True(hud.reloadBackground.activeSelf);

        // G again should release the catapult, destroy the marker and hide the siege and reload
        // panels.
        Tap(KeyCode.G);
        Assert.Null(cat.controlUnit);
        Assert.True(marker == null);
        Assert.False(hud.siegeNoticeBackground.activeSelf);
        Assert.False(hud.reloadBackground.activeSelf);

        Man(p, new Vector3(0f, 0f, -28f));
        EngineHost.Step();
        Assert.Same(p.GetComponent<Unit>(), hwacha.controlUnit);
        // The hwacha's marker should be scaled to 5 by 5.
        Assert.Equal(new Vector3(5f, 1f, 5f), p.targetPoint.transform.localScale);
        Tap(KeyCode.G);

        Man(p, new Vector3(28f, 0f, 0f));
        // After turning the ballista for a second, the bolt should fly flat (y = 0) at 20 degrees
        // from +z. The 5 s reload should count down and reach 0 within the 8 s of 0.1 s frames,
        // with the reload panel then hidden.
        Hold(KeyCode.D, 1f);
        Tap(KeyCode.Mouse0);
        Vector3 bolt = GameObject.Find("Bolt(Clone)").GetComponent<Rigidbody>().velocity;
        Assert.Equal(0f, bolt.y, 3);
        Assert.Equal(20.0, System.Math.Atan2(bolt.x, bolt.z) * 180 / System.Math.PI, 0);
        Assert.Equal(5f, ballista.shootTimer);
        EngineHost.Run(3f, 0.1f);
        Assert.True(ballista.shootTimer < 5f);
        EngineHost.Run(5f, 0.1f);
        Assert.Equal(0f, ballista.shootTimer);
        Assert.False(hud.reloadBackground.activeSelf);

        Tap(KeyCode.G);
        // With the ballista gone and the hwacha moved to x 24, manning from x 28 should take the
        // hwacha.
        Object.Destroy(ballista.gameObject);
        hwacha.transform.position = new Vector3(24f, 0f, 0f);
        Man(p, new Vector3(28f, 0f, 0f));
        Assert.Same(p.GetComponent<Unit>(), hwacha.controlUnit);
    }
}

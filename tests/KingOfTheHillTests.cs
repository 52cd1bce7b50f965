/*
 * Drives the King of the Hill and Conquest modes through EngineHost. Each test resets the engine
 * with TestHost.Start, builds or loads a scene, advances simulated time with Step or Run, and then
 * asserts on scene objects and on the static KingOfTheHillData settings. Match fills those
 * settings and loads the hill scene with 1 for both timing arguments. Soldier, Flag and Conquest
 * assemble a bare Conquest battle from hand-made objects. Every lookup helper searches the active
 * scene when it is called, so it only sees what the last load or step produced.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class KingOfTheHillTests
{
    /// <summary>
    /// Builds an equipment prefab carrying T plus a box collider and rigidbody; the player's
    /// equipped clone is later found by a name starting with the given name.
    /// </summary>
    static GameObject Item<T>(string name) where T : Component
    {
        GameObject g = Scenes.Prefab(name);
        g.AddComponent<T>();
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>();
        return g;
    }

    /// <summary>
    /// KingOfTheHillData is filled before the load so the scene starts with these settings. A
    /// single 0.1 s step passes before the game panel is looked up.
    /// </summary>
    static KingOfTheHillGamePanel Match(int perTeam)
    {
        KingOfTheHillData.Init(Scenes.MapPrefab("Hill"), perTeam, 1, 1, true);
        SceneManager.LoadScene("KingOfTheHill");
        EngineHost.Step(0.1f);
        return Object.FindObjectOfType<KingOfTheHillGamePanel>();
    }

    /// <summary>
    /// Filtering on an AI component leaves out any Unit without one. With Match(3) this yields 2
    /// blue and 3 red, as asserted below, while the panel counters still show 3 per side.
    /// </summary>
    static Unit[] Units(Unit.UnitType side) => Object.FindObjectsOfType<Unit>().Where(u => u.unitType == side && u.GetComponent<AI>() != null).ToArray();
    /// <summary>
    /// Each click is followed by a step so the click's effects are in place before the next lookup
    /// by name.
    /// </summary>
    static void Click(string name) { EngineHost.Click(GameObject.Find(name)); EngineHost.Step(); }
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Hill ownership is read from the flag material's name: NeutralFlag, BlueFlag or RedFlag in
    /// these tests.
    /// </summary>
    static string FlagMaterial(KingOfTheHillGamePanel game) => game.OwnerFlag.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name;

    [Fact]
    public void SetupStepsThroughMapsAndCarriesTheChoicesIntoTheMatch()
    {
        TestHost.Start();
        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();
        EngineHost.Click(GameObject.Find("PlayButton"));
        EngineHost.Step();
        MapSelector maps = Object.FindObjectOfType<MapSelector>();
        Image image = maps.GetComponent<Image>();
        Assert.Same(maps.maps[0].icon, image.sprite);
        // From the first map, two right clicks return to the first icon, and a left click from
        // there goes to the second. The selector wraps both ways over two maps, and selectedMap
        // follows the icon shown.
        EngineHost.Click(maps.rightButton.gameObject);
        Assert.Same(maps.maps[1].icon, image.sprite);
        EngineHost.Click(maps.rightButton.gameObject);
        Assert.Same(maps.maps[0].icon, image.sprite);
        EngineHost.Click(maps.leftButton.gameObject);
        Assert.Same(maps.maps[1].icon, image.sprite);
        Assert.Same(maps.maps[1].prefab, maps.selectedMap);

        KingOfTheHillPlayButton play = Object.FindObjectOfType<KingOfTheHillPlayButton>();
        // The setup widgets are set directly instead of clicked; each value must reappear in
        // KingOfTheHillData once the play button is clicked.
        play.playerAmount.value = 3;
        play.captureTime.value = 2;
        play.respawnTime.value = 4;
        play.fairTeams.isOn = false;
        EquipmentPanel equipment = play.equipmentPanel;
        // One weapon click shows Sword and one shield click picks a shield; the two toggles turn
        // on helmet and leg plates.
        Click("EquipmentButton");
        Click("WeaponButton");
        Click("ShieldButton");
        Click("HelmetToggle");
        Click("LegPlateToggle");
        Assert.Equal("Sword", equipment.weaponButton.GetComponentInChildren<Text>().text);
        EngineHost.Click(play.gameObject);
        EngineHost.Step();

        Assert.Equal("KingOfTheHill", SceneManager.GetActiveScene().name);
        Assert.Same(maps.maps[1].prefab, KingOfTheHillData.mapPrefab);
        Assert.Equal((3, 2, 4, false), (KingOfTheHillData.playerPerTeam, KingOfTheHillData.captureTime, KingOfTheHillData.respawnTime, KingOfTheHillData.fairTeams));
        CharacterMovementController player = Object.FindObjectOfType<CharacterMovementController>();
        // The choices reach the spawned player as instantiated clones. The weapon's local scale is
        // 100 on every axis, so multiplying by 0.01 gives Vector3.one.
        Assert.Equal(("Sword(Clone)", "Shield(Clone)"), (player.currentWeapon.name, player.selectedShield.name));
        Assert.Equal(Vector3.one, player.currentWeapon.transform.localScale * 0.01f);
        // The leg plate option gives two pieces, right before left, and both follow the helmet.
        Assert.Equal(new[] { "Helmet(Clone)", "RightLegPlate(Clone)", "LeftLegPlate(Clone)" }, player.GetComponentsInChildren<Armor>().Select(a => a.name));

        // In a second pass, three weapon clicks cycle to None. The match then equips no weapon,
        // keeps the fist weapon active and adds no armour.
        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();
        Click("PlayButton");
        Click("EquipmentButton");
        for (int i = 0; i < 3; i++) Click("WeaponButton");
        Assert.Equal("None", Object.FindObjectOfType<EquipmentPanel>().weaponButton.GetComponentInChildren<Text>().text);
        Click("KingOfTheHillPlayButton");
        EngineHost.Step();
        player = Object.FindObjectOfType<CharacterMovementController>();
        Assert.Null(player.currentWeapon);
        Assert.False(player.fistWeapon.GetComponent<Weapon>().deactivated);
        Assert.Null(player.GetComponentInChildren<Armor>());
    }

    [Fact]
    public void MatchIsPlayedToItsWinner()
    {
        TestHost.Start();
        // With a null map the scene stays paused at time scale 0 and spawns no units; the second
        // TestHost.Start resets before a real match.
        KingOfTheHillData.Init(null, 2, 1, 1, true);
        SceneManager.LoadScene("KingOfTheHill");
        EngineHost.Step();
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<Unit>());

        TestHost.Start();
        // Equipment is set straight in the data, bypassing the menu. With all five armour flags
        // on, the player gets 7 Armor pieces, and the first is parented to the head bone.
        KingOfTheHillData.weaponPrefab = Item<Weapon>("Axe");
        KingOfTheHillData.shieldPrefab = Item<Shield>("Buckler");
        KingOfTheHillData.useHelmet = KingOfTheHillData.useChestPlate = KingOfTheHillData.useHeavyChestPlate = KingOfTheHillData.useArmPlate = KingOfTheHillData.useLegPlate = true;
        KingOfTheHillGamePanel game = Match(3);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Object.FindObjectOfType<KingOfTheHillMap>());
        Assert.NotNull(GameObject.Find("CombinedGrassMesh_0"));
        Unit[] blue = Units(Unit.UnitType.Blue), red = Units(Unit.UnitType.Red);
        Assert.Equal((2, 3), (blue.Length, red.Length));
        // Every blue soldier has a red counterpart whose name differs only by Ally versus Enemy.
        Assert.All(blue, b => Assert.Contains(red, r => r.name == b.name.Replace("Ally", "Enemy")));

        CharacterMovementController player = Object.FindObjectOfType<CharacterMovementController>();
        // The player spawns at x = -40, checked to three decimals.
        Assert.Equal(-40f, player.transform.position.x, 3);
        Assert.StartsWith("Axe", player.currentWeapon.name);
        Assert.StartsWith("Buckler", player.selectedShield.name);
        Assert.Equal(7, player.GetComponentsInChildren<Armor>().Length);
        Assert.Same(player.GetComponent<CharacterArmorBones>().head_end.transform, player.GetComponentInChildren<Armor>().transform.parent);
        Assert.Equal("NeutralFlag", FlagMaterial(game));

        EngineHost.Run(1f, 0.1f);
        Assert.Equal(("3", "3"), (Text("BlueAmount"), Text("RedAmount")));
        // After 20 s all units are within 15 of the origin and red holds the hill. The holder's
        // timer stays at 60 while the other team's counts down.
        EngineHost.Run(20f, 0.25f);
        Assert.All(blue.Concat(red), u => Assert.True(u.transform.position.magnitude < 15f));
        Assert.All(blue, b => Assert.Contains(b.GetComponent<AI>().target, red));
        Assert.Equal("RedFlag", FlagMaterial(game));
        Assert.Equal(60f, game.redTime);
        Assert.True(game.blueTime < 55f);
        // Each team's bar and text show the other team's time. For example, blueTime 42.4 gives a
        // red bar fill of 42.4 / 60 ≈ 0.7067 and a red text of 42s.
        Assert.Equal(game.blueTime / 60f, game.redTeamProgressbar.fillAmount, 4);
        Assert.Equal(Mathf.Round(game.blueTime) + "s", game.redTeamText.text);
        Assert.Equal(1f, game.blueTeamProgressbar.fillAmount);

        EndGamePanel end = Object.FindObjectOfType<EndGamePanel>();
        Assert.False(end.panel.activeSelf);
        // Another 55 s runs blue's remaining time (already under 55) out, and the end panel
        // declares red the winner.
        EngineHost.Run(55f, 0.5f);
        Assert.True(end.isGameFinished);
        Assert.True(end.panel.activeSelf);
        Assert.Equal("Red guys won!", end.resultText.text);
        // Swapping the timers after the end leaves the result text unchanged, so the winner is
        // fixed once the game finishes.
        game.blueTime = 60f;
        game.redTime = 0f;
        EngineHost.Step(0.1f);
        Assert.Equal("Red guys won!", end.resultText.text);
    }

    [Fact]
    public void HillGoesToTheMajorityATieKeepsItAndEmptyAiDoesNotCount()
    {
        TestHost.Start();
        KingOfTheHillGamePanel game = Match(2);
        // Switching every AI off keeps the units where the test places them, so only positions
        // decide the hill.
        foreach (AI ai in Object.FindObjectsOfType<AI>())
            ai.enabled = false;
        Unit[] blue = Units(Unit.UnitType.Blue), red = Units(Unit.UnitType.Red);
        // (0,0,19) counts as on the hill and, further down, (0,0,21) does not, so the capture edge
        // lies between 19 and 21 from the centre.
        blue[0].transform.position = new Vector3(0, 0, 19);
        EngineHost.Step(0.1f);
        Assert.Equal("BlueFlag", FlagMaterial(game));
        // One red soldier plus a red Unit with Empty_AI face one blue. If Empty_AI counted, red
        // would lead 2 to 1; instead it is a tie, blue keeps the flag and blueTime stays at 60.
        red[0].transform.position = new Vector3(5, 0, 0);
        GameObject siege = Scenes.Obj("Siege");
        siege.AddComponent<BoxCollider>();
        siege.AddComponent<Unit>().unitType = Unit.UnitType.Red;
        siege.AddComponent<Empty_AI>();
        float redTime = game.redTime;
        EngineHost.Run(1f, 0.1f);
        Assert.Equal("BlueFlag", FlagMaterial(game));
        Assert.Equal(60f, game.blueTime);
        // While blue holds, red's timer drops by the full second: 10 steps of 0.1.
        Assert.Equal(redTime - 1f, game.redTime, 3);
        // A second real red makes it 2 against 1 and the flag turns red. blueTime 59.1 means blue
        // lost 9 of the 10 steps, so the first step of that second only switched the owner.
        red[1].transform.position = new Vector3(-5, 0, 0);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal("RedFlag", FlagMaterial(game));
        Assert.Equal(59.1f, game.blueTime, 3);
        // Moving the second red to z = 21 takes it off the hill and leaves a 1 to 1 tie, which
        // keeps the flag red.
        red[1].transform.position = new Vector3(0, 0, 21);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal("RedFlag", FlagMaterial(game));
    }

    [Fact]
    public void DeadUnitAndPlayerComeBackAfterTheRespawnTime()
    {
        TestHost.Start();
        KingOfTheHillGamePanel game = Match(2);
        Unit[] reds = Units(Unit.UnitType.Red);
        // Ragdolling the red soldier and the player removes them within 0.6 s. The respawn panel
        // then shows a bar between 10 and 90 percent.
        reds[0].GetComponent<CharacterBodyParts>().createCompleteRagdoll();
        GameObject body = Object.FindObjectOfType<CharacterMovementController>().gameObject;
        body.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
        EngineHost.Run(0.6f, 0.1f);
        Assert.Single(Units(Unit.UnitType.Red));
        Assert.Null(Object.FindObjectOfType<CharacterMovementController>());
        Assert.True(game.respawnPanel.activeSelf);
        Assert.InRange(game.respawnProgressbar.fillAmount, 0.1f, 0.9f);
        // One more second passes the respawn time. The new red soldier appears beyond x = 37, and
        // the player returns at x = -40 as a new object, with the panel hidden and its bar full.
        EngineHost.Run(1f, 0.1f);
        Unit back = Units(Unit.UnitType.Red).Except(reds).Single();
        Assert.True(back.transform.position.x > 37f);
        CharacterMovementController player = Object.FindObjectOfType<CharacterMovementController>();
        Assert.NotSame(body, player.gameObject);
        Assert.Equal(-40f, player.transform.position.x, 3);
        Assert.False(game.respawnPanel.activeSelf);
        Assert.Equal(1f, game.respawnProgressbar.fillAmount);
    }

    static T Soldier<T>(Unit.UnitType side, float x, float z) where T : AI
    {
        // Names join side and coordinates, for example Blue0,30, so each soldier object gets a
        // distinct name.
        GameObject g = Scenes.Obj(side + "" + x + "," + z);
        g.transform.position = new Vector3(x, 0, z);
        g.AddComponent<Unit>().unitType = side;
        return g.AddComponent<T>();
    }

    static Conquest_UnitManager Conquest(params ConquestFlag[] flags)
    {
        // Seeding UnityEngine.Random makes the manager's random choices repeatable. The flag
        // entries are on the panel before StartWork runs.
        UnityEngine.Random.seed = 1;
        ConquestGamePanel panel = Scenes.Add<ConquestGamePanel>("ConquestGamePanel");
        panel.flags = flags.Select(f => new ConquestGamePanel.FlagEntry { flag = f }).ToArray();
        Conquest_UnitManager manager = Scenes.Add<Conquest_UnitManager>("UnitManager");
        manager.StartWork();
        return manager;
    }

    static ConquestFlag Flag(float x, float z, ConquestFlag.Owner owner)
    {
        ConquestFlag flag = Scenes.Add<ConquestFlag>("Flag");
        flag.transform.position = new Vector3(x, 0, z);
        flag.owner = owner;
        return flag;
    }

    [Fact]
    public void ConquestSendsUnitsAtEnemiesInRangeOrToAFlag()
    {
        TestHost.Start();
        GameObject terrain = Scenes.Obj("Terrain");
        // The terrain box is 4 high and centred at the origin, so its top face is at y = 2, the
        // height every flag point is asserted to have below.
        terrain.layer = LayerMask.NameToLayer("TerrainPlane");
        terrain.AddComponent<BoxCollider>().size = new Vector3(300, 4, 300);
        Scenes.Add<BoxCollider>("Roof").transform.position = new Vector3(0, 50, 0);
        AI b1 = Soldier<MeleeAI>(Unit.UnitType.Blue, 0, 0), r1 = Soldier<MeleeAI>(Unit.UnitType.Red, 10, 0);
        AI b2 = Soldier<MeleeAI>(Unit.UnitType.Blue, 0, 30), op = Soldier<MeleeAI>(Unit.UnitType.Red, 0, 75);
        Catapult_AI catapult = Soldier<Catapult_AI>(Unit.UnitType.Red, 0, 40);
        // The catapult at z = 40 is operated by op at z = 75; b2's target must be the operator,
        // not the catapult.
        catapult.controlUnit = op.GetComponent<Unit>();
        AI b3 = Soldier<MeleeAI>(Unit.UnitType.Blue, 0, -40), e = Soldier<Empty_AI>(Unit.UnitType.Red, 0, -43);
        // b3 stands 3 from an Empty_AI unit, which should not become its target.
        b3.minAttackDistance = 5;
        Conquest_UnitManager manager = Conquest(Flag(100, 0, ConquestFlag.Owner.Red), Flag(-100, 0, ConquestFlag.Owner.Blue));
        EngineHost.Run(0.2f, 0.01f);

        // b1 and r1, 10 apart, target each other, and b2 targets op. b3 gets no target although e
        // targets b3. Four red Units are placed, but only three are counted.
        Assert.Same(r1.GetComponent<Unit>(), b1.target);
        Assert.Same(b1.GetComponent<Unit>(), r1.target);
        Assert.Same(op.GetComponent<Unit>(), b2.target);
        Assert.Null(b3.target);
        Assert.Same(b3.GetComponent<Unit>(), e.target);
        Assert.Equal((3, 3), (manager.blueUnitsAmount, manager.redUnitsAmount));
        EngineHost.Run(2f, 0.1f);
        // Without targets, b3 moves towards the red flag at x = 100 and op towards the blue flag
        // at x = -100.
        Assert.True(b3.transform.position.x > 3f);
        Assert.True(op.transform.position.x < -3f);
        // targetPointsAroundFlags is private, so reflection reads it. Two flags with 100 points
        // each give 200, and the blue flag's row at x = -100 stays within 7.5 of it.
        Vector3[,] points = (Vector3[,])typeof(Conquest_UnitManager).GetField("targetPointsAroundFlags", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        Assert.Equal(200, points.Length);
        Assert.All(points.Cast<Vector3>(), p => Assert.Equal(2f, p.y));
        Assert.All(Enumerable.Range(0, 100), j => Assert.InRange(points[1, j].x, -107.5f, -92.5f));
    }

    [Fact]
    public void ConquestGoesToTheNearestFlagNotHeldAndWithAllHeldNowhere()
    {
        TestHost.Start();
        // All three flags start blue, so the blue soldier has none to take and stays at the
        // origin. The red soldier heads for a flag and its z drops.
        AI blue = Soldier<MeleeAI>(Unit.UnitType.Blue, 0, 0), red = Soldier<MeleeAI>(Unit.UnitType.Red, 0, 200);
        ConquestFlag east = Flag(25, 0, ConquestFlag.Owner.Blue), south = Flag(0, -40, ConquestFlag.Owner.Blue);
        Conquest(Flag(-20, 0, ConquestFlag.Owner.Blue), east, south);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal(Vector3.zero, blue.transform.position);
        Assert.True(red.transform.position.z < 198f);
        // Once east and south turn red, blue goes to the nearer one: east at 25 rather than south
        // at 40, so its x grows past 2.
        east.owner = south.owner = ConquestFlag.Owner.Red;
        EngineHost.Run(1f, 0.1f);
        Assert.True(blue.transform.position.x > 2f);
    }
}

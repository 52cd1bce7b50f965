// The engine's part for the scenes the start passes through: Unity would load them from scene files;
// here each is built in code from GameObjects with the game's scripts and the fields their inspectors
// would set. There is no art: meshes are blank boxes, materials and sprites are empty.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Program calls this before its first SceneManager.LoadScene, so each builder is bound to its
    /// name by then; the names here must match the ones passed to LoadScene, and "MainMenu" and
    /// "KingOfTheHill" are reached from inside the game.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("LoadingScene", StartUpScene);
        EngineHost.RegisterScene("MainMenu", MainMenuScene);
        EngineHost.RegisterScene("KingOfTheHill", KingOfTheHillScene);
    }

    /// <summary>
    /// Without a parent the new object stays at the scene root; with one it becomes a child of the
    /// parent's transform.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.SetParent(parent.transform);
        return g;
    }

    /// <summary>
    /// Returns the component, not the object; callers reach the object through its gameObject
    /// property.
    /// </summary>
    public static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>A prefab asset: not in the scene until it is instantiated.</summary>
    public static GameObject Prefab(string name)
    {
        GameObject g = new GameObject(name);
        // Callers add their components after this returns, so those components belong to the
        // marked prefab; copies made with Instantiate are what appear in the scene.
        EngineHost.MarkPrefab(g);
        return g;
    }

    public static Text Label(string name, GameObject parent)
    {
        return Add<Text>(name, parent);
    }

    public static Button NewButton(string name, GameObject parent)
    {
        // The child label is named "Text"; callers keep the returned Button and hook its onClick
        // or add more components to its object.
        GameObject g = Obj(name, parent);
        g.AddComponent<Image>();
        Label("Text", g);
        return g.AddComponent<Button>();
    }

    public static Slider NewSlider(string name, GameObject parent, float min, float max, float value)
    {
        Slider s = Add<Slider>(name, parent);
        // The range is set before the value because a new Slider has a 0..1 range. Setting value 4
        // first would clamp it to 1, and raising minValue to 2 would then leave 2 instead of 4.
        s.wholeNumbers = true;
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        return s;
    }

    /// <summary>A blank box mesh of the given size, its pivot at the centre.</summary>
    public static Mesh BoxMesh(Vector3 size)
    {
        MeshData data = new MeshData();
        for (int i = 0; i < 8; i++)
        {
            // Bits 0, 1 and 2 of i choose -0.5 or +0.5 on x, y and z, and the result is scaled by
            // size. For example, i = 5 (binary 101) with the tree's size (1, 6, 1) gives (0.5, -3,
            // 0.5).
            data.vertices.Add(Vector3.Scale(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f), size));
            // Corners are shared between faces, so there is one normal per vertex, and all eight
            // take Vector3.up.
            data.normals.Add(Vector3.up);
        }
        // The mesh has 36 indices, which make 12 triangles, two for each of the six faces. For
        // example, 0,2,1 and 1,2,3 use the four corners with bit 2 clear, which form the z = -0.5
        // face.
        data.triangles.AddRange(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 });
        return data.ToMesh();
    }

    public static GameObject MeshPrefab(string name, Vector3 size)
    {
        GameObject g = Prefab(name);
        g.AddComponent<MeshFilter>().sharedMesh = BoxMesh(size);
        // The material is named after the prefab, so "Grass" gets "Grass_Material".
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name + "_Material" };
        return g;
    }

    public static EnvironmentObject EnvObject(GameObject prefab, EnvironmentObject.EnvironmentObjectType type)
    {
        // All three kinds pass the same four flags and two scale vectors positionally to
        // EnvironmentObject's constructor, so grass, stones and trees differ only by prefab and
        // type.
        return new EnvironmentObject(prefab, false, true, false, true, new Vector3(0.01f, 0.01f, 0.01f), new Vector3(0.015f, 0.015f, 0.015f), type);
    }

    /// <summary>The generator with blank grass, stones and trees, and a Christmasland set with rain.</summary>
    public static RandomEnvironmentGenerator Generator()
    {
        RandomEnvironmentGenerator generator = Add<RandomEnvironmentGenerator>("EnvironmentGenerator");
        EnvironmentObject grass = EnvObject(MeshPrefab("Grass", new Vector3(0.2f, 0.5f, 0.2f)), EnvironmentObject.EnvironmentObjectType.Grass);
        EnvironmentObject stone = EnvObject(MeshPrefab("Stone", new Vector3(0.5f, 0.4f, 0.5f)), EnvironmentObject.EnvironmentObjectType.SmallStone);
        EnvironmentObject tree = EnvObject(MeshPrefab("Tree", new Vector3(1f, 6f, 1f)), EnvironmentObject.EnvironmentObjectType.Tree);
        generator.environmentObjects = new[] { grass, stone, tree };
        generator.rainPrefab = Prefab("Rain");
        generator.rainPrefab.AddComponent<ParticleSystem>();
        generator.grasslandGrassMaterial = new Material { name = "GrasslandGrass" };
        EnvironmentSet christmas = new EnvironmentSet();
        christmas.type = CustomBattleData.CustomTerrainData.TerrainType.Christmasland;
        christmas.terrainMaterial = new Material { name = "Christmasland" };
        christmas.grassMaterial = new Material { name = "ChristmaslandGrass" };
        // Christmasland reuses the rain prefab as its weather and lists only stone and tree, so it
        // has no grass objects of its own.
        christmas.weatherPrefab = generator.rainPrefab;
        christmas.objects = new[] { stone, tree };
        generator.otherEnvironments = new[] { christmas };
        return generator;
    }

    /// <summary>A King of the Hill map: a ground collider, blue spawns in the west, red in the east.</summary>
    public static GameObject MapPrefab(string name)
    {
        GameObject map = Prefab(name);
        BoxCollider ground = map.AddComponent<BoxCollider>();
        // The box is 100 by 100 and 1 thick. Centred at y = -0.5, its top face lies at the map's y
        // = 0, the height of the spawn points and the hill point.
        ground.size = new Vector3(100, 1, 100);
        ground.center = new Vector3(0, -0.5f, 0);
        KingOfTheHillMap m = map.AddComponent<KingOfTheHillMap>();
        m.terrainType = CustomBattleData.CustomTerrainData.TerrainType.Grassland;
        // The hill point sits at the map's local origin, 40 units along x from each team's spawns.
        m.hillPoint = Obj("HillPoint", map);
        m.spawnPoints_blue = new GameObject[4];
        m.spawnPoints_red = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            m.spawnPoints_blue[i] = Obj("BlueSpawn" + i, map);
            // The offset i * 4 - 6 gives z = -6, -2, 2 and 6. Blue sits at x = -40 and red mirrors
            // it at x = 40, so the two rows face each other across the hill.
            m.spawnPoints_blue[i].transform.localPosition = new Vector3(-40, 0, i * 4 - 6);
            m.spawnPoints_red[i] = Obj("RedSpawn" + i, map);
            m.spawnPoints_red[i].transform.localPosition = new Vector3(40, 0, i * 4 - 6);
        }
        return map;
    }

    /// <summary>The start-up scene, which runs once: what persists from it (DontDestroyOnLoad) is made here.</summary>
    static void StartUpScene()
    {
        // Each of the three objects is a separate root with one script.
        Add<LoadingScene>("LoadingScene");
        Add<SceneTimeFix>("SceneTimeFix");
        Add<ScreenshotController>("ScreenshotController");
    }

    /// <summary>A blank piece of equipment: a prefab with a collider and a Rigidbody.</summary>
    static T Gear<T>(string name, float scale) where T : Component
    {
        GameObject g = Prefab(name);
        // The scale is set on the prefab itself. The sword and bow use 0.01, so the match's x100
        // brings them to 1, while the arrow and shield keep 1.
        g.transform.localScale = new Vector3(scale, scale, scale);
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>();
        return g.AddComponent<T>();
    }

    /// <summary>
    /// The equipment panel and its weapon database: a sword, a bow with its arrow (weapons made at a
    /// hundredth, as the match scales a chosen weapon ×100) and a shield.
    /// </summary>
    static EquipmentPanel NewEquipmentPanel(GameObject panel)
    {
        EquipmentPanel equipment = panel.AddComponent<EquipmentPanel>();
        Weapon sword = Gear<Weapon>("Sword", 0.01f);
        sword.type = WeaponType.ShortMeleeWeapon;
        sword.damage = 25f;
        DistanceWeapon bow = Gear<DistanceWeapon>("Bow", 0.01f);
        bow.type = WeaponType.Bow;
        bow.bulletSpawnPosition = Obj("BulletSpawn", bow.gameObject);
        // The arrow is a Projectile prefab referenced by the bow rather than a database entry. Its
        // damage is set on that prefab, so every arrow copied from it deals 10.
        bow.bulletPrefab = Gear<Projectile>("Arrow", 1f).gameObject;
        bow.bulletPrefab.GetComponent<Projectile>().damage = 10f;
        equipment.weaponDatabase = ScriptableObject.CreateInstance<WeaponDatabase>();
        // The ids are 1 and 2. The sword is listed as Melee and the bow as Distance, matching the
        // WeaponType each got above.
        equipment.weaponDatabase.weapons = new[] {
            new WeaponDatabase.Weapon { prefab = sword.gameObject, id = 1, type = WeaponDatabase.Weapon.WType.Melee },
            new WeaponDatabase.Weapon { prefab = bow.gameObject, id = 2, type = WeaponDatabase.Weapon.WType.Distance } };
        equipment.weaponDatabase.shields = new[] { new WeaponDatabase.Shield { prefab = Gear<Shield>("Shield", 1f).gameObject } };
        // These objects are created under the panel passed in. Program clicks "WeaponButton" and
        // "HelmetToggle" by name through GameObject.Find, so these names must stay unique in the
        // scene.
        equipment.weaponButton = NewButton("WeaponButton", panel);
        equipment.shieldButton = NewButton("ShieldButton", panel);
        equipment.helmetToggle = Add<Toggle>("HelmetToggle", panel);
        equipment.chestPlateToggle = Add<Toggle>("ChestPlateToggle", panel);
        equipment.heavyChestPlateToggle = Add<Toggle>("HeavyChestPlateToggle", panel);
        equipment.armPlateToggle = Add<Toggle>("ArmPlateToggle", panel);
        equipment.legPlateToggle = Add<Toggle>("LegPlateToggle", panel);
        return equipment;
    }

    static void MainMenuScene()
    {
        GameObject canvas = Obj("Canvas");
        MainMenu menu = Add<MainMenu>("MainMenu", canvas);
        menu.versionText = Label("VersionText", canvas);
        menu.releaseText = Label("ReleaseText", canvas);
        // A TextButton is added to the release label, which MainMenu fills in and Program prints.
        menu.releaseText.gameObject.AddComponent<TextButton>();
        menu.GameModeSelectionPanel = Obj("GameModeSelectionPanel", canvas);
        menu.equipmentPanel = Obj("EquipmentPanel", canvas);
        EquipmentPanel equipment = NewEquipmentPanel(menu.equipmentPanel);
        // PlayButton opens the game mode selection panel and QuitButton closes the game, both
        // through MainMenu methods.
        NewButton("PlayButton", canvas).onClick.AddListener(menu.showGameModeSelectionPanel);
        NewButton("QuitButton", canvas).onClick.AddListener(menu.closeGame);

        GameObject hill = Obj("KingOfTheHillPanel", menu.GameModeSelectionPanel);
        MapSelector maps = Add<MapSelector>("MapSelector", hill);
        maps.gameObject.AddComponent<Image>();
        // There are two maps, each a prefab from MapPrefab with an icon sprite of the same name.
        maps.maps = new[] { new Map { prefab = MapPrefab("Hill_Valley"), icon = new Sprite { name = "Hill_Valley" } },
                            new Map { prefab = MapPrefab("Hill_Plains"), icon = new Sprite { name = "Hill_Plains" } } };
        maps.leftButton = NewButton("LeftButton", hill);
        maps.rightButton = NewButton("RightButton", hill);
        KingOfTheHillPlayButton play = NewButton("KingOfTheHillPlayButton", hill).gameObject.AddComponent<KingOfTheHillPlayButton>();
        play.mapSelector = maps;
        // The sliders hold whole numbers: player amount 2 to 10 starting at 4, capture time 1 to
        // 10 starting at 1, and respawn time 1 to 10 starting at 5.
        play.playerAmount = NewSlider("PlayerAmount", hill, 2, 10, 4);
        play.captureTime = NewSlider("CaptureTime", hill, 1, 10, 1);
        play.respawnTime = NewSlider("RespawnTime", hill, 1, 10, 5);
        play.fairTeams = Add<Toggle>("FairTeams", hill);
        play.fairTeams.isOn = true;
        play.equipmentPanel = equipment;
        // The button is built inside the King of the Hill panel, but its SetActiveButton targets
        // the menu's equipment panel. Program clicks it by name before choosing gear.
        NewButton("EquipmentButton", hill).gameObject.AddComponent<SetActiveButton>().panel = menu.equipmentPanel;

        GameStatePanel state = Add<GameStatePanel>("GameStatePanel", canvas);
        // This scene and the match scene both name their count labels "BlueAmount" and
        // "RedAmount", which Program reads by GameObject.Find in each scene.
        state.blueAmountText = Label("BlueAmount", state.gameObject);
        state.redAmountText = Label("RedAmount", state.gameObject);

        MainMenuEnvironment environment = Add<MainMenuEnvironment>("MainMenuEnvironment");
        environment.environmentGenerator = Generator();
        environment.unitManager = Add<UnitManager>("UnitManager");
        environment.environmentLookPoint = Obj("EnvironmentLookPoint");
        // The look point sits at (150, 0, 150), away from the origin where root objects start.
        environment.environmentLookPoint.transform.position = new Vector3(150, 0, 150);
        // Each scene gets its own EventSystem, here for the menu's buttons and toggles.
        Add<EventSystem>("EventSystem");
    }

    public static Image NewImage(string name, GameObject parent)
    {
        Image image = Add<Image>(name, parent);
        // Callers read the RectTransform from this object; the bow crosshair's anchored position
        // is set through it.
        image.gameObject.AddComponent<RectTransform>();
        return image;
    }

    /// <summary>The in-game HUD that the player's controller finds by the name "HUD".</summary>
    public static HUD NewHud()
    {
        HUD hud = Add<HUD>("HUD");
        GameObject g = hud.gameObject;
        hud.crosshair = NewImage("Crosshair", g);
        hud.crosshairDefaultColor = Color.white;
        hud.crosshairAimColor = Color.red;
        hud.pickUpNotice = NewImage("PickUpNotice", g);
        hud.pickUpText = Label("PickUpText", hud.pickUpNotice.gameObject);
        hud.pickUpShieldNotice = NewImage("PickUpShieldNotice", g);
        hud.pickUpShieldText = Label("PickUpShieldText", hud.pickUpShieldNotice.gameObject);
        hud.bowCrosshair = NewImage("BowCrosshair", g);
        hud.bowCrosshair.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, 25);
        hud.keyNotice = Obj("KeyNotice", g);
        hud.reloadBackground = Obj("ReloadBackground", g);
        hud.reloadProgress = NewImage("ReloadProgress", hud.reloadBackground);
        hud.siegeNoticeBackground = Obj("SiegeNotice", g);
        hud.siegeNoticeBackground.AddComponent<RectTransform>();
        hud.siegeNoticeText = Label("SiegeNoticeText", hud.siegeNoticeBackground);
        hud.healthProgress = NewImage("HealthProgress", g);
        // There are three message slots stacked 40 units apart, at y = -100, -140 and -180.
        hud.hudMessagePositions = new[] { new Vector2(0, -100), new Vector2(0, -140), new Vector2(0, -180) };
        // The match scene gets its EventSystem from here, not from KingOfTheHillScene itself.
        Add<EventSystem>("EventSystem");
        return hud;
    }

    /// <summary>The pause menu that CursorController finds by name, its panel closed.</summary>
    public static PauseMenu NewPauseMenu()
    {
        PauseMenu pause = Add<PauseMenu>("PauseMenu");
        pause.backGroundPanel = Obj("BackGroundPanel", pause.gameObject);
        pause.backGroundPanel.SetActive(false);
        return pause;
    }

    static void KingOfTheHillScene()
    {
        KingOfTheHillGamePanel panel = Add<KingOfTheHillGamePanel>("KingOfTheHillGamePanel");
        GameObject g = panel.gameObject;
        panel.blueTeamProgressbar = NewImage("BlueTeamProgressbar", g);
        panel.blueTeamText = Label("BlueTeamText", g);
        panel.redTeamProgressbar = NewImage("RedTeamProgressbar", g);
        panel.redTeamText = Label("RedTeamText", g);
        panel.respawnPanel = Obj("RespawnPanel", g);
        panel.respawnProgressbar = NewImage("RespawnProgressbar", panel.respawnPanel);
        // The respawn bar has a ProgressbarLerp alongside its Image.
        panel.respawnProgressbar.gameObject.AddComponent<ProgressbarLerp>();
        panel.respawnCamera = Add<Camera>("RespawnCamera");
        panel.ownerFlagPrefab = Prefab("OwnerFlag");
        // The flag's SkinnedMeshRenderer sits on a child named "Cloth", not on the prefab's root.
        Obj("Cloth", panel.ownerFlagPrefab).AddComponent<SkinnedMeshRenderer>();
        // Program prints the flag renderer's sharedMaterial name, so these three names are what
        // the match log shows as the hill's state.
        panel.neutralFlagMaterial = new Material { name = "NeutralFlag" };
        panel.blueFlagMaterial = new Material { name = "BlueFlag" };
        panel.redFlagMaterial = new Material { name = "RedFlag" };
        panel.tc = Add<TimeController>("TimeController");
        // Each scene builds its own generator and its own set of environment prefabs.
        panel.environmentGenerator = Generator();
        // Like the menu's manager, this object is named "UnitManager", but it holds the King of
        // the Hill variant.
        panel.unitManager = Add<KingOfTheHill_UnitManager>("UnitManager");

        KingOfTheHillEndGamePanel end = Add<KingOfTheHillEndGamePanel>("EndGamePanel");
        // The end panel is linked to the game panel. Program stops its loop on the end panel's
        // isGameFinished flag and prints its resultText as the winner.
        end.kingOfTheHillGamePanel = panel;
        end.blueWinColor = Color.blue;
        end.redWinColor = Color.red;
        end.panel = Obj("Panel", end.gameObject);
        end.resultText = Label("ResultText", end.panel);

        GameStatePanel state = Add<GameStatePanel>("GameStatePanel");
        state.blueAmountText = Label("BlueAmount", state.gameObject);
        state.redAmountText = Label("RedAmount", state.gameObject);
        NewHud();
        NewPauseMenu();
        // The PauseMenu that CursorController finds by name is built just above, in this same
        // scene.
        Add<CursorController>("CursorController");
    }
}

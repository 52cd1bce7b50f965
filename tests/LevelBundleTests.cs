/*
 * Covers level bundles end to end. Level serialises a CustomBattleData to an XML file,
 * LevelBundleHelper.createBundle packs such files into one bundle file, and loadBundle reads it
 * back. A LevelBundlesPanel built by PanelScene lists the bundles in the LevelBundles folder,
 * expands them into level rows and starts a chosen level. Scenes are registered with EngineHost as
 * builder callbacks, so each test builds its own panel, runtime or menu scene. The static panel
 * field is set whenever PanelScene runs and is read by Height and the play test.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;

public class LevelBundleTests
{
    /// <summary>
    /// The panel lists the bundle files found in this folder and is expected to create the folder
    /// when it is absent.
    /// </summary>
    static string Dir => Application.dataPath + "\\LevelBundles";

    /// <summary>
    /// head is spliced in right after the XML declaration by replacing ?&gt;, so a DOCTYPE can
    /// precede the root element. The full path is returned for createBundle.
    /// </summary>
    static string Level(string name, bool teamkill, int seed, string head = "", params CustomBattleData.CustomBattleObject[] troops)
    {
        var data = new CustomBattleData { teamkillEnabled = teamkill };
        data.terrainData.seed = seed;
        data.terrainData.type = CustomBattleData.CustomTerrainData.TerrainType.Grassland;
        data.objects.AddRange(troops);
        var w = new StringWriter();
        new XmlSerializer(typeof(CustomBattleData)).Serialize(w, data);
        string path = Path.Combine(Application.dataPath, name);
        File.WriteAllText(path, w.ToString().Replace("?>", "?>" + head));
        return path;
    }

    static void Bundle(string name, int levels)
    {
        Directory.CreateDirectory(Dir);
        // Level i gets seed i, and only level 0 has team kill on; the panel test uses that flag to
        // find the first level.
        string[] paths = Enumerable.Range(0, levels).Select(i => Level(name + i + ".lvl", i == 0, i)).ToArray();
        LevelBundleHelper.createBundle(name, "", paths, Path.Combine(Dir, name + ".xml"));
    }

    static LevelBundlesPanel panel;
    /// <summary>
    /// Two distinct sprite objects let the tests check by reference which one the expand button
    /// shows.
    /// </summary>
    static Sprite closed = new Sprite(), open = new Sprite();

    /// <summary>
    /// Builds the prefabs the panel clones. A bundle row is 40 high with name, author and expand
    /// button; a level row is 30 high with a play button and a name label. These heights drive the
    /// layout numbers asserted below.
    /// </summary>
    static void PanelScene()
    {
        panel = Add<LevelBundlesPanel>("Panel");
        panel.scrollView = panel.gameObject.AddComponent<ScrollRect>();
        panel.scrollViewContent = panel.scrollView.content = Obj("Content", panel.gameObject).AddComponent<RectTransform>();
        panel.notExpandedSprite = closed;
        panel.expandedSprite = open;
        panel.playerPrefab = Resources.Load<GameObject>("Prefabs/Character");
        panel.targetPrefab = Prefab("Target");
        GameObject row = Prefab("BundleRow");
        row.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
        LevelBundlePrefab b = row.AddComponent<LevelBundlePrefab>();
        b.nameText = Label("Name", row);
        b.authorText = Label("Author", row);
        b.expandButton = NewButton("Expand", row);
        panel.bundlePrefab = row;
        GameObject level = Prefab("LevelRow");
        level.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 30);
        Obj("Play", level).AddComponent<Image>().gameObject.AddComponent<Button>();
        Label("Name", level);
        panel.bundleLevelPrefab = level;
    }

    static void LoadPanel()
    {
        EngineHost.RegisterScene("Bundles", PanelScene);
        SceneManager.LoadScene("Bundles");
        EngineHost.Step();
        // The rows are inspected only after two steps following the load.
        EngineHost.Step();
    }

    static void Click(Component c) { EngineHost.Click(c.gameObject); EngineHost.Step(); }

    static void Click(string name) => Click(GameObject.Find(name).transform);

    /// <summary>
    /// Searches afresh on every call; First throws if no row carries that name.
    /// </summary>
    static LevelBundlePrefab Row(string name) => UnityEngine.Object.FindObjectsOfType<LevelBundlePrefab>().First(r => r.nameText.text == name);

    /// <summary>
    /// Height of the scroll content, which the panel sizes to fit its rows.
    /// </summary>
    static float Height => panel.scrollViewContent.sizeDelta.y;

    [Fact]
    public void CreateBundleKeepsLevelsInOrderAndLoadBundleReadsThem()
    {
        TestHost.Start();
        string a = Level("a.lvl", false, 7, "<!DOCTYPE CustomBattleData [<!ENTITY x \"y\">]>");
        string b = Level("b.lvl", true, 9);
        string path = Path.Combine(Application.dataPath, "bundle.xml");

        // The input order b, a is kept. Levels are named Level-1 and Level-2 by position, so
        // Level-1 carries b's seed 9 and team kill.
        Assert.True(LevelBundleHelper.createBundle("Hills", "Two fights", new[] { b, a }, path));
        LevelBundle bundle = LevelBundleHelper.loadBundle(path);

        Assert.Equal("Hills", bundle.bundleName);
        Assert.Equal("Two fights", bundle.bundleDescription);
        Assert.Equal(new[] { "Level-1", "Level-2" }, bundle.levels.Select(l => l.levelName));
        Assert.Equal(new[] { true, false }, bundle.levels.Select(l => l.levelData.teamkillEnabled));
        Assert.Equal(new[] { 9, 7 }, bundle.levels.Select(l => l.levelData.terrainData.seed));
    }

    [Fact]
    public void PanelListsExpandsAndPlaysALevel()
    {
        TestHost.Start();
        Bundle("A", 2);
        Bundle("B", 1);
        EngineHost.RegisterScene("CustomBattleRuntime", () => Obj("Runtime"));
        CustomBattleEditorRuntimeData.currentBattleData = null;
        CustomBattleEditorRuntimeData.unitDictionary = null;
        CustomBattleEditorRuntimeData.readOnlyMode = false;
        LoadPanel();

        LevelBundlePrefab[] rows = UnityEngine.Object.FindObjectsOfType<LevelBundlePrefab>();
        Assert.Equal(new[] { "A", "B" }, rows.Select(r => r.nameText.text).OrderBy(n => n));
        Assert.All(rows, r => Assert.Equal("Sam Example", r.authorText.text));
        // Rows are 40 high with 5 after each. The first centre is at -20 and the second at -(40 +
        // 5 + 20) = -65, so the content height is 2 × (40 + 5) = 90.
        Assert.Equal(new[] { -20f, -65f }, rows.Select(r => r.GetComponent<RectTransform>().anchoredPosition.y).OrderByDescending(y => y));
        Assert.Equal(90f, Height);

        Click(Row("A").expandButton);
        LevelBundlePrefab a = Row("A");
        LevelBundleLevelButton[] levels = UnityEngine.Object.FindObjectsOfType<LevelBundleLevelButton>();
        Assert.Equal(2, levels.Length);
        Assert.Same(open, a.expandButton.GetComponent<Image>().sprite);
        // Expanding A adds two 30-high level rows directly under it, with no gap. Their centres
        // are 35 and 65 below A's, and the content grows by 2 × 30 to 150.
        Assert.Equal(150f, Height);
        float top = a.GetComponent<RectTransform>().anchoredPosition.y;
        foreach (LevelBundleLevelButton l in levels)
        {
            RectTransform rt = l.transform.parent.GetComponent<RectTransform>();
            Assert.Equal(l.transform.parent.GetComponentInChildren<Text>().text == "Level-1" ? top - 35 : top - 65, rt.anchoredPosition.y);
        }

        // Collapsing removes the level rows, restores the closed sprite and shrinks the content
        // back to 90.
        Click(a.expandButton);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<LevelBundleLevelButton>());
        Assert.Same(closed, Row("A").expandButton.GetComponent<Image>().sprite);
        Assert.Equal(90f, Height);

        Click(Row("A").expandButton);
        levels = UnityEngine.Object.FindObjectsOfType<LevelBundleLevelButton>();
        // The team-kill level is Level-1, because Bundle enables team kill only for level 0.
        LevelBundleLevelButton first = levels.First(l => l.data.teamkillEnabled);
        Assert.Equal("Level-1", first.transform.parent.GetComponentInChildren<Text>().text);
        // The click fills CustomBattleEditorRuntimeData from the panel's prefabs and the enemy
        // database, in read-only mode. The new scene is active only after the next step.
        EngineHost.Click(first.gameObject);
        Assert.Same(first.data, CustomBattleEditorRuntimeData.currentBattleData);
        Assert.Same(panel.playerPrefab, CustomBattleEditorRuntimeData.characterPrefab);
        Assert.Same(panel.targetPrefab, CustomBattleEditorRuntimeData.targetPrefab);
        Assert.True(CustomBattleEditorRuntimeData.readOnlyMode);
        var enemies = Resources.Load<EnemyDatabase>("CustomAssets/EnemyDatabase").enemies;
        Assert.Equal(enemies.ToDictionary(e => e.id, e => e.prefab), CustomBattleEditorRuntimeData.unitDictionary);
        EngineHost.Step();
        Assert.Equal("CustomBattleRuntime", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Rotation y is id × 90, so ids 1, 3 and 2 come back as 90, 270 and 180. The y of 3 in the
    /// position is kept.
    /// </summary>
    static CustomBattleData.CustomBattleObject Troop(int id, float x, float z) =>
        new CustomBattleData.CustomBattleObject { id = id, position = new SerializableVector3(x, 3, z), rotation = new SerializableVector3(0, id * 90, 0) };

    /// <summary>
    /// Castle positions on the diagonal; every tagged tree must lie within 75 of one of them.
    /// </summary>
    static readonly float[] Castles = { 75, 225 };

    static void RuntimeScene()
    {
        CustomBattleRuntime runtime = Add<CustomBattleRuntime>("CustomBattleRuntime");
        runtime.environmentGenerator = Generator();
        // The first alternative environment is typed Grassland, matching the level's terrain type.
        runtime.environmentGenerator.otherEnvironments[0].type = CustomBattleData.CustomTerrainData.TerrainType.Grassland;
        foreach (float at in Castles) Add<Castle>("Castle").transform.position = new Vector3(at, 0, at);
        runtime.unitManager = Add<UnitManager>("UnitManager");
        NewHud();
        NewPauseMenu();
        Add<CursorController>("CursorController");
    }

    [Fact]
    public void PlayingALevelBuildsItsTerrainTroopsAndPlayer()
    {
        TestHost.Start();
        // SceneTimeFix is added and stepped once before anything else is set up.
        Add<SceneTimeFix>("SceneTimeFix");
        EngineHost.Step();
        Directory.CreateDirectory(Dir);
        string[] levels = { Level("a.lvl", true, 1), Level("b.lvl", false, 5, "", Troop(1, 100, 100), Troop(3, 100, 104), Troop(2, 104, 100)) };
        LevelBundleHelper.createBundle("C", "", levels, Path.Combine(Dir, "c.xml"));
        EngineHost.RegisterScene("CustomBattleRuntime", RuntimeScene);
        LoadPanel();
        Click(Row("C").expandButton);
        Click(UnityEngine.Object.FindObjectsOfType<LevelBundleLevelButton>().First(l => !l.data.teamkillEnabled));

        Assert.Equal("CustomBattleRuntime", SceneManager.GetActiveScene().name);
        GameObject terrain = GameObject.Find("Terrain");
        Assert.Equal("Christmasland", terrain.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(Mathf.PerlinNoise(5 * 242.1f, 6 * 242.1f) * 3f, terrain.GetComponent<MeshFilter>().sharedMesh.vertices[1].y);
        // 99 × 99 × 6 triangle indices means a 100 × 100 vertex grid, with two triangles per cell.
        Assert.Equal(99 * 99 * 6, terrain.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
        GameObject[] nearCastles = GameObject.FindGameObjectsWithTag("Tree");
        Assert.NotEmpty(nearCastles);
        Assert.All(nearCastles, t => Assert.True(Castles.Min(c => Vector3.Distance(t.transform.position, new Vector3(c, 0, c))) <= 75));
        // The second MeshCollider holds 8 vertices for each of the 100 tree spots not tagged Tree.
        // For example, 12 tagged trees give 88 × 8 = 704 vertices.
        Assert.Equal((100 - nearCastles.Length) * 8, terrain.GetComponents<MeshCollider>()[1].sharedMesh.vertexCount);
        Unit[] troops = UnityEngine.Object.FindObjectsOfType<Unit>().Where(u => u.GetComponent<AI>() != null).ToArray();
        // Troops appear in file order: ids 1 and 3 become blue Ally units and id 2 a red Enemy,
        // each at its saved position and rotation.
        Assert.Equal(new[] { "AllySwordsman(Clone) Blue (100.0, 3.0, 100.0) 90", "AllySpearman(Clone) Blue (100.0, 3.0, 104.0) 270", "EnemySwordsman(Clone) Red (104.0, 3.0, 100.0) 180" },
            troops.Select(u => u.name + " " + u.unitType + " " + u.transform.position + " " + Mathf.Round(u.transform.eulerAngles.y)));
        Vector3 player = UnityEngine.Object.FindObjectOfType<CharacterMovementController>().transform.position;
        Assert.Equal((148.5f, 148.5f), (player.x, player.z));

        AI blue = troops[0].GetComponent<AI>();
        EngineHost.Run(0.5f);
        Assert.Same(troops[2], blue.target);
        // The loop waits up to 60 steps for the blue troop to be allowed to attack.
        for (int i = 0; i < 60 && !blue.AttackAllowed; i++) EngineHost.Step();
        // This level has team kill off, so a weapon hit on the fellow blue leaves its Unit in
        // place, while a hit on the red removes it after one step.
        EngineHost.Collide(blue.GetComponentInChildren<Weapon>().gameObject, troops[1].gameObject, Vector3.zero);
        Assert.NotNull(troops[1].GetComponent<Unit>());
        EngineHost.Collide(blue.GetComponentInChildren<Weapon>().gameObject, troops[2].gameObject, Vector3.zero);
        EngineHost.Step();
        Assert.Null(troops[2].GetComponent<Unit>());
    }

    static T Btn<T>(string name, GameObject parent = null) where T : Component => NewButton(name, parent).gameObject.AddComponent<T>();

    static GameObject ModePanel(string name) => Add<GamemodePanel>(name).gameObject;

    [Fact]
    public void MenuButtonsLoadOpenAndTogglePanels()
    {
        TestHost.Start();
        int texts = 0;
        GameObject sp = null, p1 = null, p2 = null, q1 = null, q2 = null;
        EngineHost.RegisterScene("CustomBattleRuntime", () => Obj("Runtime"));
        EngineHost.RegisterScene("CustomBattleEditor", () => Add<CustomBattleEditor>("Editor").gamemodeDropdown = Add<Dropdown>("Mode"));
        EngineHost.RegisterScene("MainMenu", () =>
        {
            GameObject c = Obj("Canvas");
            Btn<SceneLoadButton>("Load", c).sceneName = "CustomBattleRuntime";
            Btn<URLButton>("Url", c).url = "https://example.org/";
            // The TextButton on a label raises onClick; the counter checks it fired exactly once.
            Label("Info", c).gameObject.AddComponent<TextButton>().onClick.AddListener(() => texts++);
            Btn<SetActiveButton>("Set", c).panel = sp = Obj("SetPanel");
            sp.SetActive(false);
            Btn<GamemodePanelButton>("G1", c).panel = p1 = ModePanel("P1");
            Btn<GamemodePanelButton>("G2", c).panel = p2 = ModePanel("P2");
            Btn<MultiplayerPanelButton>("M1", c).panel = q1 = Obj("Q1");
            Btn<MultiplayerPanelButton>("M2", c).panel = q2 = Obj("Q2");
            q2.SetActive(false);
            Btn<SiegeModeButton>("Siege", c);
        });
        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();

        Click("Info");
        Assert.Equal(1, texts);
        Click("Url");
        Assert.Equal("https://example.org/", EngineHost.LastOpenedUrl);
        Click("Set");
        Assert.True(sp.activeSelf);
        // Deactivating the Set button also hides its panel.
        GameObject.Find("Set").SetActive(false);
        Assert.False(sp.activeSelf);

        Assert.False(p1.activeSelf || p2.activeSelf);
        // Gamemode panels are exclusive: opening G2 closes P1, and a second G2 click closes P2.
        // Deactivating G1 hides P1.
        Click("G1");
        Click("G2");
        Assert.True(!p1.activeSelf && p2.activeSelf);
        Click("G2");
        Assert.False(p2.activeSelf);
        Click("G1");
        GameObject.Find("G1").SetActive(false);
        Assert.False(p1.activeSelf);

        // q1 starts active and q2 hidden. M2 shows q2 and hides q1, and a second M2 click hides
        // both.
        Click("M2");
        Assert.True(!q1.activeSelf && q2.activeSelf);
        Click("M2");
        Assert.False(q1.activeSelf || q2.activeSelf);

        // The siege button opens the editor with its mode dropdown at 2 and leaves no menu canvas
        // behind. Loading the editor directly afterwards starts at 0.
        Click("Siege");
        Assert.Equal("CustomBattleEditor", SceneManager.GetActiveScene().name);
        Assert.Equal(2, UnityEngine.Object.FindObjectOfType<CustomBattleEditor>().gamemodeDropdown.value);
        Assert.Null(GameObject.Find("Canvas"));

        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();
        Click("Load");
        Assert.Equal("CustomBattleRuntime", SceneManager.GetActiveScene().name);
        SceneManager.LoadScene("CustomBattleEditor");
        EngineHost.Step();
        Assert.Equal(0, UnityEngine.Object.FindObjectOfType<CustomBattleEditor>().gamemodeDropdown.value);
    }

    [Fact]
    public void AMissingOrMalformedLevelFileWritesNoBundle()
    {
        TestHost.Start();
        string good = Level("good.lvl", true, 1);
        string bad = Path.Combine(Application.dataPath, "bad.lvl");
        File.WriteAllText(bad, "<CustomBattleData><teamkillEnabled>");
        string path = Path.Combine(Application.dataPath, "bundle.xml");

        // A truncated level file and a missing path both throw, and neither call leaves a bundle
        // file behind.
        Assert.ThrowsAny<Exception>(() => LevelBundleHelper.createBundle("X", "", new[] { good, bad }, path));
        Assert.ThrowsAny<Exception>(() => LevelBundleHelper.createBundle("X", "", new[] { good, bad + "2" }, path));
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void PanelMakesItsFolderAndSkipsABrokenBundle()
    {
        TestHost.Start();
        // Without the folder the panel creates it and lists nothing, so the height is 0.
        LoadPanel();
        Assert.True(Directory.Exists(Dir));
        Assert.Equal(0f, Height);

        Bundle("A", 1);
        File.WriteAllText(Path.Combine(Dir, "broken.xml"), "<LevelBundle><levels>");
        LoadPanel();
        Assert.Equal("A", UnityEngine.Object.FindObjectOfType<LevelBundlePrefab>().nameText.text);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelBundlePrefab>());
        // A good bundle plus an unreadable one give a single row, and the height is 40 + 5 = 45.
        Assert.Equal(45f, Height);
    }
}

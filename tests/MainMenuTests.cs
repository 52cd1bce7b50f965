/*
 * Checks the main menu as reached through the loading scene. Start serves a release-info text from
 * a local server, or nothing on a closed port, and steps the engine until the menu shows release
 * text or something is written to the error stream. The tests then check the version and update
 * texts, the first-start PlayerPrefs values and their reload, the backdrop with its terrain, trees
 * and fighting pairs, and UnitManager's target choice.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class MainMenuTests
{
    /// <summary>
    /// Release text with a date block and a time block; tests append VersionIndex blocks to it.
    /// </summary>
    const string Christmas = "%%%NextReleaseDate=24.12.2026%%%%%%NextReleaseTime=09:05%%%";

    // Starts from the loading scene, the release text served (null: a closed port), until the download is over.
    static MainMenu Start(string release)
    {
        // Binding to port 0 and stopping at once yields a free port. It stays closed when release
        // is null and is otherwise reused by the server.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, release ?? "");
        TextWriter err = Console.Error;
        var log = new StringWriter();
        // Error output is captured so a failed download ends the wait loop instead of running all
        // 400 rounds.
        Console.SetError(log);
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:" + port);
        // C# allows using with a null value, and then no server runs.
        using (release == null ? null : new ReleaseInfoServer(file, port))
            try
            {
                SceneManager.LoadScene("LoadingScene");
                EngineHost.Step();
                EngineHost.Step();
                MainMenu menu = Object.FindObjectOfType<MainMenu>();
                // At most 400 rounds of 5 ms sleep plus a step each, roughly two seconds of
                // waiting.
                for (int i = 0; i < 400 && menu.releaseText.text == "" && log.ToString() == ""; i++)
                {
                    Thread.Sleep(5);
                    EngineHost.Step();
                }
                return menu;
            }
            finally
            {
                // The finally block restores standard error and points the WWW host away from this
                // server.
                Console.SetError(err);
                Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:9");
            }
    }

    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void FirstStartSeedsPreferencesAndASecondStartLoadsThem()
    {
        TestHost.Start();
        // cameraPosY is set beforehand and remains 7. The other camera keys get 3, 0, 10, 270 and
        // 0.
        PlayerPrefs.SetFloat("cameraPosY", 7f);
        MainMenu menu = Start(Christmas + "%%%VersionIndex=1%%%");
        // VersionIndex 1 shows the full release text together with the next update time.
        Assert.Equal("Full Release 2a", menu.versionText.text);
        Assert.Equal("Next Update: 24 December, 09:05", menu.releaseText.text);
        Assert.Equal(new[] { 3f, 7f, 0f, 10f, 270f, 0f }, new[] { "PosX", "PosY", "PosZ", "RotX", "RotY", "RotZ" }.Select(k => PlayerPrefs.GetFloat("camera" + k)));
        Assert.Equal((int)KeyCode.E, PlayerPrefs.GetInt("defendKey"));
        Assert.Equal((int)KeyCode.X, PlayerPrefs.GetInt("cameraDownKey"));

        GameObject panel = menu.GameModeSelectionPanel;
        Assert.False(panel.activeSelf);
        EngineHost.Click(GameObject.Find("PlayButton"));
        Assert.True(panel.activeSelf);
        EngineHost.Click(GameObject.Find("PlayButton"));
        Assert.False(panel.activeSelf);
        // Loading MainMenu clears any battle data left over.
        CustomBattleEditorRuntimeData.currentBattleData = new CustomBattleData();
        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();
        Assert.Null(CustomBattleEditorRuntimeData.currentBattleData);
        EngineHost.Click(GameObject.Find("QuitButton"));
        Assert.True(EngineHost.QuitRequested);

        string prefs = EngineHost.PlayerPrefsPath;
        // The second start reuses the same prefs file. The changed defend key is read back, and
        // the deleted camera key gives None instead of its first-start default.
        PlayerPrefs.SetInt("defendKey", (int)KeyCode.K);
        PlayerPrefs.DeleteKey("cameraDownKey");
        TestHost.Start(prefs);
        menu = Start(null);
        Assert.Equal("Could not gather update information. Please check your internet connection", menu.releaseText.text);
        Assert.Equal(KeyCode.K, Controls.defendKey);
        Assert.Equal(KeyCode.Mouse0, Controls.attackKey);
        Assert.Equal(KeyCode.None, Controls.cameraDownKey);
        Assert.Equal(7f, PlayerPrefs.GetFloat("cameraPosY"));
    }

    [Fact]
    public void BackdropBuildsTheGroundAndSpawnsPairsThatFindEachOther()
    {
        TestHost.Start();
        // Two trees are planted as MainMenu loads. The one at x = 129.5 is 20.5 from (150,0,150)
        // and is removed; the one at 171.5 is 21.5 away and stays, consistent with no tree closer
        // than 21.
        SceneManager.sceneLoaded += (s, m) =>
        {
            if (s.name != "MainMenu") return;
            foreach (float x in new[] { 129.5f, 171.5f })
            {
                GameObject tree = Scenes.Obj("Tree" + x);
                tree.tag = "Tree";
                tree.transform.position = new Vector3(x, 0, 150);
            }
        };
        Random.seed = 1;
        SceneManager.LoadScene("LoadingScene");
        EngineHost.Step();
        EngineHost.Step();
        EngineHost.Step();

        GameObject terrain = GameObject.Find("Terrain");
        Mesh mesh = terrain.GetComponent<MeshFilter>().sharedMesh;
        // A 10000-vertex mesh, a 100 × 100 grid, is shared by renderer and collider. At 8 vertices
        // per instance, grass merges into batches of 1000, 1000 and 500, and 200 stones into one
        // mesh, so no single clone remains.
        Assert.Equal(10000, mesh.vertexCount);
        Assert.Same(mesh, terrain.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(LayerMask.NameToLayer("TerrainPlane"), terrain.layer);
        MeshFilter[] parts = terrain.GetComponentsInChildren<MeshFilter>();
        Assert.Equal(new[] { 1000, 1000, 500 }, parts.Where(f => f.name.StartsWith("CombinedGrassMesh")).Select(f => f.sharedMesh.vertexCount / 8));
        Assert.Contains(parts, f => f.name == "CombinedMesh" && f.GetComponent<MeshRenderer>().sharedMaterial.name == "Stone_Material" && f.sharedMesh.vertexCount == 200 * 8);
        Assert.Null(GameObject.Find("Grass(Clone)"));
        Assert.Null(GameObject.Find("Stone(Clone)"));
        Vector3 look = new Vector3(150, 0, 150);
        GameObject[] trees = GameObject.FindGameObjectsWithTag("Tree");
        Assert.True(trees.Length > 80);
        Assert.All(trees, t => Assert.True(Vector3.Distance(t.transform.position, look) >= 21));
        Assert.Null(GameObject.Find("Tree129.5"));
        Assert.NotNull(GameObject.Find("Tree171.5"));
        Assert.NotNull(GameObject.Find("Rain(Clone)"));

        Unit[] units = Object.FindObjectsOfType<Unit>().OrderBy(u => u.unitType).ToArray();
        Assert.Equal(new[] { Unit.UnitType.Blue, Unit.UnitType.Red }, units.Select(u => u.unitType));
        Assert.All(units, u => Assert.True(u.GetComponent<MeleeAI>() && !u.GetComponentInChildren<Armor>()));
        // One unit per side starts 20 from the centre. After 7.3 s they target each other, 0.4 s
        // later a second pair exists, and the counters show 2 each.
        Assert.All(units, u => Assert.Equal(20f, Vector3.Distance(u.transform.position, look), 3));
        EngineHost.Run(7.3f);
        Assert.Equal(2, Object.FindObjectsOfType<Unit>().Length);
        Assert.Same(units[1], units[0].GetComponent<AI>().target);
        Assert.Same(units[0], units[1].GetComponent<AI>().target);
        EngineHost.Run(0.4f);
        Assert.Equal(4, Object.FindObjectsOfType<Unit>().Length);
        EngineHost.Run(0.2f);
        Assert.Equal("2", Text("BlueAmount"));
        Assert.Equal("2", Text("RedAmount"));

        // With seed 2 the reloaded menu has no rain, while seed 1 above had it.
        Random.seed = 2;
        SceneManager.LoadScene("MainMenu");
        EngineHost.Step();
        Assert.Null(GameObject.Find("Rain(Clone)"));
    }

    [Fact]
    public void ReleaseTextIsReadUpToTheFirstBadBlock()
    {
        TestHost.Start();
        // Reading stops at the NoKey block, so the VersionIndex=2 after it has no effect and the
        // update date text is shown.
        Assert.Equal("Next Update: 5 October, 18:30", Start("%%%NextReleaseDate=05.10.2026%%%%%%NextReleaseTime=18:30%%%%%%VersionIndex=1%%%%%%NoKey%%%%%%VersionIndex=2%%%").releaseText.text);
        TestHost.Start();
        // The unterminated last block is ignored. VersionIndex 2 gives the new-version message,
        // and clicking it opens the download site.
        MainMenu menu = Start(Christmas + "%%%VersionIndex=2%%%%%%VersionIndex=3");
        Assert.Equal("Good news, a new version is out! Click here to visit the download site", menu.releaseText.text);
        EngineHost.Click(menu.releaseText.gameObject);
        Assert.Equal("http://game-downloads.example/ancient-warfare-2/", EngineHost.LastOpenedUrl);
        TestHost.Start();
        // A date without a time block leaves the text empty, even though a version block follows.
        Assert.Equal("", Start("%%%NextReleaseDate=24.12.2026%%%%%%VersionIndex=2%%%").releaseText.text);
    }

    static T Spawn<T>(Unit.UnitType side, float x) where T : AI
    {
        // Names join side and x, for example Red102, so each spawned unit is distinct.
        Unit unit = Scenes.Add<Unit>(side + "" + x);
        unit.unitType = side;
        unit.transform.position = new Vector3(x, 0, 0);
        return unit.gameObject.AddComponent<T>();
    }

    [Fact]
    public void UnitManagerPicksTheRightEnemy()
    {
        TestHost.Start();
        var blue = Unit.UnitType.Blue;
        var red = Unit.UnitType.Red;
        AI a = Spawn<MeleeAI>(blue, 0), near = Spawn<MeleeAI>(red, 5);
        Spawn<MeleeAI>(red, 8);
        AI b = Spawn<MeleeAI>(blue, 100);
        Spawn<MeleeAI>(red, 102).isOnPlatform = true;
        AI ground = Spawn<MeleeAI>(red, 108);
        AI c = Spawn<MeleeAI>(blue, 200), crew = Spawn<MeleeAI>(red, 240);
        Spawn<Catapult_AI>(red, 203).controlUnit = crew.GetComponent<Unit>();
        AI walker = Spawn<MeleeAI>(blue, 500), far = Spawn<MeleeAI>(red, 560);
        walker.moveSlowlyTowardsFarTargets = true;
        Spawn<Empty_AI>(red, 1000);
        UnitManager manager = Scenes.Add<UnitManager>("UnitManager");
        manager.StartWork();
        // a picks the red at 5 over the one at 8, and b skips the platform unit at 102 for the one
        // at 108. c is sent past the catapult at 203 to its operator at 240. walker gets no target
        // but creeps towards x = 560, while far stays put. Eight red Units are placed and seven
        // are counted.
        EngineHost.Run(1f);

        Assert.Same(near.GetComponent<Unit>(), a.target);
        Assert.Same(ground.GetComponent<Unit>(), b.target);
        Assert.Same(crew.GetComponent<Unit>(), c.target);
        Assert.Null(walker.target);
        Assert.True(walker.transform.position.x > 501);
        Assert.Equal(560f, far.transform.position.x);
        Assert.Equal(4, manager.blueUnitsAmount);
        Assert.Equal(7, manager.redUnitsAmount);
    }
}

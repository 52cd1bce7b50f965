/*
 * Exercises cursor locking, the fly camera, screenshots, time scaling, unscaled animation, random
 * particle timing and the enemy database filters against the engine host, with a fresh
 * TestHost.Start for each scenario. Cursors builds the pause menu, an optional end panel and an
 * optional battle canvas before adding the CursorController. Locked steps one frame and then
 * checks the lock state and the cursor's visibility together. The other tests step or run the host
 * for set times and compare positions, time scales and normalized times with the values those
 * times should give.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class UtilityTests
{
    static PauseMenu pause;
    static EndGamePanel end;

    /// <summary>
    /// Sets the aim key to Mouse1, the key the spectating test holds.
    /// </summary>
    static void Cursors(bool endPanel, bool canvas = false)
    {
        TestHost.Start();
        Controls.aimKey = KeyCode.Mouse1;
        pause = Scenes.NewPauseMenu();
        if (endPanel)
        {
            end = Scenes.Add<EndGamePanel>("EndGamePanel");
            end.panel = Scenes.Obj("Panel", end.gameObject);
            end.resultText = Scenes.Label("Result", end.panel);
        }
        // A bare GameObject named CustomBattleStartCanvas is all this setup adds for the
        // battle-canvas case.
        if (canvas) Scenes.Obj("CustomBattleStartCanvas");
        Scenes.Add<CursorController>("CursorController");
    }

    /// <summary>
    /// Steps one frame so the controller can apply its rule, then expects a locked cursor to be
    /// hidden and a free one to be visible.
    /// </summary>
    static void Locked(bool locked)
    {
        EngineHost.Step();
        Assert.Equal(locked ? CursorLockMode.Locked : CursorLockMode.None, Cursor.lockState);
        Assert.Equal(!locked, Cursor.visible);
    }

    static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 1e-3f, a + " vs " + b);

    [Fact]
    public void CursorIsLockedInPlayAndFreedForThePauseMenuOrWhenKeptUnlocked()
    {
        Cursors(false);
        Locked(true);
        pause.backGroundPanel.SetActive(true);
        Locked(false);
        pause.backGroundPanel.SetActive(false);
        Locked(true);
        CursorController c = Object.FindObjectOfType<CursorController>();
        // keepCursorUnlocked should free the cursor. With the controller disabled, a GameManager
        // added afterwards should lock it, and lock it again one step after a manual unlock.
        c.keepCursorUnlocked = true;
        Locked(false);
        c.enabled = false;
        Scenes.Add<GameManager>("GameManager");
        Locked(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Locked(true);
    }

    [Fact]
    public void CursorWhileSpectatingFollowsTheAimKeyAndIsFreeAfterTheGameOrWithABattleCanvas()
    {
        Cursors(true);
        Locked(true);
        // While spectating, the cursor should be free unless the aim key is held. Ending the game
        // should free it, and so should the CustomBattleStartCanvas object on a fresh setup.
        pause.isSpectating = true;
        Locked(false);
        EngineHost.SetKey(KeyCode.Mouse1, true);
        Locked(true);
        EngineHost.SetKey(KeyCode.Mouse1, false);
        Locked(false);
        pause.isSpectating = false;
        Locked(true);
        end.endGame("Red wins", Color.red);
        Locked(false);
        Cursors(true, true);
        Locked(false);
    }

    [Fact]
    public void FlyCameraMovesAtAFixedStepAndTurnsWithTheRightMouseButton()
    {
        TestHost.Start();
        Controls.cameraUpKey = KeyCode.Y;
        Controls.cameraDownKey = KeyCode.X;
        Transform t = Scenes.Add<FlyCamera>("Camera").transform;
        Vector3 Move(float v, float h, KeyCode key)
        {
            Vector3 p = t.position;
            EngineHost.SetAxis("Vertical", v);
            EngineHost.SetAxis("Horizontal", h);
            EngineHost.SetKey(key, true);
            // Each move is a single step given a delta of 0.5 s, yet full input should move the
            // camera only 10/60. LeftShift should give five times that, LeftControl half, and the
            // camera keys 4/60 up or down.
            EngineHost.Step(0.5f);
            EngineHost.SetKey(key, false);
            return t.position - p;
        }
        Near(new Vector3(0, 0, 10 / 60f), Move(1, 0, KeyCode.None));
        Near(new Vector3(0, 0, 50 / 60f), Move(1, 0, KeyCode.LeftShift));
        Near(new Vector3(5 / 60f, 0, 0), Move(0, 1, KeyCode.LeftControl));
        Near(new Vector3(0, 4 / 60f, 0), Move(0, 0, KeyCode.Y));
        Near(new Vector3(0, -4 / 60f, 0), Move(0, 0, KeyCode.X));

        // Mouse X should turn nothing until Mouse1 is held. Then 20 should give a forward of (0.5,
        // 0, √3/2), a 30 degree yaw, and a Mouse Y of 100 should leave the camera looking straight
        // up.
        EngineHost.SetAxis("Mouse X", 20);
        EngineHost.Step();
        Near(Vector3.forward, t.forward);
        EngineHost.SetKey(KeyCode.Mouse1, true);
        EngineHost.Step();
        Near(new Vector3(0.5f, 0, Mathf.Sqrt(3) / 2), t.forward);
        EngineHost.SetAxis("Mouse X", 0);
        EngineHost.SetAxis("Mouse Y", 100);
        EngineHost.Step();
        Near(Vector3.up, t.forward);
    }

    [Fact]
    public void F12SavesADatedScreenshotWithTheCursorHiddenForTheCapture()
    {
        TestHost.Start();
        // The file name stamp is built both before and after the capture, so a second that rolls
        // over in between still matches.
        string Stamp() => (DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString()).Replace(":", "").Replace("/", "");
        string dir = Path.Combine(Path.GetTempPath(), "shots-" + Guid.NewGuid());
        Directory.CreateDirectory(dir);
        string old = Directory.GetCurrentDirectory();
        // The screenshot file is looked for in the current directory, so the test switches to an
        // empty temporary folder and switches back in finally.
        Directory.SetCurrentDirectory(dir);
        try
        {
            var shots = Scenes.Add<ScreenshotController>("Screenshots");
            var seen = new List<bool>();
            // Records Cursor.visible once a frame; true, false, true means the cursor is hidden on
            // the capture frame only.
            IEnumerator Probe() { while (true) { seen.Add(Cursor.visible); yield return null; } }
            string before = Stamp();
            EngineHost.Tap(KeyCode.F12);
            EngineHost.Step();
            shots.StartCoroutine(Probe());
            EngineHost.Step();
            EngineHost.Step();
            string name = Path.GetFileName(Directory.GetFiles(dir, "Screenshot_*").Single());
            Assert.Contains(name, new[] { "Screenshot_" + before + ".png", "Screenshot_" + Stamp() + ".png" });
            Assert.Equal(new[] { true, false, true }, seen);
        }
        finally { Directory.SetCurrentDirectory(old); Directory.Delete(dir, true); }
    }

    [Fact]
    public void TimeSlowsToAStopAtTheEndAndEverySceneLoadResetsIt()
    {
        TestHost.Start();
        EngineHost.RegisterScene("CustomBattleRuntime", () => { });
        EngineHost.RegisterScene("Plain", () => { });
        var fix = Scenes.Add<SceneTimeFix>("SceneTimeFix");
        var time = Scenes.Add<TimeController>("TimeController");
        EngineHost.Step();
        // lerpToEnd should ramp the time scale down with 0.25 s frames: 0.5 after one second, 0
        // after two.
        time.lerpToEnd();
        EngineHost.Run(1f, 0.25f);
        Assert.Equal(0.5f, Time.timeScale, 3);
        EngineHost.Run(1f, 0.25f);
        Assert.Equal(0f, Time.timeScale);
        Time.fixedDeltaTime = 0.5f;
        // Loading CustomBattleRuntime should keep the same SceneTimeFix, reset the time scale to 1
        // and fixedDeltaTime to 0.02, and set IsCustomBattleRuntime. Loading Plain later should
        // clear the flag again.
        SceneManager.LoadScene("CustomBattleRuntime");
        EngineHost.Step();
        Assert.Same(fix, Object.FindObjectOfType<SceneTimeFix>());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
        Assert.True(fix.IsCustomBattleRuntime);

        Scenes.Add<TimeController>("TimeController").setTimeScale(3f);
        Assert.Equal(3f, Time.timeScale);
        Object.FindObjectOfType<TimeController>().stopTime();
        Assert.Equal(0f, Time.timeScale);
        SceneManager.LoadScene("Plain");
        EngineHost.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(fix.IsCustomBattleRuntime);
    }

    static Animation Anim(WrapMode mode)
    {
        var a = Scenes.Add<Animation>("Anim");
        a.clip = new AnimationClip { name = "Fade", length = 1, wrapMode = mode };
        return a;
    }

    [Fact]
    public void UnscaledAnimationPlaysInRealTimeWhileTimeIsStopped()
    {
        TestHost.Start();
        Time.timeScale = 0;
        // With time stopped, the clips that carry UnscaledUIAnimation and the clip played through
        // the coroutine should still advance; after 0.5 s both checked clips should be halfway.
        Animation once = Anim(WrapMode.Once), loop = Anim(WrapMode.Loop), call = Anim(WrapMode.Once);
        once.gameObject.AddComponent<UnscaledUIAnimation>();
        var host = loop.gameObject.AddComponent<UnscaledUIAnimation>();
        bool done = false;
        host.StartCoroutine(call.Play("Fade", false, () => done = true));
        EngineHost.Run(0.5f, 0.25f);
        Assert.Equal(0.5f, once["Fade"].normalizedTime, 3);
        Assert.Equal(0.5f, loop["Fade"].normalizedTime, 3);
        Assert.False(done);
        // After 2 s in all, the Once clip should have stopped and the callback run, while the Loop
        // clip keeps playing.
        EngineHost.Run(1.5f, 0.25f);
        Assert.True(done);
        Assert.False(once.isPlaying);
        Assert.True(loop.isPlaying);
        Assert.Equal(0.75f, loop["Fade"].normalizedTime, 3);
    }

    [Fact]
    public void ParticlesPlayAgainAndAgainAtRandomIntervalsWithinTheBounds()
    {
        TestHost.Start();
        // A fixed seed makes the random intervals repeatable.
        Random.seed = 3;
        var invoker = Scenes.Add<RandomParticleInvoker>("Sparks");
        var ps = invoker.GetComponent<ParticleSystem>();
        invoker.Init(0.5f, 1f);
        float last = 0;
        int plays = 0;
        for (int i = 0; i < 300; i++)
        {
            EngineHost.Step();
            if (!ps.isPlaying) continue;
            // Each gap between plays should fall within the 0.5 to 1 s given to Init, with a
            // little slack for frame timing. Stopping the system afterwards lets the next play be
            // seen.
            Assert.InRange(Time.time - last, 0.49f, 1.02f);
            last = Time.time;
            plays++;
            ps.Stop();
        }
        Assert.InRange(plays, 4, 10);
    }

    static EnemyDatabase Db()
    {
        TestHost.Start();
        var db = ScriptableObject.CreateInstance<EnemyDatabase>();
        // Builds an entry whose prefab, when it has one, is named U followed by the id.
        EnemyDatabase.EnemyDatabaseEnemy E(int id, Unit.UnitType type, bool prefab, bool hill = true, bool conquest = true) =>
            new EnemyDatabase.EnemyDatabaseEnemy { id = id, type = type, prefab = prefab ? Scenes.Prefab("U" + id) : null, allowInKingOfTheHill = hill, allowInConquest = conquest };
        // Id 1 is red but kept out of conquest, 2 is red with no prefab, 3 is blue but kept out of
        // king of the hill, and 4 is blue and allowed in both. Id 2 should appear in none of the
        // lists below.
        db.enemies = new[] { E(1, Unit.UnitType.Red, true, conquest: false), E(2, Unit.UnitType.Red, false), E(3, Unit.UnitType.Blue, true, hill: false), E(4, Unit.UnitType.Blue, true) };
        return db;
    }

    static int[] Ids(EnemyDatabase.EnemyDatabaseEnemy[] list) => list.Select(e => e.id).ToArray();

    [Fact]
    public void DatabasesLeaveOutEntriesWithoutPrefabAndFilterByMode()
    {
        EnemyDatabase db = Db();
        Assert.Equal(new[] { 1 }, Ids(db.getRedUnits()));
        Assert.Equal(new[] { 3, 4 }, Ids(db.getBlueUnits()));
        Assert.Equal(new[] { 1 }, Ids(db.getKingOfTheHillRedUnits()));
        Assert.Equal(new[] { 4 }, Ids(db.getKingOfTheHillBlueUnits()));
        Assert.Empty(db.getConquestRedUnits());
        Assert.Equal(new[] { 3, 4 }, Ids(db.getConquestBlueUnits()));
        Assert.Equal("U3", db.getPrefab(3).name);
        Assert.Null(db.getPrefab(2));

        // A weapon entry should take its name from its prefab.
        Assert.Equal("Sword", new WeaponDatabase.Weapon { prefab = Scenes.Prefab("Sword") }.name);
        Assert.Equal("", new WeaponDatabase.Shield().name);

        // SerializableVector3 arithmetic should work component by component: (3,5,7) times
        // (2,0,-1) gives (6,0,-7), and (3,5,7) divided by 2 gives (1.5,2.5,3.5).
        var v = (SerializableVector3)new Vector3(2, 4, 6) + SerializableVector3.One;
        Near(new Vector3(3, 5, 7), v.UnityVector3);
        Near(new Vector3(2, 4, 6), (v - SerializableVector3.One).UnityVector3);
        Near(new Vector3(6, 0, -7), (v * new SerializableVector3(2, 0, -1)).UnityVector3);
        Near(new Vector3(1.5f, 2.5f, 3.5f), (v / new SerializableVector3(2, 2, 2)).UnityVector3);
    }

    [Fact]
    public void GetPrefabWithAMissingIdThrows()
    {
        // An id that is not in the database should throw NullReferenceException, while id 2, which
        // is present but has no prefab, returns null.
        Assert.Throws<NullReferenceException>(() => Db().getPrefab(99));
    }
}

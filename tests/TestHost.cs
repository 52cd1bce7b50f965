using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
    static bool resourcesAdded;

    /// <summary>
    /// A fresh start of the game: no objects, the example's scenes, the game's resources, its own
    /// PlayerPrefs file (a new empty one unless a file is given) and data folder, and the menu's
    /// release-info address pointed at a closed port of this machine.
    /// </summary>
    public static void Start(string prefsFile = null)
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:9");
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        EngineHost.PlayerPrefsPath = prefsFile ?? Path.Combine(dir, "PlayerPrefs.txt");
        EngineHost.DataPath = dir;
        if (!resourcesAdded)
        {
            EngineHost.AddResources(GameResources.Build);
            resourcesAdded = true;
        }
        Scenes.Register();
    }
}

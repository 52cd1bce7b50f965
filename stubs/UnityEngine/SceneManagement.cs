// Stand-in for the Unity engine (no rendering): SceneManager, Scene, LoadSceneMode and AsyncOperation.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Runtime.activeScene };

        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName)) Runtime.pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation { scene = sceneName };
            Runtime.loads.Add(op);
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            if (!Runtime.loaded.Remove(sceneName)) return false;
            Runtime.DestroyRoots(g => g.scene == sceneName);
            return true;
        }

        static bool Known(string sceneName)
        {
            if (Runtime.scenes.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void Loaded(string sceneName) => sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

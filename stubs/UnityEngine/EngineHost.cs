// Stand-in for the Unity engine (no rendering): EngineHost, the player's part (scenes, resources, input, frames).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string dataPath, prefsPath;

        public static void RegisterScene(string name, Action build)
        {
            if (!Runtime.scenes.ContainsKey(name)) Runtime.sceneNames.Add(name);
            Runtime.scenes[name] = build;
        }

        public static void AddResources(Func<IDictionary<string, Object>> build)
        {
            IDictionary<string, Object> entries = null;
            Runtime.prefabMode++;
            try { Runtime.Build(() => entries = build()); }
            finally { Runtime.prefabMode--; }
            if (entries != null)
                foreach (KeyValuePair<string, Object> e in entries) Resources.table[e.Key] = e.Value;
        }

        public static void MarkPrefab(GameObject go) => go.prefab = true;

        public static void SetKey(KeyCode key, bool held) => Input.Set(key, held);
        public static void Tap(KeyCode key) { Input.Set(key, true); Input.taps.Add(key); }
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static bool PointerOverUI { get; set; }

        public static void Click(GameObject go) => Handle<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData(EventSystem.current)));
        public static void PointerEnter(GameObject go) => Handle<IPointerEnterHandler>(go, h => h.OnPointerEnter(new PointerEventData(EventSystem.current)));
        public static void PointerExit(GameObject go) => Handle<IPointerExitHandler>(go, h => h.OnPointerExit(new PointerEventData(EventSystem.current)));

        static void Handle<T>(GameObject go, Action<T> call)
        {
            foreach (T h in go.GetComponents<T>())
                if (h is Behaviour b ? b.isActiveAndEnabled : go.activeInHierarchy)
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
        }

        public static void Step(float deltaTime = 1f / 60f) => Runtime.Step(deltaTime);

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (int n = (int)Math.Ceiling(seconds / deltaTime - 1e-3); n > 0 && !QuitRequested; n--) Step(deltaTime);
        }

        /// <summary>
        /// Only the target's scripts get OnCollisionEnter here; Unity would send it to both
        /// objects.
        /// </summary>
        public static void Collide(GameObject target, GameObject other, Vector3 point)
        {
            var collision = new Collision(other, point);
            foreach (Component c in target.components.ToArray())
                if (c is Behaviour b && b.live) Runtime.Send(b, "OnCollisionEnter", collision);
        }

        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }

        public static string DataPath
        {
            get => dataPath ??= FromEnv("UNITY_DATA_PATH", "Data");
            set => dataPath = value;
        }

        public static string PlayerPrefsPath
        {
            get => prefsPath ??= FromEnv("UNITY_PLAYERPREFS", "PlayerPrefs.txt");
            set { prefsPath = value; PlayerPrefs.Load(); }
        }

        static string FromEnv(string variable, string fileName)
        {
            string v = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(v) ? Path.Combine(Directory.GetCurrentDirectory(), fileName) : v;
        }

        public static void Reset()
        {
            Runtime.Reset();
            Time.Reset();
            Input.Clear();
            SceneManager.ClearHandlers();
            PointerOverUI = false;
            QuitRequested = false;
            LastOpenedUrl = null;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            PlayerPrefs.Load();
        }
    }
}

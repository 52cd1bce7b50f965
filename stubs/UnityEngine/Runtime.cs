// Stand-in for the Unity engine (no rendering): the player loop (messages, coroutines, Invoke, destroys, scene loads, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal sealed class Timer { internal MonoBehaviour owner; internal string name; internal float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static string activeScene = "", pending;
        internal static int defer, prefabMode;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Messages: the most derived method of that name (no or one parameter), whatever its access.
        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        internal static object Call(Component c, MethodInfo m, object arg)
        {
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }

        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m != null && Call(c, m, arg) is IEnumerator e && c is MonoBehaviour mb) Start(mb, e, null);
        }

        // Brings a script's Awake/OnEnable/OnDisable in line with its object's state.
        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || !b.awoken && defer > 0 || b.go.InPrefab) return;
            bool active = b.go.activeInHierarchy;
            if (!active && b is MonoBehaviour mb) StopWhere(c => c.owner == mb);
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool on = active && b.m_Enabled && b.awoken;
            if (on == b.live) return;
            b.live = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
        }

        internal static void Build(Action build)
        {
            defer++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { defer--; }
            if (defer == 0)
                foreach (Component c in comps.ToArray())
                    if (c is Behaviour b) Refresh(b);
        }

        internal static IEnumerable<Object> Find(Type t) => comps.Where(c => !c.destroyed && t.IsInstanceOfType(c) && c.go.InScene);

        // The frame.
        internal static void Step(float dt)
        {
            Time.Advance(dt);
            try
            {
                if (pending != null) Load(pending);
                foreach (AsyncOperation op in loads.ToArray())
                {
                    if (!op.allowSceneActivation) continue;
                    loads.Remove(op);
                    Load(op.scene);
                    op.isDone = true;
                }
                Component[] all = comps.ToArray();
                foreach (Component c in all)
                    if (c is Behaviour b && b.live && !b.started) { b.started = true; Send(b, "Start"); }
                // Only Start and Update are sent each frame, so FixedUpdate and LateUpdate, which
                // Unity calls every frame or physics step, never run here.
                foreach (Component c in all)
                    if (c is Behaviour b && b.live && b.started) Send(b, "Update");
                Resume(false);
                RunTimers();
                Resume(true);
                int i;
                while ((i = doomed.FindIndex(d => d.at <= Time.time)) >= 0)
                {
                    Object o = doomed[i].obj;
                    doomed.RemoveAt(i);
                    DestroyNow(o);
                }
                Sweep();
                if (pending != null) Load(pending);
            }
            finally { Input.EndFrame(); }
        }

        // Coroutines.
        internal static Coroutine Start(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, name = name, root = e };
            co.stack.Push(e);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in routines.FindAll(match)) End(c);
        }

        static void End(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { End(co); return; }
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); End(co); return; }
                if (!more) { co.stack.Pop(); continue; }
                if (e.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.wait = e.Current;
                co.frame = Time.frameCount;
                if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner) { End(co); continue; }
                if (co.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && Ready(co)) Advance(co);
            }
        }

        static bool Ready(Coroutine co) => co.wait switch
        {
            Coroutine c => c.done,
            AsyncOperation a => a.isDone,
            WaitForSeconds _ => Time.frameCount > co.frame && Time.time >= co.until,
            _ => Time.frameCount > co.frame,
        };

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (!timers.Contains(t) || t.at > Time.time) continue;
                timers.Remove(t);
                if (!t.owner) continue;
                MethodInfo m = Method(t.owner.GetType(), t.name);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called.");
                else Call(t.owner, m, null);
            }
        }

        // Destruction.
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                Kill(g);
                g.transform.SetParent(null, false);
            }
            else if (o is Component c)
            {
                End(c);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // OnDisable, then OnDestroy for a behaviour that has woken.
        static void End(Component c)
        {
            Disable(c);
            if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
        }

        static void Kill(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) End(c);
            foreach (Transform t in g.transform) Kill(t.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
        }

        static void Sweep()
        {
            objects.RemoveAll(g => g.destroyed);
            comps.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyRoots(Func<GameObject, bool> which)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.prefab && which(g)) DestroyNow(g);
            Sweep();
        }

        // Scenes.
        internal static void Load(string name)
        {
            pending = null;
            DestroyRoots(g => g.scene != null);
            activeScene = name;
            loaded.Clear();
            loaded.Add(name);
            Build(scenes[name]);
            int index = sceneNames.IndexOf(name);
            foreach (Component c in comps.ToArray())
                if (c is MonoBehaviour m && m.live) Send(m, "OnLevelWasLoaded", index);
            try { SceneManager.Loaded(name); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            DestroyRoots(g => true);
            routines.Clear(); timers.Clear(); doomed.Clear(); loads.Clear();
            scenes.Clear(); sceneNames.Clear(); loaded.Clear();
            pending = null;
            activeScene = "";
        }

        // Serialized fields: public or [SerializeField], not readonly/[NonSerialized], of a type the engine saves.
        static FieldInfo[] Fields(Type t)
        {
            if (fields.TryGetValue(t, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                list.AddRange(k.GetFields(Declared).Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField))) &&
                    !x.IsInitOnly && !x.IsDefined(typeof(NonSerializedAttribute)) && Saved(x.FieldType)));
            return fields[t] = list.ToArray();
        }

        /// <summary>
        /// Every value type passes, even a struct without [Serializable], and so does every array
        /// or List, including multidimensional, jagged or nested ones, all of which Unity's
        /// serializer leaves out.
        /// </summary>
        static bool Saved(Type t) => t.IsValueType || t == typeof(string) || t.IsArray || IsList(t) || typeof(Object).IsAssignableFrom(t) || Custom(t);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool Custom(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        static object New(Type t) => t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static void InitFields(object o, int depth)
        {
            if (depth > 10) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : IsList(t) || Custom(t) ? New(t) : null;
                    if (v != null) f.SetValue(o, v);
                }
                if (v != null && Custom(t)) InitFields(v, depth + 1);
            }
        }

        // Instantiate: copies the hierarchy, then the serialized fields with references into it remapped.
        internal static Object Clone(Object original, bool posed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject)
            {
                var so = (Object)New(original.GetType());
                so.name = original.name + "(Clone)";
                map[original] = so;
                CopyFields(original, so, map, 0);
                return so;
            }
            GameObject src = original as GameObject ?? ((Component)original).go, g;
            if (!posed) { position = src.transform.position; rotation = src.transform.rotation; }
            defer++;
            try
            {
                g = CopyTree(src, map);
                g.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                g.transform.position = position;
                g.transform.rotation = rotation;
            }
            finally { defer--; }
            g.RefreshTree();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            if (src.transform is RectTransform) g.Add(typeof(RectTransform), false);
            map[src] = g;
            foreach (Component c in src.components) map[c] = c is Transform ? g.transform : g.Add(c.GetType(), false);
            foreach (Transform child in src.transform) CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            if (v == null || depth > 10) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < r.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)New(t);
                foreach (object x in (IList)v) r.Add(Copy(x, map, depth + 1));
                return r;
            }
            if (!Custom(t)) return v;
            object n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}

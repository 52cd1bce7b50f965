// Stand-in for the Unity engine (no rendering): GameObject (components, one renderer each, activation, tag and layer, finding).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        internal string scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            prefab = Runtime.prefabMode > 0;
            scene = Runtime.activeScene;
            Runtime.objects.Add(this);
            transform = (Transform)Add(typeof(Transform), false);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is accepted as a layer here, unlike Unity, which allows only 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InPrefab => prefab || transform.parent != null && transform.parent.gameObject.InPrefab;
        internal bool InScene => !destroyed && activeInHierarchy && !InPrefab;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (Component c in components.ToArray())
                if (c is Behaviour b) Runtime.Refresh(b);
            foreach (Transform child in transform) child.gameObject.RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T), true);

        internal Component Add(Type t, bool require)
        {
            if (t == typeof(RectTransform)) return transform as RectTransform ?? transform.ToRect();
            if (typeof(Renderer).IsAssignableFrom(t) && GetComponent(typeof(Renderer)) != null)
            {
                Debug.LogError("Can't add component '" + t.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            if (require)
                foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                    if (!r.type.IsAbstract && GetComponent(r.type) == null) Add(r.type, true);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            Runtime.comps.Add(c);
            Runtime.InitFields(c, 0);
            if (c is Behaviour b) Runtime.Refresh(b);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform) child.gameObject.Collect(found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        public static GameObject Find(string name) => Runtime.objects.FirstOrDefault(g => g.name == name && g.InScene);
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Runtime.objects.Where(g => g.tag == tag && g.InScene).ToArray();
    }
}

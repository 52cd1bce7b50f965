// Stand-in for the Unity engine (no rendering): Object (null rule, Instantiate, Destroy, Find) and ScriptableObject.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other) || other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Clone(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Runtime.Clone(original, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Runtime.doomed.Add((obj, Time.time + t)); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g) g.transform.root.gameObject.scene = null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Runtime.Find(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => Runtime.Find(type).FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable message is sent to the new instance here, unlike Unity, where
            // CreateInstance calls both.
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Runtime.InitFields(so, 0);
            return so;
        }
    }
}

// Stand-in for the Unity engine (no rendering): Resources, a table the host fills.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> table = new Dictionary<string, Object>();

        public static Object Load(string path) => table.TryGetValue(path, out Object o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}

// Stand-in for the Unity engine (no rendering): PlayerPrefs, kept in a text file (type, key, value per line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static Dictionary<string, object> Data => data ?? Load();

        internal static Dictionary<string, object> Load()
        {
            data = new Dictionary<string, object>();
            string path = EngineHost.PlayerPrefsPath;
            if (!File.Exists(path)) return data;
            foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
            {
                string v = Uri.UnescapeDataString(p[2]);
                data[Uri.UnescapeDataString(p[1])] = p[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
                    : p[0] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
            return data;
        }

        public static void Save()
        {
            string path = Path.GetFullPath(EngineHost.PlayerPrefsPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, Data.Select(kv => (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" +
                Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            // The file is written on every set, whereas Unity keeps changes in memory until Save
            // or a normal quit.
            Save();
        }

        static T Get<T>(string key, T defaultValue) => Data.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key) => Get(key, 0f);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
    }
}

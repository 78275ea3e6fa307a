// Stand-in for the Unity engine: PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        // Each key keeps the type it was set with, as in Unity: GetInt on a string key gives the default.
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                string path = FilePath;
                if (prefs == null || loadedFrom != path)
                {
                    prefs = Load(path);
                    loadedFrom = path;
                }
                return prefs;
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            if (!File.Exists(path)) return d;
            JsonData root = JsonMapper.ToObject(File.ReadAllText(path));
            foreach (string type in new[] { "int", "float", "string" })
            {
                if (!root.Keys.Contains(type)) continue;
                JsonData group = root[type];
                foreach (string key in group.Keys)
                {
                    JsonData v = group[key];
                    if (type == "string") d[key] = (string)v;
                    else if (type == "int") d[key] = v.IsLong ? (int)(long)v : (int)v;
                    else d[key] = (float)(v.IsDouble ? (double)v : v.IsLong ? (long)v : (int)v);
                }
            }
            return d;
        }

        public static void Save()
        {
            Dictionary<string, object> d = Prefs;
            JsonWriter w = new JsonWriter();
            w.WriteObjectStart();
            foreach (string type in new[] { "int", "float", "string" })
            {
                w.WritePropertyName(type);
                w.WriteObjectStart();
                foreach (KeyValuePair<string, object> kv in d)
                {
                    if (kv.Value is int && type == "int") { w.WritePropertyName(kv.Key); w.Write((int)kv.Value); }
                    else if (kv.Value is float && type == "float") { w.WritePropertyName(kv.Key); w.Write(double.Parse(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); }
                    else if (kv.Value is string && type == "string") { w.WritePropertyName(kv.Key); w.Write((string)kv.Value); }
                }
                w.WriteObjectEnd();
            }
            w.WriteObjectEnd();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, w.ToString());
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            // Each change writes the whole file at once, unlike Unity, which keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }
}

// Stand-in for the Unity engine: PlayerPrefs, small saved settings kept in a file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private static bool s_Loaded;

        private static string FilePath
        {
            get { return Path.Combine(EngineLoop.SaveFolder, "PlayerPrefs.txt"); }
        }

        internal static void Reload()
        {
            s_Values.Clear();
            s_Loaded = true;
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                if (f.Length != 3)
                {
                    continue;
                }
                string key = Unescape(f[1]);
                string value = Unescape(f[2]);
                if (f[0] == "i")
                {
                    s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (f[0] == "f")
                {
                    s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    s_Values[key] = value;
                }
            }
        }

        private static void EnsureLoaded()
        {
            if (!s_Loaded)
            {
                Reload();
            }
        }

        public static void Save()
        {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(EngineLoop.SaveFolder);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        private static void Set(string key, object value)
        {
            EnsureLoaded();
            s_Values[key] = value;
            // Every SetInt, SetFloat and SetString (and DeleteKey and DeleteAll below) writes the
            // whole file at once here; Unity keeps the change in memory until Save is called or
            // the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        // A value stored as another type reads as the default.
        private static T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            object v;
            return s_Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            if (s_Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            s_Values.Clear();
            Save();
        }
    }
}

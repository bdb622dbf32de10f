// Stands in for UnityEngine.PlayerPrefs: typed key/value pairs persisted to <persistentDataPath>/playerprefs.txt,
// written on every change, reloaded by EngineHost.Reset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string s_File;

        static PlayerPrefs() => Load();

        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteAll() { s_Values.Clear(); Save(); }

        static void Set(string key, object value)
        {
            s_Values[key] = value;
            // Every change is written to disk at once, unlike Unity, which keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllLines(s_File, s_Values.Select(kv =>
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                return type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(text);
            }));
        }

        /// <summary>Reads the file of the current StandIns.Settings.DataFolder (EngineHost.Reset calls it).</summary>
        internal static void Load()
        {
            s_Values.Clear();
            s_File = Path.Combine(StandIns.Settings.DataFolder, "playerprefs.txt");
            if (!File.Exists(s_File)) return;
            foreach (string line in File.ReadAllLines(s_File))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]), text = Uri.UnescapeDataString(p[2]);
                s_Values[key] = p[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                    : p[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
            }
        }
    }
}

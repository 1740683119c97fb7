// Stands in for Unity's engine core: PlayerPrefs, in memory, read from and saved to <persistentDataPath>/PlayerPrefs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        // One entry a line: kind (i, s), key and value, tab-separated, with \\, \t and \n escaped.
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        prefs[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return prefs;
            }
        }

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(e =>
            (e.Value is int ? "i" : "s") + "\t" + Escape(e.Key) + "\t"
            + Escape(Convert.ToString(e.Value, CultureInfo.InvariantCulture))));

        internal static void Clear() => prefs = new Dictionary<string, object>();

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
    }
}

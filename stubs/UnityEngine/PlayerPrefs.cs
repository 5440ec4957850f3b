// Stand-in for UnityEngine.PlayerPrefs (plain engine stand-in): int/string values kept in
// memory and in "playerprefs.txt" under Application.persistentDataPath, one escaped line per key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values exist here; Unity's SetFloat, GetFloat and DeleteAll have no
    /// counterpart in this stub.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values go to this file in the persistent data folder, one tab-separated line per key;
        /// Unity keeps PlayerPrefs elsewhere (the registry on Windows, a preferences plist on
        /// macOS), not under persistentDataPath.
        /// </summary>
        const string FileName = "playerprefs.txt";

        static readonly object gate = new object();
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFolder;

        #region Set / Get
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                EnsureLoaded();
                return values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                EnsureLoaded();
                if (values.Remove(key)) Write();
            }
        }

        /// <summary>Writes every value to the file (each Set already does).</summary>
        public static void Save()
        {
            lock (gate)
            {
                EnsureLoaded();
                Write();
            }
        }

        /// <summary>
        /// Unity keeps a change in memory until Save or a normal quit; here it is on disk as soon
        /// as this returns, so a change survives even if the process dies.
        /// </summary>
        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                EnsureLoaded();
                values[key] = value;
                Write();
            }
        }

        /// <summary>A key stored with another type reads as the default, as in Unity.</summary>
        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                EnsureLoaded();
                return key != null && values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
            }
        }
        #endregion

        #region File
        static string FilePath(string folder) { return Path.Combine(folder, FileName); }

        /// <summary>Loads the file of the current persistentDataPath on first use and whenever that folder changed.</summary>
        static void EnsureLoaded()
        {
            string folder = Application.persistentDataPath;
            if (folder == loadedFolder) return;
            loadedFolder = folder;
            values.Clear();
            string path = FilePath(folder);
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[0]);
                string text = Unescape(parts[2]);
                switch (parts[1])
                {
                    case "int":
                        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[key] = i;
                        break;
                    case "string":
                        values[key] = text;
                        break;
                }
            }
        }

        /// <summary>Writes all values to a temporary file and moves it over the old one.</summary>
        static void Write()
        {
            var text = new StringBuilder();
            foreach (var pair in values)
            {
                string type, value;
                switch (pair.Value)
                {
                    case int i: type = "int"; value = i.ToString(CultureInfo.InvariantCulture); break;
                    default: type = "string"; value = (string)pair.Value; break;
                }
                text.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            string path = FilePath(loadedFolder);
            string temp = path + ".tmp";
            Directory.CreateDirectory(loadedFolder);
            File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
            File.Move(temp, path, true);
        }

        static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
                char next = s[++i];
                sb.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
            }
            return sb.ToString();
        }
        #endregion
    }
}

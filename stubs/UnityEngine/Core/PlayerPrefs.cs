// Stand-in for UnityEngine.PlayerPrefs (not Unity's code): written from the project's calls.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Kept in prefs.txt in Application.persistentDataPath, one "int|float TAB key TAB value" line each; written at
    /// each Set, read again when the folder changes. A value read with the other type's getter gives the default.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        private static Dictionary<string, object> Values
        {
            get
            {
                // Unity keeps prefs in a platform store such as the registry or a plist, not in a
                // file under persistentDataPath.
                string path = Path.Combine(Application.persistentDataPath, "prefs.txt");
                if (path != loadedFrom)
                {
                    Load(path);
                }
                return values;
            }
        }

        private static void Load(string path)
        {
            loadedFrom = path;
            values.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                if (parts[0] == "int" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                {
                    values[parts[1]] = i;
                }
                else if (parts[0] == "float" && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                {
                    values[parts[1]] = f;
                }
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> entry in values)
            {
                string type = entry.Value is int ? "int" : "float";
                lines.Add(type + "\t" + entry.Key + "\t" + System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
            }
            // The whole file is rewritten at every Set, whereas Unity writes to disk on
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllLines(loadedFrom, lines);
        }

        private static object Get(string key)
        {
            return Values.TryGetValue(key, out object value) ? value : null;
        }

        /// <summary>Forgets what was read, so the next access reads the file again.</summary>
        internal static void Forget()
        {
            loadedFrom = null;
        }

        public static bool HasKey(string key)
        {
            return Get(key) != null;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key) is int value ? value : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key) is float value ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }
    }
}

// Stand-in for the Unity engine: saved preferences, kept in a plain text file (a "key<TAB>value" line each).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string file;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>The file the values are read from and saved to; PlayerPrefs.txt in the working folder unless set.</summary>
        public static string path
        {
            get => file;
            set
            {
                file = value;
                values.Clear();
                if (!File.Exists(file)) return;
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Split('\t', 2);
                    if (parts.Length == 2) values[parts[0]] = parts[1];
                }
            }
        }

        static PlayerPrefs() => path = "PlayerPrefs.txt";

        public static int GetInt(string key, int defaultValue) =>
            values.TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;

        public static string GetString(string key, string defaultValue) =>
            values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            values[key] = value;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(file, lines);
        }
    }
}

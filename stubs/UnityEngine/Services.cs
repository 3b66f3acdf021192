// Stand-in for the Unity engine: small static services (Debug, Application, Screen, PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Prints each message as one line on the console; the host may set Enabled to false to silence it.
    public static class Debug
    {
        public static bool Enabled = true;

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        private static void Write(string prefix, object message)
        {
            if (!Enabled)
            {
                return;
            }
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Application
    {
        // The host may point this at another folder.
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    // Integer preferences kept as "key=value" lines in playerprefs.txt under Application.persistentDataPath.
    // The file is read on first use and again whenever persistentDataPath changes; each SetInt writes it.
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";

        private static Dictionary<string, int> values;
        private static string loadedPath;

        public static int GetInt(string key)
        {
            int value;
            return Values().TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            Save();
        }

        private static void Save()
        {
            Dictionary<string, int> current = Values();
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, int> pair in current)
            {
                text.Append(pair.Key).Append('=').Append(pair.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
            }
            Directory.CreateDirectory(loadedPath);
            File.WriteAllText(Path.Combine(loadedPath, FileName), text.ToString());
        }

        private static Dictionary<string, int> Values()
        {
            string path = Application.persistentDataPath;
            if (values != null && loadedPath == path)
            {
                return values;
            }
            values = new Dictionary<string, int>();
            loadedPath = path;
            string file = Path.Combine(path, FileName);
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int split = line.LastIndexOf('=');
                    int value;
                    if (split > 0 && int.TryParse(line.Substring(split + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        values[line.Substring(0, split)] = value;
                    }
                }
            }
            return values;
        }
    }
}

// Part of the Unity engine stand-in: PlayerPrefs stored in the file EngineHost.PlayerPrefsPath, and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Kept in the same file, invisible to the PlayerPrefs calls.
        const string DeviceIdKey = "__deviceUniqueIdentifier";

        // key -> [type ("int", "float", "string"), value]; written to the file on each change.
        static Dictionary<string, string[]> entries = new Dictionary<string, string[]>();
        static string loadedPath;

        static Dictionary<string, string[]> Entries
        {
            get
            {
                if (loadedPath != EngineHost.PlayerPrefsPath)
                {
                    Reload();
                }
                return entries;
            }
        }

        internal static void Reload()
        {
            loadedPath = EngineHost.PlayerPrefsPath;
            entries = new Dictionary<string, string[]>();
            if (File.Exists(loadedPath))
            {
                entries = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(loadedPath)) ?? entries;
            }
        }

        static void Write()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(loadedPath, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Set(string key, string type, string value)
        {
            Entries[key] = new[] { type, value };
            // Unity keeps changes in memory until PlayerPrefs.Save or a normal quit, but here
            // every set reaches the file at once.
            Write();
        }

        static string Get(string key, string type)
        {
            string[] entry;
            if (key != DeviceIdKey && Entries.TryGetValue(key, out entry) && entry[0] == type)
            {
                return entry[1];
            }
            return null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, "int");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string value = Get(key, "float");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? "");
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        internal static string DeviceId()
        {
            string[] entry;
            if (!Entries.TryGetValue(DeviceIdKey, out entry))
            {
                // A new prefs file gets a new random identifier, while Unity derives
                // deviceUniqueIdentifier from the device itself, not from saved preferences.
                entry = new[] { "string", Guid.NewGuid().ToString("N") };
                entries[DeviceIdKey] = entry;
                Write();
            }
            return entry[1];
        }
    }

    public static class SystemInfo
    {
        // Stable per PlayerPrefs file.
        public static string deviceUniqueIdentifier
        {
            get { return PlayerPrefs.DeviceId(); }
        }
    }
}

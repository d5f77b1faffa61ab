// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in a JSON file (environment variable BHP_PREFS, else
// ./PlayerPrefs.json), loaded on first use and written on Save, on a change of file and when the process ends
// (also by an unhandled exception), so progress survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, object> prefs;
        static bool dirty;

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Flush();
        }

        public static string FilePath => path ?? (path = Path.GetFullPath(Environment.GetEnvironmentVariable("BHP_PREFS") ?? "PlayerPrefs.json"));

        // Points the store at another file (read on next use), e.g. a fresh one for a test.
        public static void UseFile(string file)
        {
            Flush();
            path = Path.GetFullPath(file);
            prefs = null;
        }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JToken> p in JsonConvert.DeserializeObject<JObject>(File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }))
                        {
                            prefs[p.Key] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                                : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                        }
                    }
                }
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            dirty = true;
        }

        public static void Save() => Flush();

        static void Flush()
        {
            if (!dirty || prefs == null)
            {
                return;
            }
            dirty = false;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
            File.Move(temp, FilePath, true);
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            dirty |= Prefs.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => Prefs.TryGetValue(key, out object v) && v is float f ? f : 0f;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }
}

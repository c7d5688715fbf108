// Stand-in for Unity's PlayerPrefs: a key/value store kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Values are loaded from the file on first use; Save() writes them (a flat JSON object: ints, floats, strings).</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> values;

        private static string FilePath => string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, FileName);

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (path != null && File.Exists(path))
                    {
                        foreach (JProperty property in JObject.Parse(File.ReadAllText(path)).Properties())
                        {
                            switch (property.Value.Type)
                            {
                                case JTokenType.Integer: values[property.Name] = (int)property.Value; break;
                                case JTokenType.Float: values[property.Name] = (float)property.Value; break;
                                case JTokenType.String: values[property.Name] = (string)property.Value; break;
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            string path = FilePath;
            if (path == null)
            {
                return;
            }
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                json[pair.Key] = pair.Value is float f ? new JValue((double)f) : new JValue(pair.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json.ToString(Formatting.Indented));
        }

        /// <summary>Drops the cache; the next use reads the file again.</summary>
        internal static void Reset()
        {
            values = null;
        }
    }
}

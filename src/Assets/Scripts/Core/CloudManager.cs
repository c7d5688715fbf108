using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Integers kept in the player's cloud save (Play Games saved data). The saved game is one JSON object of
/// key → int, kept on the device in PlayerPrefs under CLOUD_DATA_KEY; Save writes it to disk.
/// </summary>
public static class CloudManager
{
    public const string CLOUD_DATA_KEY = "cloud_saved_game";
    public const int NO_VALUE = -1;

    private static Dictionary<string, int> values;
    private static string loadedJson;

    /// <summary>
    /// Opens the saved game once the player is signed in: loads its values.
    /// </summary>
    public static void Initialize()
    {
        loadedJson = null;
        values = Values;
    }

    /// <summary>
    /// The saved value of key, or -1 when the saved game has none.
    /// </summary>
    public static int GetInt(string key)
    {
        int value;
        return Values.TryGetValue(key, out value) ? value : NO_VALUE;
    }

    public static void SetInt(string key, int value, bool saveNow = false)
    {
        Dictionary<string, int> current = Values;
        current[key] = value;
        loadedJson = JsonConvert.SerializeObject(current);
        PlayerPrefs.SetString(CLOUD_DATA_KEY, loadedJson);
        if (saveNow)
        {
            Save();
        }
    }

    /// <summary>
    /// Writes the saved game to disk.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The saved game's values, read again whenever the stored JSON is not the one last read or written.
    /// </summary>
    private static Dictionary<string, int> Values
    {
        get
        {
            string json = PlayerPrefs.GetString(CLOUD_DATA_KEY, string.Empty);
            if (values == null || json != loadedJson)
            {
                values = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
                values = values ?? new Dictionary<string, int>();
                loadedJson = json;
            }
            return values;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, loaded from the strings file Data/Localisation.json (one JSON object of key → English text).
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
    #region Constants

    public const string STRINGS_FILE = "Localisation.json";

    #endregion Constants

    #region Private Fields

    private Dictionary<string, string> texts;
    private readonly HashSet<string> reportedMissingKeys = new HashSet<string>();

    #endregion Private Fields

    #region Properties

    private Dictionary<string, string> Texts
    {
        get
        {
            if (texts == null)
            {
                texts = LoadTexts();
            }
            return texts;
        }
    }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// The text of key; the key itself when the strings file has no text for it.
    /// </summary>
    public string GetTextByKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        string text;
        if (Texts.TryGetValue(key, out text))
        {
            return text;
        }

        if (reportedMissingKeys.Add(key))
        {
            Debug.LogWarning("LocalisationManager: no text for key " + key);
        }
        return key;
    }

    /// <summary>
    /// The text of key, or the key itself when there is no text or no LocalisationManager.
    /// </summary>
    public static string LocalizedStringOrSource(string key)
    {
        LocalisationManager manager = InstanceIfExist;
        if (manager == null)
        {
            return key;
        }
        return manager.GetTextByKey(key);
    }

    #endregion Public Methods

    #region Private Methods

    private static Dictionary<string, string> LoadTexts()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Data", STRINGS_FILE);
        if (!File.Exists(path))
        {
            Debug.LogError("LocalisationManager: missing strings file " + path);
            return new Dictionary<string, string>();
        }
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
    }

    #endregion Private Methods
}

using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// PlayerPrefs with bool and DateTime values. The trailing saveNow argument writes the prefs to disk at once.
/// </summary>
public static class CustomPlayerPrefs
{
    #region Int, Float, String

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value, bool saveNow = false)
    {
        PlayerPrefs.SetInt(key, value);
        SaveIf(saveNow);
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetFloat(string key, float value, bool saveNow = false)
    {
        PlayerPrefs.SetFloat(key, value);
        SaveIf(saveNow);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value, bool saveNow = false)
    {
        PlayerPrefs.SetString(key, value);
        SaveIf(saveNow);
    }

    #endregion Int, Float, String

    #region Bool, DateTime

    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool value, bool saveNow = false)
    {
        SetInt(key, value ? 1 : 0, saveNow);
    }

    public static DateTime GetDateTime(string key, DateTime defaultValue)
    {
        long binary;
        if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
        {
            return DateTime.FromBinary(binary);
        }
        return defaultValue;
    }

    public static void SetDateTime(string key, DateTime value, bool saveNow = false)
    {
        SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture), saveNow);
    }

    #endregion Bool, DateTime

    private static void SaveIf(bool saveNow)
    {
        if (saveNow)
        {
            PlayerPrefs.Save();
        }
    }
}

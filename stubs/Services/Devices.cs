// Stand-in for the device plug-ins the game calls by name: AndroidPlugin (Java bridge: share, install date), LocalNotification,
// RateUsWrapper and PreciseLocale. Each outside effect prints one line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// Calls into the game's Android Java classes.
public class AndroidPlugin
{
    private const string SHARING_MANAGER = "com.veltano.android.SharingManager";
    private const string CUSTOM_APPLICATION = "com.veltano.android.CustomApplication";

    public static AndroidPlugin Instance { get; } = new AndroidPlugin();

    public void CallStatic(string className, string methodName, params object[] args)
    {
        if (className == SHARING_MANAGER && methodName == "ShareImage")
        {
            Share((string)args[0], (byte[])args[1]);
            return;
        }
        throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);
    }

    public T CallStatic<T>(string className, string methodName, params object[] args)
    {
        if (className == CUSTOM_APPLICATION && methodName == "getInstallDate")
        {
            return (T)Convert.ChangeType(InstallDate(), typeof(T));
        }
        throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);
    }

    // The share sheet: the text and the picture are written to the cache's share folder.
    private static void Share(string text, byte[] image)
    {
        string folder = Path.Combine(Application.temporaryCachePath, "share");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "share.txt"), text ?? string.Empty);
        string imagePath = Path.Combine(folder, "share.png");
        File.WriteAllBytes(imagePath, image ?? new byte[0]);
        Console.WriteLine("[share] " + text + " (image " + (image != null ? image.Length : 0) + " bytes, " + imagePath + ")");
    }

    // Seconds since 1970 at which the app was installed: when its data folder was made.
    private static long InstallDate()
    {
        DateTime created = Directory.GetCreationTimeUtc(Application.persistentDataPath);
        return (long)(created - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}

// The device's notification scheduler.
public static class LocalNotification
{
    private static readonly List<int> scheduled = new List<int>();

    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        scheduled.Remove(id);
        scheduled.Add(id);
        Console.WriteLine("[notification] #" + id + " at " + DateTime.Now.AddMilliseconds(delayMs).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ": " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        if (scheduled.Remove(id))
        {
            Console.WriteLine("[notification] #" + id + " cancelled");
        }
    }
}

// Opens the game's page in the store so the player can rate it.
public static class RateUsWrapper
{
    private const string PACKAGE_NAME = "com.veltano.jellycopter";

    public static void RateUs()
    {
        Application.OpenURL(Application.platform == RuntimePlatform.Android
            ? "market://details?id=" + PACKAGE_NAME
            : "https://play.google.com/store/apps/details?id=" + PACKAGE_NAME);
    }
}

// The device's region, as its settings give it.
public static class PreciseLocale
{
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}

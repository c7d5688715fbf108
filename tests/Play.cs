using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game through the host, as `dotnet run --project example` does, and types its commands.</summary>
public static class Play
{
    /// <summary>A new install (fresh data folder) with the given prefs stored ("key=value"), booted to the start screen.</summary>
    public static void Boot(params string[] prefs)
    {
        Boot(true, prefs);
    }

    /// <summary>The same, with the device online or offline.</summary>
    public static void Boot(bool online, params string[] prefs)
    {
        NewProcess(online);
        Host.Reset();
        string data = Path.Combine(Path.GetTempPath(), "jellycopter-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = data;
        foreach (string pref in prefs)
        {
            string[] pair = pref.Split('=', 2);
            Program.Run("prefs set " + pair[0] + " " + pair[1]);
        }
        Host.Reset();
        Program.Boot(data);
        Program.Wait(2f);
    }

    /// <summary>What a fresh start of the app has: the game's static state as first loaded.</summary>
    private static void NewProcess(bool online)
    {
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(ShopManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        typeof(PickupChunkPrefabLink).GetField("pickupCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 3);
        // no video reward handler of an earlier boot's screens
        typeof(AdColony.Ads).GetField("OnRewardGranted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(IronSourceEvents).GetField("onRewardedVideoAdRewardedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        TutorialManager.isOff = TutorialManager.isOver = false;
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public static string Run(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string command in commands)
            {
                Program.Run(command);
            }
        });
    }

    /// <summary>What the action printed.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Prefs past the onboarding: regular missions, the skip button, level 5.</summary>
    public static readonly string[] PastOnboarding =
    {
        "onboarding_save=1", "onboarding_expired=1", "onboarding_count=7", "checkmissionvalue=9", "level=5", "total_experience-key=200"
    };

    public static Character Copter
    {
        get { return SingletonMonoBehaviour<LevelManager>.Instance.Character; }
    }

    public static GameState State
    {
        get { return SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState; }
    }

    public static StatisticsManager Stats
    {
        get { return SingletonMonoBehaviour<StatisticsManager>.Instance; }
    }
}

// Stand-in for the ad SDKs: AdColony, ironSource (IronSource, IronSourceEvents, IronSourcePlacement) and the maker's MediationWrapper.
// A video is available while the device is online; showing one prints an "[ads] …" line and the reward event fires when the frame ends.
using System;
using UnityEngine;

namespace AdColony
{
    public class Ads
    {
        public static event Action<string, bool, string, int> OnRewardGranted;

        internal static void GrantReward(string zoneId, string rewardName, int amount)
        {
            OnRewardGranted?.Invoke(zoneId, true, rewardName, amount);
        }
    }
}

// The maker's mediation layer; it plays AdColony's rewarded zone.
public static class MediationWrapper
{
    private const string ZONE_ID = "rewarded";
    private const string REWARD_NAME = "reward";

    public static bool IsVideoAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void ShowVideo()
    {
        if (!IsVideoAvailable())
        {
            Console.WriteLine("[ads] mediation: no video available");
            return;
        }
        Console.WriteLine("[ads] mediation: playing rewarded video (AdColony zone " + ZONE_ID + ")");
        NextFrame.Run(() => AdColony.Ads.GrantReward(ZONE_ID, REWARD_NAME, 1));
    }

    public static void RemoveOnVideoEndedEventHandler(Action<string, bool, string, int> handler)
    {
        AdColony.Ads.OnRewardGranted -= handler;
    }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    private bool interstitialLoaded;

    private static bool Online
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public bool isRewardedVideoAvailable()
    {
        return Online;
    }

    public void showRewardedVideo()
    {
        if (!Online)
        {
            Console.WriteLine("[ads] ironSource: no rewarded video available");
            return;
        }
        Console.WriteLine("[ads] ironSource: playing rewarded video");
        NextFrame.Run(() => IronSourceEvents.RewardedVideoEnded(new IronSourcePlacement()));
    }

    public void loadInterstitial()
    {
        interstitialLoaded = Online;
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded && Online;
    }

    public void showInterstitial()
    {
        if (!isInterstitialReady())
        {
            Console.WriteLine("[ads] ironSource: no interstitial loaded");
            return;
        }
        interstitialLoaded = false;
        Console.WriteLine("[ads] ironSource: showing interstitial");
    }
}

public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void RewardedVideoEnded(IronSourcePlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

// The placement whose video was watched; the game reads nothing of it.
public class IronSourcePlacement
{
}

// Runs an action once, when the current frame of the host's loop ends (used by the service stand-ins for their asynchronous answers).
internal static class NextFrame
{
    public static void Run(Action action)
    {
        Action once = null;
        once = () =>
        {
            Host.FrameEnded -= once;
            action();
        };
        Host.FrameEnded += once;
    }
}

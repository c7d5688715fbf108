using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Reports each rewarded video watched to analytics under the type its caller set
/// (AnalyticsVideoType, e.g. "video.freetry") just before showing it.
/// </summary>
public class AdvertisingManager : SingletonMonoBehaviour<AdvertisingManager>
{
    #region Properties

    public string AnalyticsVideoType { get; set; }

    #endregion

    #region Methods

    private void OnEnable()
    {
        AdColony.Ads.OnRewardGranted += Ads_OnRewardGranted;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSource_OnRewarded;
    }

    private void OnDisable()
    {
        AdColony.Ads.OnRewardGranted -= Ads_OnRewardGranted;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSource_OnRewarded;
    }

    private void Ads_OnRewardGranted(string zoneId, bool success, string name, int amount)
    {
        if (success)
        {
            ReportVideo();
        }
    }

    private void IronSource_OnRewarded(IronSourcePlacement placement)
    {
        ReportVideo();
    }

    private void ReportVideo()
    {
        if (string.IsNullOrEmpty(AnalyticsVideoType))
        {
            return;
        }
        Analytics.CustomEvent(AnalyticsVideoType, new Dictionary<string, object>
        {
            { "SumMinutesInGame", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameTime.TotalMinutes }
        });
        AnalyticsVideoType = null;
    }

    #endregion
}

/// <summary>
/// Turns the ads off for good once the no-ads product is bought.
/// </summary>
public static class NoAdsManager
{
    public static void NoAds()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.NoAds = true;
    }
}

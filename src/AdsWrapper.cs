/// <summary>
/// Stands in for the rewarded-ad provider, which is not in this build: there is never an ad to
/// show, so ad features stay off.
/// </summary>
public static class AdsWrapper
{
    public static void DebugEnableDetailedLog()
    {

    }

    public static void DebugShowAdsStatus()
    {

    }

    public static bool FeatureAvailable()
    {
        return false;
    }

    public static bool IsReadyRewarded()
    {
        return false;
    }

    /// <summary>
    /// Does nothing: there is no ad. Callers check IsReadyRewarded first.
    /// </summary>
    public static void ShowAdRewarded()
    {

    }
}

/// <summary>
/// Publisher logo shown on the loading screen. FeatureSet never sets one, so it reads None, the
/// default value.
/// </summary>
public enum DistributionChannelLogo
{
    None = 0,
}

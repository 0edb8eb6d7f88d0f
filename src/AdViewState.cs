/// <summary>
/// Progress of a rewarded ad and of its reward check.
/// </summary>
public enum AdViewState
{
    Idle,
    AdProviderSuccess,
    AdProviderFailed,
    App42Succces,
    App42Exception,
}

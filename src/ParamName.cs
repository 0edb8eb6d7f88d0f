/// <summary>
/// Analytics parameter names, always used through ToString().
/// </summary>
public enum ParamName
{
    stepName,
    qualityIndex,
    osName,
    productName,
    purchaseFailedReason,
    adReward,
    iapReward,
    signInMethod,
    signInResult,
    timerValidationType,
}

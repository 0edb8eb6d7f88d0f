/// <summary>
/// Censoring setting, stored as its int.
/// </summary>
public enum CensoringType
{
    CENSOR_OFF = 0,
    CENSOR_ON = 1,
}

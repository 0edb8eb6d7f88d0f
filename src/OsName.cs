/// <summary>
/// Operating system name sent to the backend and analytics.
/// </summary>
public enum OsName
{
    osWin,
}

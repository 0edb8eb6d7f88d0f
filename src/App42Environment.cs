/// <summary>
/// Backend environment the App42 wrapper talks to.
/// </summary>
public enum App42Environment
{
    Shared,
}

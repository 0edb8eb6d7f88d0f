/// <summary>
/// State of a FaderManager fade.
/// </summary>
public enum FadeState
{
    Transparent,
    Opaque,
    Busy,
}

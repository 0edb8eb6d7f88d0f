/// <summary>
/// What the player was doing when the ad view opened.
/// </summary>
public enum PlayerAdViewPreludeActionType
{
    None,
    FastForward,
    Rewind,
}

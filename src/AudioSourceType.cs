/// <summary>
/// Kind of sound an AudioSourcePlayer plays.
/// </summary>
public enum AudioSourceType
{
    MusicScore,
    MusicEvent,
    Sfx,
}

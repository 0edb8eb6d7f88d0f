/// <summary>
/// Life of an AudioSourcePlayer: playing, fading out, then done. The name is spelled this way at
/// every use.
/// </summary>
public enum AudioSoureState
{
    Playing,
    Killing,
    Wasted,
}

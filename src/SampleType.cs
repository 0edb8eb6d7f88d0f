/// <summary>
/// Kind of recovered sample a sample node carries.
/// </summary>
public enum SampleType
{
    Image,
    NpcComm,
    Sound,
    Video,
}

/// <summary>
/// Who speaks a line. The bio and secret-start meta commands give the speaker as this int, and the
/// message views pick the portrait by it, so the numbers are fixed.
/// </summary>
public enum NpcType
{
    Bones = 0,
    Chase = 1,
    Sarge = 2,
    Savvy = 3,
    System = 4,
    // A sample's system line (its text starts with "sample").
    SystemLeft = 5,
    Unknown = 6,
}

/// <summary>
/// Graphics quality levels, numbered from 0 so that the value indexes per-quality arrays
/// (WireframeCircle). Index 0 is the lowest (SaveTrigger keeps less history there); the rest rise
/// in the order the effect checks suggest. The lower-case name is the Unity quality level name.
/// </summary>
public enum QualityIndexType
{
    Minimal = 0,
    Low = 1,
    Safe = 2,
    Standard = 3,
    Mid = 4,
    High = 5,
    Ultra = 6,
}

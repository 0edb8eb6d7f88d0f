/// <summary>
/// Story timer lengths, from the meta field of a timer node. The int value indexes the entries of
/// timers.json (StoryTimersBalance), so the order here is the order of the file's entries.
/// </summary>
public enum TimerType
{
    NA = 0,
    XS = 1,
    S = 2,
    M = 3,
    L = 4,
    XL = 5,
    XXL = 6,
}

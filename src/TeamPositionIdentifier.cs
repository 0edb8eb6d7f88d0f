/// <summary>
/// Where the team is on the sonar map. It is cast from the story's base region number and indexes
/// BaseViewManager's per-position arrays, which hold three entries (0 to 2); only the first has a
/// name in the code.
/// </summary>
public enum TeamPositionIdentifier
{
    NORTH = 0,
}

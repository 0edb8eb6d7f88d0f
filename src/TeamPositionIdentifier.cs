/// <summary>
/// Where the team is on the sonar map. It is cast from the story's base region number and indexes
/// BaseViewManager's per-position arrays, which hold three entries (0 to 2). Only NORTH is named
/// in the code; the other two are named after where their team positions lie from it on the map
/// (lower and to the left, lower and to the right).
/// </summary>
public enum TeamPositionIdentifier
{
    NORTH = 0,
    SOUTHWEST = 1,
    SOUTHEAST = 2,
}

/// <summary>
/// Whether a node goes on, ends the game, or wins it.
/// </summary>
public enum GameStatusType
{
    Active,
    GameOver,
    GameWin,
    NA,
}

/// <summary>
/// Node kinds read from the story files (StoryNode.StringToStoryNodeType). Chat is a spoken line;
/// the Meta kinds come from "[kind;...]" commands.
/// </summary>
public enum StoryNodeType
{
    Undefined,
    Chat,

    MetaAlarm,
    MetaBio,
    MetaCorrupted,
    MetaDelay,
    MetaFreeRewind,
    MetaGameOver,
    MetaGameWin,
    MetaMoodTrack,
    MetaPlayTrack,
    MetaRewind,
    MetaSample,
    MetaSecretEnd,
    MetaSecretStart,
    MetaShowBase,
    MetaShowDescent,
    MetaTimer,
}

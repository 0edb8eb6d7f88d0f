// The builders of "SceneLoading" and "SceneBriefing".
public static partial class Scenes
{
    private static void BuildLoading()
    {
    }

    private static void BuildBriefing()
    {
    }
}

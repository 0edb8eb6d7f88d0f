// The builders of "SceneLoadingSatlink" and "SceneMain".
public static partial class Scenes
{
    private static void BuildLoadingSatlink()
    {
    }

    private static void BuildMain()
    {
    }
}

// Stand-in for UnityEngine.SceneManagement: a load is done at the end of the frame by the builder
// that the host registered for the scene's name (Player.RegisterScene). Own code.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Player.pendingScene = sceneName;
            Player.pendingSceneOperation = null;
        }

        // The scene is ready at once (progress 0.9) and loads at the end of the frame in which
        // allowSceneActivation is true.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.progress = 0.9f;
            op.sceneName = sceneName;
            op.allowSceneActivation = true;
            return op;
        }
    }
}

/*
 * Checks the intro timing by sampling alpha values after fixed waits. The developer logo fades in,
 * holds and fades out, then the splash shows and fades out, and only then is SceneLoading loaded.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void IntroFadesTheLogosAndTheSplashThenLoadsSceneLoading()
    {
        using (Play play = new Play())
        {
            CanvasGroup developer = Play.Find<CanvasGroup>("LogoDeveloper");
            CanvasGroup splash = Play.Find<CanvasGroup>("GameSplash");
            play.Run("wait 2");
            // Two seconds in, the logo is partway through its fade, so only a range is asserted.
            Assert.InRange(developer.alpha, 0.1f, 0.9f);
            play.Run("wait 2");
            Assert.Equal(1.0f, developer.alpha);
            play.Run("wait 6");
            Assert.Equal(0.0f, developer.alpha);
            Assert.Equal(1.0f, splash.alpha);
            // Ten seconds in, the splash is fully shown and the first scene is still loaded.
            Assert.Equal(Scenes.First, Player.SceneName);
            string printed = play.Run("wait 6");
            Assert.Equal(0.0f, splash.alpha);
            // The whole output of the last wait must be exactly one scene line.
            Assert.Equal("scene: SceneLoading\n", printed.Replace("\r", ""));
        }
    }
}

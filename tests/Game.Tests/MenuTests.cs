/*
 * Starts at the satlink loader and checks the main menu and its quit path: Back asks first, No
 * closes the question without writing a save, and Yes ends the session and writes the saves file
 * in the test's data folder.
 */
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SatlinkLoadsTheMenuWhoseBackButtonAsksBeforeSavingAndQuitting()
    {
        using (Play play = new Play())
        {
            string saves = Path.Combine(play.Data, "zarya1_saves.json");
            SceneManager.LoadScene("SceneLoadingSatlink");
            Assert.Contains("scene: SceneLoadingSatlink", play.Run("wait 0.1"));
            string menu = play.Run("wait 8", "screen");
            Assert.Contains("scene: SceneMain", menu);
            Assert.Contains("button: ButtonIncomingTransmission:", menu);
            Assert.Equal(FadeState.Transparent, Play.Find<FaderManager>("Fader").GetFaderState());

            Assert.Contains("button: ButtonYes", play.Run("click ButtonBack", "screen"));
            Assert.DoesNotContain("ButtonYes", play.Run("click ButtonNo", "screen"));
            // Neither reaching the menu nor declining has written the save.
            Assert.False(File.Exists(saves));

            play.Run("click ButtonBack", "click ButtonYes", "wait 1");
            Assert.True(play.Session.Ended);
            Assert.True(File.Exists(saves));
        }
    }
}

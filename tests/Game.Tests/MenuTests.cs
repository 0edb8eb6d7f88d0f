using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SatlinkLoadsTheMenuWhoseBackButtonAsksBeforeSavingAndQuitting()
    {
        using (Play play = new Play())
        {
            SceneManager.LoadScene("SceneLoadingSatlink");
            play.Run("wait 0.1");
            string printed = play.Run("wait 10", "screen");
            System.Console.WriteLine(printed);
            Assert.Contains("scene: SceneMain", printed);
            Assert.Contains("button: ButtonIncomingTransmission:", printed);

            Assert.Contains("button: ButtonYes", play.Run("click ButtonBack", "screen"));
            Assert.DoesNotContain("ButtonYes", play.Run("click ButtonNo", "screen"));

            play.Run("click ButtonBack", "click ButtonYes", "wait 1");
            Assert.True(play.Session.Ended);
            Assert.NotEmpty(Directory.GetFiles(play.Data, "*", SearchOption.AllDirectories));
        }
    }
}

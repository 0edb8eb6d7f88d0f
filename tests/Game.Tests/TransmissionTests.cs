/*
 * Enters the transmission from the main menu and uses timed waits and screen dumps to check the
 * chat. It covers message order, the branch a choice leads to, the system line's end image,
 * holding the story while scrolled back, and restoring the history from the menu or after a
 * restart.
 */
using UnityEngine.UI;
using Xunit;

public class TransmissionTests
{
    /// <summary>
    /// Returns the printed output of the click, which callers can ignore.
    /// </summary>
    private static string ToTransmission(Play play)
    {
        play.EnterMain();
        return play.Run("click ButtonIncomingTransmission");
    }

    [Fact]
    public void MessagesArriveInOrderAndTheChosenBranchFollowsWithItsFlag()
    {
        using (Play play = new Play())
        {
            ToTransmission(play);
            Assert.Contains("text: NpcText: Base, this is Sarge. We have landed.", play.Run("wait 2", "screen"));

            string choice = play.Run("wait 12", "screen");
            // The "\n" requires the name line to be followed directly by its text line. The full
            // dump is passed as the failure message.
            Assert.True(choice.IndexOf("text: NpcName: Chase\ntext: NpcText: Tracks ahead.") >= 0, choice);
            Assert.True(choice.IndexOf("Tracks ahead.") < choice.IndexOf("text: NpcName: Sarge\ntext: NpcText: Follow the tracks or stay at the lander?"));
            Assert.Contains("button: ChoiceTrapezoidText1(Clone): Follow the tracks.", choice);
            Assert.Contains("button: ChoiceSquaredText1(Clone): Stay at the lander.", choice);

            // Choices are clicked by their visible text.
            string after = play.Run("click Follow the tracks.", "wait 10", "screen");
            Assert.Contains("text: ChoiceText: Follow the tracks.", after);
            Assert.Contains("text: NpcText: Following them. We found a cave.", after);
            Assert.Contains("text: NpcText: The cave goes deep.", after);
            Assert.DoesNotContain("Staying put.", after);
            Assert.DoesNotContain("We never saw that cave.", after);
            Assert.DoesNotContain("button: ChoiceSquaredText1(Clone): Stay at the lander.", after);
        }
    }

    [Fact]
    public void TheSystemLineShowsItsEndImageOnceTyped()
    {
        using (Play play = new Play())
        {
            ToTransmission(play);
            string line = "text: SystemText: SIGNAL STRENGTH 40%";
            // Polls the screen every half second, at most 60 times, so it gives up after about 30
            // seconds; the next assertion then fails.
            for (int i = 0; i < 60 && !play.Run("screen").Contains(line); i++)
            {
                play.Run("wait 0.5");
            }
            Assert.Contains(line, play.Run("screen"));
            Image end = Play.Find<CommSystemManager>("CommSystem1(Clone)").postTypeAnimation;
            Assert.True(end.gameObject.activeSelf);
            Assert.Equal(1.0f, end.color.a);
        }
    }

    [Fact]
    public void ScrolledBackTheFirstLinesShowAgainAndTheStoryHoldsUntilContinue()
    {
        using (Play play = new Play())
        {
            ToTransmission(play);
            // Dragging the scroll to 1 brings the first lines back into view and shows
            // ButtonContinue.
            string back = play.Run("wait 14", "drag Scroll 1", "screen");
            Assert.Contains("text: NpcText: Base, this is Sarge. We have landed.", back);
            Assert.Contains("button: ButtonContinue:", back);
            // Continue returns to the latest lines, so the first line leaves the screen.
            Assert.DoesNotContain("Base, this is Sarge.", play.Run("click ButtonContinue", "wait 2", "screen"));

            // Scrolling back right after a choice holds the story, so ten seconds pass without the
            // next line.
            string held = play.Run("click Follow the tracks.", "drag Scroll 1", "wait 10", "screen");
            Assert.DoesNotContain("We found a cave.", held);
            Assert.Contains("text: NpcText: Following them. We found a cave.", play.Run("click ButtonContinue", "wait 10", "screen"));
        }
    }

    [Fact]
    public void BackInTheMenuOrAfterARestartTheHistoryIsShownAndTheStoryGoesOn()
    {
        using (Play play = new Play())
        {
            ToTransmission(play);
            play.Run("wait 14", "click Stay at the lander.", "wait 4");

            string menu = play.Run("click ButtonBack", "wait 2", "screen");
            Assert.Contains("button: ButtonIncomingTransmission:", menu);
            // The menu screen shows no chat text.
            Assert.DoesNotContain("NpcText", menu);

            string back = play.Run("click ButtonIncomingTransmission", "wait 2", "screen");
            Assert.Contains("text: ChoiceText: Stay at the lander.", back);
            Assert.Contains("text: NpcText: Staying put.", back);

            play.Restart();
            ToTransmission(play);
            // After the restart the saved history is rebuilt, including the stay branch and the
            // timer notice.
            string resumed = play.Run("wait 8", "screen");
            Assert.Contains("text: NpcText: Follow the tracks or stay at the lander?", resumed);
            Assert.Contains("text: ChoiceText: Stay at the lander.", resumed);
            Assert.Contains("text: NpcText: Staying put.", resumed);
            Assert.Contains("text: NpcText: We never saw that cave.", resumed);
            Assert.Contains("text: NoticeText: Savvy is fixing the antenna", resumed);
            // On the rebuilt history the system line's end image stays inactive.
            Assert.False(Play.Find<CommSystemManager>("CommSystem1(Clone)").postTypeAnimation.gameObject.activeSelf);
            Assert.DoesNotContain("button: ChoiceSquaredText1(Clone): Stay at the lander.", resumed);
            // The cave line must not appear, because that branch was never taken.
            Assert.DoesNotContain("The cave goes deep.", resumed);
        }
    }
}

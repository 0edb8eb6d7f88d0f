/*
 * Checks samples, the game over and rewinds by building a save at a chosen story node before
 * entering the transmission. ToTransmissionAt sets the node, the cave flag, the rewind points and
 * the received samples after the menu loads and before the click, so the story starts as if it had
 * been played up to that node. RewindPopupAtGameOver plays the last choice into the game over and
 * opens the rewind popup, and several tests go on from there. Assertions read the printed screen,
 * sprite names and the active save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SamplesTests
{
    // The menu, with the save as the story leaves it on reaching nodeId along the tracks: the
    // rewind points, the flag and the samples met before it; then the transmission.
    private static void ToTransmissionAt(Play play, string nodeId, string[] rewindPoints, params int[] samples)
    {
        play.EnterMain();
        Save.Active.nodeId = nodeId;
        Save.Active.AddFlags(new List<string> { "cave" });
        foreach (string point in rewindPoints)
        {
            Save.Active.AddRewindPoint(point);
        }
        foreach (int sample in samples)
        {
            Save.Active.AddReceivedSample(sample);
        }
        play.Run("click ButtonIncomingTransmission");
    }

    /// <summary>
    /// The popup numbers these points 1/2 and 2/2; the second is where rewind1 resumes.
    /// </summary>
    private static readonly string[] BothPoints = { "rewindstart", "rewind1" };

    // At the last choice: the game over, then the rewind popup through the ending's rewind choice.
    private static string RewindPopupAtGameOver(Play play)
    {
        ToTransmissionAt(play, "choice2", BothPoints, 1);
        // Eight seconds to reach the choice, then 4 s for the game over before its rewind choice
        // is clicked.
        play.Run("wait 8", "click Go deeper.", "wait 4");
        return play.Run("click ChoiceTrapezoidRewind1(Clone)", "wait 1", "screen");
    }

    private static string Row(int row)
    {
        return Strings.Instance.GetString(row);
    }

    [Fact]
    public void ASampleIsDecodedViewedReconstructedAndArchived()
    {
        using (Play play = new Play())
        {
            // No sample is passed in: reaching sample1 records sample 1 by itself, as the list
            // check below shows.
            ToTransmissionAt(play, "sample1", new[] { "rewindstart" });
            string alarm = play.Run("wait 6", "screen");
            Assert.Contains("text: SystemText: " + Row(174), alarm);
            Assert.Contains("button: ButtonProceed: " + Row(40), alarm);
            // The archive button is absent now and present after the sample has been viewed.
            Assert.DoesNotContain("ButtonArchive", alarm);
            Assert.Equal(new List<int> { 1 }, Save.Active.GetReceivedSamplesList());

            string view = play.Run("click ButtonProceed", "wait 1", "screen");
            Assert.Contains("text: InfoText: /data/samples/img_01.pix", view);
            Assert.Contains("text: Progress: ", view);
            Assert.Equal("sampleimage01@SD", Play.Find<Image>("SampleImageSD").sprite.name);
            // The view opens 0.6 s after Proceed and completes 13.3 to 13.7 s later, so at 1 +
            // 13.5 = 14.5 s the completion text is up, past the latest finish at 14.3 s.
            Assert.Contains("text: ReconstructComplete:", play.Run("wait 13.5", "screen"));

            // A mouse key press leaves the view; 2 s later the archive button and a tutorial
            // message show, and OK sets bit 0.
            string back = play.Run("wait 1", "key mouse", "wait 2", "screen");
            Assert.Contains("button: ButtonArchive:", back);
            Assert.Contains("text: Message: " + Row(35), back);
            Assert.DoesNotContain(Row(35), play.Run("click ButtonOk", "wait 1", "screen"));
            Assert.True(Save.Active.IsTutBitSet(0));
        }
    }

    // The view opens 0.6 s after Proceed and completes the reconstruction 13.3 to 13.7 s later; the
    // prompt waits 2.25 s, shows for a second (its text set as it goes), hides for half a second
    // and shows with its text: from 18.05 to 18.65 s after Proceed, however long that took.
    [Fact]
    public void AfterTheReconstructionThePromptAsksToTapToContinue()
    {
        using (Play play = new Play())
        {
            ToTransmissionAt(play, "sample1", new[] { "rewindstart" });
            play.Run("wait 6", "click ButtonProceed");
            // 18.35 s is the middle of the 18.05 to 18.65 s window, 0.3 s from each edge.
            Assert.Contains("text: Text: " + Strings.Instance.GetString("taptocontinue"), play.Run("wait 18.35", "screen"));
        }
    }

    [Fact]
    public void TheArchiveShowsTheSamplesNewestFirstAndGoesBack()
    {
        using (Play play = new Play())
        {
            // With samples 1 and 2 received, the archive holds two and opens on the newest; Next
            // steps to the older one and Previous back.
            ToTransmissionAt(play, "choice2", BothPoints, 1, 2);
            string newest = play.Run("wait 3", "click ButtonArchive", "wait 4.5", "screen");
            Assert.Contains("text: Counter: 2/2", newest);
            Assert.Contains("text: InfoText: /data/samples/img_02.pix", newest);
            Assert.DoesNotContain("NpcText", newest);

            string older = play.Run("click ButtonNext", "wait 2", "screen");
            Assert.Contains("text: Counter: 1/2", older);
            Assert.Contains("text: InfoText: /data/samples/img_01.pix", older);
            Assert.Contains("text: Counter: 2/2", play.Run("click ButtonPrevious", "wait 2", "screen"));

            string back = play.Run("click ButtonArchiveBack", "wait 2", "screen");
            Assert.Contains("text: NpcText: Last chance. Climb out or go deeper?", back);
            Assert.Contains("button: ButtonArchive:", back);
        }
    }

    [Fact]
    public void TheGameOverLeadsToItsDebriefingAndBackToTheRewindButton()
    {
        using (Play play = new Play())
        {
            ToTransmissionAt(play, "choice2", BothPoints, 1);
            string over = play.Run("wait 8", "click Go deeper.", "wait 4", "screen");
            Assert.Contains("text: Text: [SIGNAL LOST.]", over);
            // No rewind button shows while the game over plays; it appears only after the
            // debriefing is erased.
            Assert.DoesNotContain("RewindButton", over);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "alldead_ending");

            // The prompt blinks once the fade is done.
            Assert.Contains("text: Text: " + Row(42), play.Run("wait 12", "screen", "wait 0.6", "screen"));
            string debriefing = play.Run("click ButtonProceed", "wait 5", "screen");
            Assert.Contains("text: Text: " + Strings.Instance.GetString("sdebriefing2"), debriefing);
            Assert.Contains("button: ButtonErase: " + Row(47), debriefing);

            // Erasing the debriefing returns with the rewind button and its tutorial message, and
            // OK sets bit 2.
            string back = play.Run("click ButtonErase", "wait 6", "screen");
            Assert.Contains("button: RewindButton: " + Row(44), back);
            Assert.Contains("text: Message: " + Row(38), back);
            play.Run("click ButtonOk", "wait 1");
            Assert.True(Save.Active.IsTutBitSet(2));
        }
    }

    [Fact]
    public void RewindingToTheDescentResumesThereWithWhatCameBeforeIt()
    {
        using (Play play = new Play())
        {
            // The popup opens on the latest point, 2/2, and Previous steps to 1/2.
            Assert.Contains("text: Description:  2/2 The descent", RewindPopupAtGameOver(play));
            Assert.Equal("rewindthumb1@SD", Play.Find<Image>("Thumbnail").sprite.name);
            Assert.Contains("text: Description:  1/2 Landing", play.Run("click ButtonPrevious", "screen"));
            Assert.Equal("rewindthumb0@SD", Play.Find<Image>("Thumbnail").sprite.name);

            // Next returns to 2/2 before Go, so the rewind goes through the satlink loader to
            // rewind1, with the flag and sample 1 still in the save.
            Assert.Contains("scene: SceneLoadingSatlink", play.Run("click ButtonNext", "click ButtonGo", "wait 12"));
            Assert.Equal("rewind1", Save.Active.nodeId);
            Assert.True(Save.Active.IfCondition(new List<string> { "cave" }));
            Assert.Equal(new List<int> { 1 }, Save.Active.GetReceivedSamplesList());

            string resumed = play.Run("wait 10", "click ButtonIncomingTransmission", "wait 4", "click ButtonOk", "wait 4", "screen");
            Assert.Contains("text: NpcText: Last chance. Climb out or go deeper?", resumed);
            Assert.Contains("button: ChoiceTrapezoidText1(Clone): Climb out.", resumed);
            Assert.DoesNotContain("SIGNAL LOST", resumed);
        }
    }

    [Fact]
    public void RewindingKeepsTheHistoryUpToThePointWithItsLastLine()
    {
        using (Play play = new Play())
        {
            ToTransmissionAt(play, "samplenote", new[] { "rewindstart" });
            // Plays from samplenote in 3 s steps, at most 30 times or 90 s, until the story
            // reaches choice2.
            for (int i = 0; i < 30 && Save.Active.nodeId != "choice2"; i++)
            {
                play.Run("wait 3");
            }
            play.Run("wait 8", "click Go deeper.", "wait 4", "click ChoiceTrapezoidRewind1(Clone)", "wait 1", "click ButtonGo", "wait 12");

            Assert.Equal("rewind1", Save.Active.nodeId);
            // Both histories are cut back to samplenote and bio1, the nodes met before the rewind
            // point.
            Assert.Equal(new[] { "samplenote", "bio1" }, Save.Active.commListHistory.Select(h => h.nodeId));
            Assert.Equal(new[] { "samplenote", "bio1" }, Save.Active.commListHistoryFull.Select(h => h.nodeId));
        }
    }

    [Fact]
    public void RewindingToTheFirstPointRestartsWithNothingGathered()
    {
        using (Play play = new Play())
        {
            RewindPopupAtGameOver(play);
            // Previous from 2/2 picks the first point, which reloads through SceneLoading rather
            // than the satlink loader and clears the node id, the flag, the samples and even the
            // discovered points.
            Assert.Contains("scene: SceneLoading\n", play.Run("click ButtonPrevious", "click ButtonGo", "wait 12"));
            Assert.Equal("", Save.Active.nodeId);
            Assert.False(Save.Active.IfCondition(new List<string> { "cave" }));
            Assert.Equal(0, Save.Active.GetReceivedSampleCount());
            Assert.False(Save.Active.RewindPointDiscovered("rewindstart"));
        }
    }

    [Theory]
    [InlineData(false, "key mouse")]
    [InlineData(true, "key Skip")]
    public void AfterARewindDialogueAlreadySeenIsSkippedByAClickOrTheControllersSkip(bool controller, string skip)
    {
        // The controller flag selects the skip input: the mouse key without a controller, the Skip
        // key with one.
        using (Play play = new Play(null, controller))
        {
            RewindPopupAtGameOver(play);
            // 22 s covers the loader and the menu; the prelude slider is then polled in 0.05 s
            // steps, up to 40 times or 2 s, until it starts moving.
            play.Run("click ButtonGo", "wait 22", "click ButtonIncomingTransmission", "wait 0.6");
            Slider prelude = Play.Find<Slider>("PreludeSlider");
            for (int i = 0; i < 40 && prelude.value == 0.0f; i++)
            {
                play.Run("wait 0.05");
            }
            // A skip needs 0.15 s of the typing run; the prelude lasts 0.5 s at least.
            Assert.DoesNotContain("NpcText", play.Run("wait 0.2", "screen"));
            // The skipped line fades in after a sixth of a second.
            Assert.Contains("text: NpcText: Last chance. Climb out or go deeper?", play.Run(skip, "wait 0.3", "screen"));

            // After the skip a tutorial message shows, and OK sets bit 3.
            Assert.Contains("text: Message: " + Row(36), play.Run("wait 1", "screen"));
            play.Run("click ButtonOk", "wait 1");
            Assert.True(Save.Active.IsTutBitSet(3));
        }
    }
}

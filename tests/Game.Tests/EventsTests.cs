/*
 * Drives the transmission story through Play sessions and checks what the screen prints, the
 * active save and components found by name. Enter opens the main menu, can override the save's
 * node id, and then presses the transmission button, so each test starts the story at the node it
 * needs. The timer tests share one sequence: ToTimer plays in game time until the save reports a
 * spawned timer, and WaitForTimer then sleeps in real time until that timer fires. Restart keeps
 * the same data folder, so the save, with its timer and tutorial bits, carries over into the next
 * session.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventsTests
{
    // The menu, then the transmission; a later node is started from by the save's node id, as the
    // game writes it when it reaches that node.
    private static string Enter(Play play, string nodeId = null)
    {
        play.EnterMain();
        if (nodeId != null)
        {
            // Assigned after EnterMain has reached the menu and before the click, so the
            // transmission starts from this node; with null, the save's own node id stands.
            Save.Active.nodeId = nodeId;
        }
        return play.Run("click ButtonIncomingTransmission");
    }

    // Plays up to the story's timer and stops as soon as it is spawned, so that the wall clock,
    // which runs on while game time is waited out far faster, has not yet reached its fire date.
    private static void ToTimer(Play play)
    {
        Enter(play);
        // After 14 s of the opening, the choice is picked by its caption; the timer spawns some
        // time after that.
        play.Run("wait 14", "click Follow the tracks.");
        // Polls in 0.25 s steps at most 240 times, so up to 60 s of game time; stopping on the
        // first step that shows the timer leaves as much wall-clock time as possible before the
        // fire date.
        for (int i = 0; i < 240 && !Save.Active.TimerSpawned(); i++)
        {
            play.Run("wait 0.25");
        }
        Assert.True(Save.Active.TimerSpawned());
    }

    // The story's timer fires by the wall clock: lets real time reach its fire date.
    private static void WaitForTimer()
    {
        // Thirty real seconds at most, checked every 20 ms. The loop also ends when no timer is
        // spawned, and the assert then passes too: it fails only if a spawned timer still has not
        // fired by the deadline.
        DateTime deadline = DateTime.Now.AddSeconds(30);
        while (Save.Active.TimerSpawned() && !Save.Active.TimerFired() && DateTime.Now < deadline)
        {
            Thread.Sleep(20);
        }
        Assert.False(Save.Active.TimerSpawned() && !Save.Active.TimerFired());
    }

    private static TransmissionViewManager Transmission()
    {
        return Play.Find<TransmissionViewManager>("TransmissionViewManager");
    }

    [Fact]
    public void TheTimerShowsItsNoticeAndTutorialOnceAndTheStoryStepsOnWhenItFires()
    {
        using (Play play = new Play())
        {
            ToTimer(play);
            string waiting = play.Run("wait 1.2", "screen");
            Assert.Contains("text: NoticeText: Savvy is fixing the antenna", waiting);
            // Only the tens digit of the seconds is matched, so ETA ~00:00:0 holds for any
            // remaining time from 0 to 9 s.
            Assert.Contains("text: EtaText:  ETA ~00:00:0", waiting);
            Assert.Contains("button: StatusUpdateButton:", waiting);
            Assert.Contains("button: FastForwardButton:", waiting);
            Assert.Contains("button: ChoiceSquaredText1(Clone): Take your time.", waiting);
            Assert.Contains("text: Message: " + Strings.Instance.GetString(37), waiting);
            // Showing the tutorial sets bit 1 in the save; the restart test below expects no
            // message after that.
            Assert.True(Save.Active.IsTutBitSet(1));

            Assert.DoesNotContain("text: Message: ", play.Run("click ButtonOk", "screen"));
            // The timer is still running after the dismissal: more than 0.01 s is left, and no
            // more than the full fire time of an XS timer.
            Assert.InRange(Save.Active.GetTimerRemainingTime(), 0.01f, StoryTimersBalance.Instance.GetTimerFireTime(TimerType.XS));

            WaitForTimer();
            // The alarm blinks, half a second on and half off.
            string after = play.Run("wait 2", "screen", "wait 0.5", "screen");
            Assert.DoesNotContain("NoticeText", after);
            Assert.DoesNotContain("Take your time.", after);
            Assert.Contains("text: AlarmText: OXYGEN LEAK", after);
            Assert.False(Save.Active.TimerSpawned());
        }
    }

    [Fact]
    public void AStatusUpdateSendsTheOptionAndTheSpeakerAnswersThenTheWaitGoesOn()
    {
        using (Play play = new Play())
        {
            ToTimer(play);
            play.Run("wait 1.2", "click ButtonOk");
            // A status update posts the waiting option as the player's line and removes its
            // button; 2.5 s later the answer arrives and the notice and the same option return, so
            // the wait goes on.
            string reply = play.Run("click StatusUpdateButton", "wait 1.2", "screen");
            Assert.Contains("text: ChoiceText: Take your time.", reply);
            Assert.DoesNotContain("button: ChoiceSquaredText1(Clone)", reply);

            string again = play.Run("wait 2.5", "screen");
            Assert.Contains("text: NpcText: Fixing the antenna. Give me time.", again);
            Assert.Contains("text: NoticeText: Savvy is fixing the antenna", again);
            Assert.Contains("button: ChoiceSquaredText1(Clone): Take your time.", again);
        }
    }

    [Fact]
    public void ARunningTimerOutlivesARestartAndAFastForwardOfMoreThanHalfAMinuteShowsItsEffect()
    {
        using (Play play = new Play())
        {
            ToTimer(play);
            play.Run("wait 1.2", "click ButtonOk");
            // Captured before the restart to check that the new session keeps this fire date, to
            // within a millisecond, rather than scheduling a new one.
            DateTime fireDate = Save.Active.currentTimer.GetFireDate();

            play.Restart();
            // Enter returns only the click's output, so the next screen is appended to search
            // both.
            string resumed = Enter(play) + play.Run("wait 3", "screen");
            Assert.Contains("text: NoticeText: Savvy is fixing the antenna", resumed);
            Assert.DoesNotContain("text: Message: ", resumed);
            Assert.InRange((Save.Active.currentTimer.GetFireDate() - fireDate).TotalMilliseconds, -1.0, 1.0);
            WaitForTimer();
            Assert.Contains("text: AlarmText: OXYGEN LEAK", play.Run("wait 3", "screen"));

            // A longer timer, as a node of a longer type spawns it, then a restart and a
            // fast-forward: the skipped time runs down on the notification and the story steps on.
            play.Restart();
            // A 60 s timer is spawned on node timer1 before the session enters the transmission;
            // Enter then sets the same node again after the menu loads.
            Save.Active.nodeId = "timer1";
            Save.Active.SpawnTimer(60);
            Enter(play, "timer1");
            // Five seconds after entering, 60 - 5 = 55 s remain, so the ETA shows 00:00:5 followed
            // by one more digit.
            Assert.Contains("text: EtaText:  ETA ~00:00:5", play.Run("wait 5", "screen"));
            string skipped = play.Run("click FastForwardButton", "wait 2.5", "screen");
            Assert.True(Transmission().fastForwardNotification.activeSelf);
            // The skipped span shows as 00:00:00 to 00:00:59; within 2.5 s the notice is gone and
            // the alarm is up, so the fast-forward ended the wait.
            Assert.Matches("text: fastForwardText: 00:00:[0-5][0-9]", skipped);
            Assert.DoesNotContain("NoticeText", skipped);
            Assert.Contains("text: AlarmText: OXYGEN LEAK", skipped);
            play.Run("wait 5");
            Assert.False(Transmission().fastForwardNotification.activeSelf);
        }
    }

    [Fact]
    public void TheTimersTutorialsSecondButtonClosesItAndFastForwards()
    {
        using (Play play = new Play())
        {
            ToTimer(play);
            Assert.Contains("button: ButtonAction:", play.Run("wait 1.2", "screen"));
            // The tutorial's second button both closes the message and fast-forwards: within 3 s
            // the notice is gone and the alarm shows.
            string after = play.Run("click ButtonAction", "wait 3", "screen");
            Assert.DoesNotContain("text: Message: ", after);
            Assert.DoesNotContain("NoticeText", after);
            Assert.Contains("text: AlarmText: OXYGEN LEAK", after);
        }
    }

    private static bool Playing(string clip)
    {
        // True if any player of the given clip name is in the Playing state; other players of the
        // same clip may be stopped.
        return UnityEngine.Object.FindObjectsOfType<AudioSourcePlayer>().Any(p => p.filename == clip && p.GetSourceState() == AudioSoureState.Playing);
    }

    [Fact]
    public void TheAlarmTheDelayTheMusicAndThePrivateChannelPlayInTurn()
    {
        using (Play play = new Play())
        {
            // Entering at node alarm1: at 1.5 s the alarm text shows, with the noise effect on,
            // the alarm clip playing and the delay animation active.
            Enter(play, "alarm1");
            CameraImageEffect noise = Play.Find<ImageEffectsSelector>("CommonViewCamera").GetNoiseAndGrainEffect();
            Assert.Contains("text: AlarmText: OXYGEN LEAK", play.Run("wait 1.5", "screen"));
            Assert.True(noise.enabled);
            Assert.True(Playing("interference_alarm"));
            Assert.True(Transmission().delayAnimation.gameObject.activeSelf);

            // At 5 s in, story1 has replaced story0 and mood2 plays; at 6 s the private channel is
            // open and the delay animation is hidden.
            play.Run("wait 3.5");
            Assert.True(Playing("story1"));
            Assert.False(Playing("story0"));
            Assert.True(Playing("mood2"));
            Assert.Contains("text: SystemText: [PRIVATE CHANNEL OPEN]", play.Run("wait 1", "screen"));
            Assert.False(Transmission().delayAnimation.gameObject.activeSelf);

            // At 10 s the channel is closed, the alarm and the noise are off and mood2 has
            // stopped, while the score mixer volume is back at its maximum and story1 goes on.
            string closed = play.Run("wait 4", "screen");
            Assert.Contains("text: NpcText: Private channel. Savvy is badly hurt.", closed);
            Assert.Contains("text: SystemText: [PRIVATE CHANNEL CLOSED]", closed);
            Assert.DoesNotContain("AlarmText", closed);
            Assert.False(noise.enabled);
            Assert.False(Playing("mood2"));
            float score;
            AudioManager.Instance.musicScoreMixerParent.audioMixer.GetFloat("MusicScoreVol", out score);
            Assert.Equal(BalanceHardcoded.BALANCE_MAX_VOL_VALUE, score);
            Assert.True(Playing("story1"));
        }
    }

    [Fact]
    public void TheBioTheDescentAndTheBaseHandTheStoryOn()
    {
        using (Play play = new Play())
        {
            Enter(play, "bio1");
            // Timeline from entering bio1: the bio at 2 s, the descent readouts at 5 s, hull
            // critical at 20 s, the bio again with the first operation at 25 s, the base at 34 s
            // and the last choice at 56 s.
            string bio = play.Run("wait 2", "screen");
            Assert.Contains("text: NpcName: Savvy\ntext: BioInfo: " + Strings.Instance.GetString(19), bio);
            Assert.True(Transmission().deathMood.gameObject.activeSelf);

            string descent = play.Run("wait 3", "screen");
            Assert.DoesNotContain("BioInfo", descent);
            Assert.Matches("text: AltimeterCurrentHeight: [0-9]+\ntext: Fuel: [0-9]+\ntext: Speed: [0-9]+\ntext: Distance: [0-9]+ m", descent);
            Assert.True(Playing("descent"));
            play.Run("wait 15");
            Assert.True(Play.Find<AnimatedHullManager>("Hull").hullCritical.gameObject.activeSelf);

            Assert.Contains("text: BioInfo: ", play.Run("wait 5", "screen"));
            Assert.True(Transmission().postDescentViewManager.operation1.activeSelf);

            string sonar = play.Run("wait 9", "screen");
            Assert.DoesNotContain("BioInfo", sonar);
            BaseViewManager view = Play.Find<BaseViewManager>("BaseViewManager");
            Assert.True(view.imageNpcIcon0.activeSelf && view.imageNpcIcon1.activeSelf && !view.imageNpcIcon2.activeSelf);
            Assert.False(view.unknownLifeform.activeSelf);
            Assert.True(Playing("sonar"));

            string after = play.Run("wait 22", "screen");
            Assert.Contains("text: NpcText: Last chance. Climb out or go deeper?", after);
            Assert.Contains("button: ChoiceTrapezoidText1(Clone): Climb out.", after);
        }
    }

    // A repeated hull-damage event leaves one flashing of the damaged overlay, and leaving the
    // descent stops it.
    [Fact]
    public void ARepeatedHullDamageStopsFlashingWhenTheDescentEnds()
    {
        using (Play play = new Play())
        {
            Enter(play, "bio1");
            // At 20 s in, the descent is under way, as the timeline above shows; the hull-damage
            // event is then fired once more by hand.
            play.Run("wait 20");
            Image damaged = Play.Find<AnimatedHullManager>("Hull").hullDamaged;
            EventManager.Instance.BroadcastEvent("OnHullDamaged");
            play.Run("wait 5");
            // By 25 s the descent has ended, so the overlay must be inactive with its alpha
            // frozen: four 0.05 s steps showing the same value mean that no flashing is still
            // running on it.
            Assert.False(damaged.gameObject.activeInHierarchy);
            float alpha = damaged.color.a;
            for (int i = 0; i < 4; i++)
            {
                play.Run("wait 0.05");
                Assert.Equal(alpha, damaged.color.a);
            }
        }
    }

    // The first operation after the descent carries words: its art follows the language that the
    // settings switch while it shows.
    [Fact]
    public void TheOperationsArtFollowsTheLanguageSwitchedInTheSettings()
    {
        using (Play play = new Play())
        {
            Enter(play, "bio1");
            // At 25 s the first operation shows, and the settings open over it without hiding it.
            play.Run("wait 25", "click ButtonSettings");
            Image operation = Transmission().postDescentViewManager.operation1.GetComponent<Image>();
            Assert.True(operation.gameObject.activeInHierarchy);
            // The first click switches the art to Russian and the second switches it back to
            // English.
            play.Run("click ButtonLanguage");
            Assert.Equal("operation1_Russian@SD", operation.sprite.name);
            play.Run("click ButtonLanguage");
            Assert.Equal("operation1_English@SD", operation.sprite.name);
        }
    }

    // Leaving the transmission while its camera changes relays puts the frame rate back, and the
    // skybox camera is hidden again past its yaw when the transmission shows once more.
    [Fact]
    public void LeavingDuringARelayChangeRestoresTheFrameRateAndTheSkyboxCamera()
    {
        using (Play play = new Play())
        {
            Enter(play);
            play.Run("wait 2");
            int fps = Application.targetFrameRate;
            // Waits up to 200 × 0.1 = 20 s of game time for the relay change's frame rate of 2;
            // the rate read at 2 s is the value to restore.
            for (int i = 0; i < 200 && Application.targetFrameRate != 2; i++)
            {
                play.Run("wait 0.1");
            }
            Assert.Equal(2, Application.targetFrameRate);
            play.Run("click ButtonBack", "wait 2");
            Assert.Equal(fps, Application.targetFrameRate);
            play.Run("click ButtonIncomingTransmission", "wait 2");
            Assert.False(Transmission().transmissionViewCamera.GetComponent<TransmissionViewCameraManager>().skyboxCamera.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheLinkSwitchesRelaysAsTheFirstPassesTheMoonsFarSide()
    {
        using (Play play = new Play())
        {
            Enter(play);
            // After 1 s the link uses lroc02; at 13 s it has switched to lroc03, and only that
            // manager is active.
            Assert.Contains("text: LogSatName: " + Strings.Instance.GetString("logsatnamelroc02"), play.Run("wait 1", "screen"));
            Assert.Contains("text: LogSatName: " + Strings.Instance.GetString("logsatnamelroc03"), play.Run("wait 12", "screen"));
            TransmissionViewManager tvm = Transmission();
            Assert.False(tvm.lroc02Manager.IsActive());
            Assert.True(tvm.lroc03Manager.IsActive());
            play.Run("wait 3");
            // At 16 s the camera's roll is 300 degrees, compared to one decimal place; at 43 s the
            // link is back on lroc02.
            Assert.Equal(300.0f, tvm.transmissionViewCamera.transform.localRotation.eulerAngles.z, 1);
            Assert.Contains("text: LogSatName: " + Strings.Instance.GetString("logsatnamelroc02"), play.Run("wait 27", "screen"));
            Assert.True(tvm.lroc02Manager.IsActive());
        }
    }
}

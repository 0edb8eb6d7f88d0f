/*
 * Drives the running game through a Play harness with scripted commands ("click", "drag", "key",
 * "wait", "screen"), then checks the screen dumps alongside singletons such as AudioManager,
 * SaveManager, Save.Persistent, Save.Active and EventSystem. Each test opens a Play in a using
 * block and calls EnterMain before issuing commands. Several tests call play.Restart() and then
 * read the same state again to show that a setting, slot index or tutorial bit is kept. A "screen"
 * dump lists lines of the form "kind: name: text", and the assertions match them as substrings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Reads the exposed parameter named by group plus "Vol" ("Music" gives "MusicVol") from the
    /// music mixer. The assertion fails the test if GetFloat finds no such parameter, so the
    /// returned value is never an unset default.
    /// </summary>
    private static float MixerVol(string group)
    {
        float value;
        Assert.True(AudioManager.Instance.musicMixerParent.audioMixer.GetFloat(group + "Vol", out value));
        return value;
    }

    [Fact]
    public void SettingsSwitchLanguageSpeedCensoringWindowAndVolumesAndOutliveARestart()
    {
        using (Play play = new Play())
        {
            play.EnterMain();
            // The value is taken before any click so that the check after the restart can expect
            // the flipped value 1 - censoring (0 becomes 1, 1 becomes 0).
            int censoring = SaveManager.Instance.censoring;
            string before = play.Run("click ButtonSettings", "screen");
            Assert.Contains("button: ButtonSettings: SETTINGS", before);
            Assert.Contains("text: LanguageLabel: LANGUAGE", before);

            // Each of the four settings buttons is clicked once. The expected labels are fetched
            // from Strings after the switch, so they are compared in the newly chosen language,
            // which is expected to be Russian.
            string after = play.Run("click ButtonLanguage", "click ButtonSpeed", "click ButtonCensoring", "click ButtonWindowMode", "screen");
            Assert.Contains("button: ButtonSettings: " + Strings.Instance.GetString(4), after);
            Assert.Contains("button: ButtonLanguage: " + Strings.Instance.GetString("language1"), after);
            Assert.Contains("button: ButtonSpeed: " + Strings.Instance.GetString("speed1"), after);
            Assert.Contains("button: ButtonWindowMode: " + Strings.Instance.GetString("windowmodewin"), after);
            Assert.Equal(LanguageType.Russian, Language.Instance.GetLanguageType());
            // Window mode is expected to leave a non-fullscreen screen that is 1280 pixels wide.
            Assert.False(Screen.fullScreen);
            Assert.Equal(1280, Screen.width);

            string closed = play.Run("drag SliderMusic 0.5", "drag SliderSfx 0.2", "click ButtonClose", "screen");
            Assert.Contains("button: ButtonIncomingTransmission: " + Strings.Instance.GetString(43), closed);
            float music = MixerVol("Music");
            // Worked value: the slider's 0.5 is raised to the power 0.3 (about 0.812), and that is
            // used as the fraction between BALANCE_MIN_VOL_VALUE and BALANCE_MAX_VOL_VALUE. The
            // comparison is exact, so the game must compute the same float expression.
            Assert.Equal(Mathf.Lerp(BalanceHardcoded.BALANCE_MIN_VOL_VALUE, BalanceHardcoded.BALANCE_MAX_VOL_VALUE, Mathf.Pow(0.5f, 0.3f)), music);

            play.Restart();
            // The two-second wait lets the restarted game load before anything is read back.
            play.Run("wait 2");
            Assert.Equal(LanguageType.Russian, Language.Instance.GetLanguageType());
            Assert.Equal(1, SaveManager.textSpeedIndex);
            Assert.Equal(1 - censoring, SaveManager.Instance.censoring);
            Assert.False(PopupSettingsManager.isFullscreen);
            Assert.False(Screen.fullScreen);
            // The saved volumes are the raw slider positions. The mixer value is compared with the
            // one measured before the restart, so the curve must be reapplied on load.
            Assert.Equal(0.5f, Save.Persistent.GetMusicVol());
            Assert.Equal(0.2f, Save.Persistent.GetSfxVol());
            Assert.Equal(music, MixerVol("Music"));
        }
    }

    // Censoring, on at first, puts the language's marker for a listed word in the story's lines.
    [Theory]
    [InlineData(new string[0], "Antenna is up. The signal is <color=#535353>[censored]<color=#000000>.")]
    [InlineData(new[] { "click ButtonCensoring" }, "Antenna is up. The signal is shit.")]
    [InlineData(new[] { "click ButtonLanguage" }, "Антенна стоит. Сигнал — <color=#535353>[нецензурно]<color=#000000>.")]
    public void CensoringHidesAListedWordOfTheStoryInEitherLanguage(string[] settings, string line)
    {
        // Each InlineData row runs its settings clicks inside the popup. The empty array keeps the
        // defaults, where censoring is on.
        using (Play play = new Play())
        {
            play.EnterMain();
            play.Run("click ButtonSettings");
            play.Run(settings);
            // The six-second wait gives the story time to show its line. The expected text
            // includes the color tags wrapped around the language's marker.
            Assert.Contains("text: NpcText: " + line, play.Run("click ButtonClose", "click ButtonIncomingTransmission", "wait 6", "screen"));
        }
    }

    [Fact]
    public void SwitchingToANewSlotAsksThenReloadsIntoItsBriefingAndStays()
    {
        using (Play play = new Play())
        {
            play.EnterMain();
            // Picking another slot first shows a confirmation message.
            Assert.Contains("text: Message: " + Strings.Instance.GetString(24), play.Run("click ButtonSaves", "click Slot2", "screen"));
            // Answering no leaves the slots popup open, and the active index stays 0.
            Assert.Contains("button: Slot2:", play.Run("click ButtonNo", "screen"));
            Assert.Equal(0, Save.Persistent.GetActiveSaveIndex());

            string printed = play.Run("click Slot2", "click ButtonYes", "wait 8");
            // Carriage returns are stripped so that the "\n" in the expected scene line matches on
            // any line ending.
            Assert.Contains("scene: SceneLoading\n", printed.Replace("\r", ""));
            Assert.Contains("scene: SceneBriefing", printed);
            Assert.Equal(1, Save.Persistent.GetActiveSaveIndex());

            play.Restart();
            // The newly selected index is expected to survive the restart.
            Assert.Equal(1, Save.Persistent.GetActiveSaveIndex());
        }
    }

    [Fact]
    public void ResettingTheSlotClearsItsProgressAndReloadsIntoTheBriefing()
    {
        using (Play play = new Play())
        {
            play.EnterMain();
            // Progress is set directly on the active slot so that the reset has something to
            // clear.
            Save.Active.briefingCompleted = 1;
            Save.Active.nodeId = "somewhere";
            Assert.Contains("text: Message: " + Strings.Instance.GetString(25), play.Run("click ButtonSaves", "click ButtonReset1", "screen"));
            Assert.Contains("scene: SceneBriefing", play.Run("click ButtonYes", "wait 8"));

            play.Restart();
            Assert.False(Save.Active.BriefingCompleted());
            Assert.Equal("", Save.Active.nodeId);
        }
    }

    [Fact]
    public void TheSavesPopupShowsTheResetButtonOfTheSlotActiveWhenItOpens()
    {
        using (Play play = new Play())
        {
            play.EnterMain();
            // The reset button's name follows the slot number: index 0 shows ButtonReset1. After
            // SelectSave(1), only ButtonReset2 is shown, so index i shows ButtonReset(i+1).
            Assert.Contains("button: ButtonReset1:", play.Run("click ButtonSaves", "screen"));
            play.Run("click ButtonClose");

            Save.Persistent.SelectSave(1);
            string saves = play.Run("click ButtonSaves", "screen");
            Assert.Contains("button: ButtonReset2:", saves);
            Assert.DoesNotContain("ButtonReset1", saves);
        }
    }

    [Fact]
    public void ATutorialClosesWithItsButtonAndItsBitStaysWithTheSlot()
    {
        using (Play play = new Play())
        {
            CommonViewManager common = play.EnterMain();
            // Shown as the transmission view shows it, over the live common view.
            GameObject tutorial = Play.Find<MainViewManager>("MainViewManager").transmissionView.GetComponentInChildren<TransmissionViewManager>(true).popupTutorialArchive;
            tutorial.transform.SetParent(common.transform, false);
            // The semaphore is made red before showing the tutorial so that the later GreenLight
            // check shows that closing it turned the light back.
            TransmissionSemaphore.TurnRed();
            tutorial.SetActive(true);
            // The bit is set on the slot that is active now, which is index 0.
            Save.Active.SetTutBit(0);

            Assert.Contains("text: Message: " + Strings.Instance.GetString(35), play.Run("screen"));
            play.Run("click ButtonOk");
            Assert.False(tutorial.activeSelf);
            Assert.True(TransmissionSemaphore.GreenLight());

            play.Restart();
            Assert.True(Save.Active.IsTutBitSet(0));
            Save.Persistent.SelectSave(1);
            // After switching to slot 1 the bit reads clear, so it belongs to slot 0 alone.
            Assert.False(Save.Active.IsTutBitSet(0));
        }
    }

    [Fact]
    public void EscapeClosesAnOpenPopupAsksToExitOnTheMenuAndLeavesTheTransmission()
    {
        using (Play play = new Play())
        {
            CommonViewManager common = play.EnterMain();
            // On the main menu with nothing open, Escape shows the exit prompt.
            Assert.Contains("text: Message: " + Strings.Instance.GetString(7), play.Run("key Escape", "screen"));
            // ButtonNo dismisses the prompt. Escape pressed with Settings open must close that
            // popup and not prompt.
            play.Run("click ButtonNo", "click ButtonSettings", "key Escape");
            Assert.False(common.popupSettings.activeSelf);
            Assert.DoesNotContain("text: Message: " + Strings.Instance.GetString(7), play.Run("screen"));

            play.Run("click ButtonIncomingTransmission", "wait 4");
            Assert.DoesNotContain("ButtonIncomingTransmission", play.Run("screen"));
            // Inside the transmission, Escape leads back to the menu, where
            // ButtonIncomingTransmission is listed again.
            Assert.Contains("button: ButtonIncomingTransmission:", play.Run("key Escape", "wait 2", "screen"));
        }
    }

    // A level whose first object is missing clears the selection and leaves navigation free.
    [Fact]
    public void WithAControllerALevelWithoutAnObjectToSelectClearsTheSelection()
    {
        using (Play play = new Play(null, true))
        {
            play.EnterMain();
            // Null arguments stand for a level whose object to select is missing. The short wait
            // lets the event system process the change.
            EventSystemManager.Instance.AddSelectable(null, null);
            play.Run("wait 0.1");
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            Assert.True(EventSystem.current.sendNavigationEvents);
        }
    }

    /// <summary>
    /// Sends one key and returns the name of the newly selected object. If nothing is selected,
    /// this throws, which fails the test.
    /// </summary>
    private static string Selected(Play play, string key)
    {
        play.Run("key " + key);
        return EventSystem.current.currentSelectedGameObject.name;
    }

    [Fact]
    public void WithAControllerTheSelectionWalksTheMenusAndTheTransmissionsFooterAndSubmitClicksIt()
    {
        using (Play play = new Play(null, true))
        {
            CommonViewManager common = play.EnterMain();
            // Entering the menu selects ButtonIncomingTransmission first.
            Assert.Equal("ButtonIncomingTransmission", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal("ButtonBack", Selected(play, "Down"));
            Assert.Equal("ButtonSettings", Selected(play, "Right"));
            Assert.Equal("ButtonSaves", Selected(play, "Right"));
            // A second Right on ButtonSaves keeps it selected, so navigation stops at the end of
            // the footer and does not wrap.
            Assert.Equal("ButtonSaves", Selected(play, "Right"));
            Assert.Equal("ButtonSettings", Selected(play, "Left"));
            Assert.Equal("ButtonBack", Selected(play, "Left"));
            // Submit clicks the selected ButtonBack, which in the menu shows the same exit prompt
            // as Escape.
            Assert.Contains("text: Message: " + Strings.Instance.GetString(7), play.Run("key Submit", "screen"));
            Assert.False(common.footerExtrasButton.activeSelf);

            // In the transmission the footer skips the archive until a sample is received.
            play.Run("click ButtonNo", "click ButtonIncomingTransmission", "wait 2");
            // The selection is placed by hand so that the walk starts from ButtonBack whatever the
            // transmission selected first.
            EventSystem.current.SetSelectedGameObject(Play.Find<Button>("ButtonBack").gameObject);
            Assert.Equal("ButtonSettings", Selected(play, "Right"));
            Assert.Equal("ButtonBack", Selected(play, "Left"));

            play.Run("click ButtonBack", "wait 2");
            // Once slot 0 has received sample 1, ButtonArchive joins the footer between ButtonBack
            // and ButtonSettings.
            Save.Active.AddReceivedSample(1);
            play.Run("click ButtonIncomingTransmission", "wait 2");
            EventSystem.current.SetSelectedGameObject(Play.Find<Button>("ButtonBack").gameObject);
            Assert.Equal("ButtonArchive", Selected(play, "Right"));
            Assert.Equal("ButtonSettings", Selected(play, "Right"));
            Assert.Equal("ButtonArchive", Selected(play, "Left"));
        }
    }
}

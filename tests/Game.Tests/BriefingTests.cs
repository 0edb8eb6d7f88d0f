using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Xunit;

public class BriefingTests
{
    // The intro ends after 1 + 4.75 + 1 + 5 + 3.5 s; the loading scene waits 0.5 s, fills its bar
    // for 4 s and fades the music for 0.5 s; the mail button shows 2 s after the briefing opens.
    private const string ToLoading = "wait 15.5";
    private const string ToBriefing = "wait 5.5";
    private const string ToMail = "wait 2.5";

    // A page types a character each time its 0.02 s timer fires, that is every second frame;
    // Next takes a click a second at most.
    private static string ToPageEnd(int page)
    {
        double seconds = 1.0 + Strings.Instance.GetString(51 + page).Length * Math.Ceiling(0.02 / Session.FrameTime) * Session.FrameTime;
        return "wait " + seconds.ToString(CultureInfo.InvariantCulture);
    }

    // Opens the mail (2.25 s of scan, then the panel), pages through the four pages and erases
    // them (3.15 s of hiding and fading before the load).
    private static string ReadAndErase(Play play)
    {
        return play.Run("click MailButton", "wait 2.5", ToPageEnd(0),
            "click NextButton", ToPageEnd(1), "click NextButton", ToPageEnd(2), "click NextButton", ToPageEnd(3),
            "click EraseButton", "wait 3.5", "screen");
    }

    [Fact]
    public void FirstRunReadsTheBriefingErasesItAndSavesItCompleted()
    {
        using (Play play = new Play())
        {
            // The scan and erase captions wait unseen until the game fades them in.
            string desk = play.Run(ToLoading, ToBriefing, ToMail, "screen").Replace("\r", "");
            Assert.StartsWith("scene: SceneLoading\nscene: SceneBriefing\n", desk);
            Assert.Contains("button: MailButton: ", desk);
            Assert.DoesNotContain("ERASING", desk);
            Assert.DoesNotContain("SCANNING", desk);
            string printed = ReadAndErase(play).Replace("\r", "");
            Assert.Equal("scene: SceneLoadingSatlink\nscene: SceneLoadingSatlink\n", printed);
            play.Run("quit");
            JsonElement saves = JsonDocument.Parse(File.ReadAllText(Path.Combine(play.Data, "zarya1_saves.json"))).RootElement;
            JsonElement active = saves.GetProperty("saves")[int.Parse(saves.GetProperty("active").GetString())];
            Assert.Equal("1", active.GetProperty("briefingCompleted").GetString());
        }
    }

    // Disabled and enabled, shown or hidden, the mail button slides back to its place with one
    // shake, and hides again when clicked.
    [Fact]
    public void TheMailButtonShowsInPlaceAndHidesAgainEachTimeItsObjectIsReenabled()
    {
        using (Play play = new Play())
        {
            play.Run(ToLoading, ToBriefing, ToMail, "wait 1");
            MailButtonManager mail = Play.Find<MailButtonManager>("Mail");
            RectTransform rect = mail.GetComponent<RectTransform>();
            Vector2 shown = rect.anchoredPosition;
            for (int i = 0; i < 2; i++)
            {
                mail.gameObject.SetActive(false);
                mail.gameObject.SetActive(true);
                play.Run("wait 3");
                Assert.Equal(shown, rect.anchoredPosition);
                Assert.Equal(1, DOTween.Kill(mail.button.transform));
                play.Run("click MailButton", "wait 1");
                Assert.Equal(shown + new Vector2(256f, 0f), rect.anchoredPosition);
            }
        }
    }

    // A 0.07 s frame overruns a 0.02 s typing timer by two lengths: the briefing's text, which
    // resets its timer before it reads the overrun, types as many characters as the feed's, which
    // reads it first.
    [Fact]
    public void ASlowFrameTypesTheSameCharactersWhetherTheOverrunIsReadBeforeOrAfterTheReset()
    {
        using (new Play())
        {
            GameObject briefing = new GameObject("Briefing");
            briefing.AddComponent<TextMeshProUGUI>().text = "ABCDEFGH";
            briefing.AddComponent<AnimatedBriefingText>();
            GameObject feed = new GameObject("Feed");
            feed.AddComponent<TextMeshProUGUI>();
            feed.AddComponent<TypedTextManagerSimplified>().Initialize("ABCDEFGH", 0.02f);
            Player.Step(0.07f);
            Assert.Equal("ABC", briefing.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("ABC", feed.GetComponent<TextMeshProUGUI>().text);
        }
    }

    [Fact]
    public void LaterRunGoesFromLoadingStraightToSatlink()
    {
        using (Play play = new Play())
        {
            play.Run(ToLoading, ToBriefing, ToMail);
            ReadAndErase(play);
            play.Restart();
            Assert.Equal("scene: SceneLoading\nscene: SceneLoadingSatlink\n", play.Run(ToLoading, "wait 1").Replace("\r", ""));
        }
    }
}

/*
 * Runs the onboarding briefing screen: a mail click plays a timed intro (virus scan bar, growing
 * panel, three sliding logs), the player pages through animated texts, and an erase click plays an
 * outro and loads the next scene. Awake picks the page list and applies aspect-ratio offsets.
 * OnEnable resets the FPS average and queues the music. OnMailButtonClick and OnEraseButtonClick
 * start the show and hide coroutines. Update waits for each page's text to finish, then reveals
 * the next or erase button and drives its line width. OnNextButtonClick hides that button group
 * again, so Update waits for the following page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

/// <summary>
/// Page progress lives in currentPageIndex, which RefreshPages, OnNextButtonClick and Update all
/// read; pages and pagesText are parallel lists indexed by it.
/// </summary>
public class BriefingManager : MonoBehaviour {
    public List<GameObject> smallTextPages = new List<GameObject>();
    public List<GameObject> largeTextPages = new List<GameObject>();
    public List<GameObject> keyPairs = new List<GameObject>();
    /// <summary>
    /// Distance each log panel travels: the show coroutine starts it this far up and slides it back
    /// down, and the hide coroutine slides it up by the same amount.
    /// </summary>
    private float logVerticalOffset = 32f;

    private bool recordFps = false;
    /// <summary>
    /// Static, so the sum and count are shared by every instance; OnEnable clears them each time
    /// the panel opens.
    /// </summary>
    private static float fpsSum = 0;
    private static float fpsFrameCount = 0;

    public GameObject osLevel3UILayer;
    public MailButtonManager mailButton;
    public CanvasGroup unseedLogoGroup;
    public CanvasGroup scannningForVirusesGroup;
    public Slider sliderScanningForViruses;
    public CanvasGroup erasingGroup;
    public Slider sliderErasing;
    public GameObject osLevel5UILayer;
    public Image log1Group;
    public Image log2Group;
    public Image log3Group;
    public GameObject briefingPanel;
    public GameObject signalMesh;
    public CanvasGroup codeGroup;
    public CanvasGroup nextGroup;
    public GameObject eraseButton;
    public GameObject nextButton;
    public FaderManager fader;
    public GameObject allLogs;
    public TextMeshProUGUI keyText;
    public Image keyImage;
    public ImageEffectsSelector logsImageEffectsSelector;
    public Image nextButtonLine;
    public Image eraseButtonLine;
    public TextMeshProUGUI pageIndex;

    private int currentPageIndex = 0;
    private List<GameObject> pages;
    /// <summary>
    /// Largest horizontal shift of the log block, scaled in Awake by the widescreen-to-iPad lerp;
    /// for example a lerp of 0.5 moves it 70 units right.
    /// </summary>
    private float logsOffsetMax = 140f;
    /// <summary>
    /// Largest local X shift of the signal mesh, scaled the same way; a lerp of 0.5 gives 0.86.
    /// </summary>
    private float signalMeshMaxOffset = 1.72f;
    private List<AnimatedBriefingText> pagesText = new List<AnimatedBriefingText>();
    /// <summary>
    /// Throttles the next button; Awake resets it with 0 and each accepted click re-arms it with 1.
    /// </summary>
    private Timer nextButtonClickTimer = Timer.NewTimer();
    /// <summary>
    /// Tweened value that Update copies into the right edge of lineRect each frame, so the button
    /// line grows as it tweens toward 0.
    /// </summary>
    private float lineRight;
    /// <summary>
    /// Stays null until the first page's text finishes, so Update's line write is skipped before
    /// then.
    /// </summary>
    private RectTransform lineRect;

    private Coroutine coroutineCodeKeyAnimation;
    private Coroutine coroutineCodeKeyPairsAnimation;

    void Awake() {
        nextGroup.gameObject.SetActive(false);
        nextButtonClickTimer.Reset(0);

        // FADER SET TO BLACK - FADER OUT - FADER IN
        fader.SetFadeInDuration(0.75f);
        // A zero fade-out duration makes the FadeOut call below take effect at once, before the
        // first frame shows.
        fader.SetFadeOutDuration(0f);
        fader.FadeOut(null);
        osLevel3UILayer.SetActive(true);

        // We either use the large or small text page based on screen size
        if (FeatureSet.LargeScreen()) {
            // Large screens use the smallTextPages list and other screens use largeTextPages;
            // every later index into pages and pagesText refers to the chosen list.
            pages = smallTextPages;
        } else {
            pages = largeTextPages;
        }

        for (int i = 0; i < pages.Count; i++) {
            // The true argument also searches inactive children, which matters because the pages
            // beyond the first stay inactive here.
            pagesText.Add(pages[i].GetComponentInChildren<AnimatedBriefingText>(true));
        }

        // Only show the first page on awake
        pages[0].SetActive(true);

        // Adjust each panel when aspect ratio largers than iPad
        RectTransform allLogsRect = allLogs.GetComponent<RectTransform>();
        // The aspect lerp scales both shifts, so at a lerp of 0 the logs and mesh keep their
        // authored positions.
        allLogsRect.anchoredPosition += new Vector2(Utils.GetWidescreenToiPadAspectRatioLerp() * logsOffsetMax, 0f);

        signalMesh.transform.localPosition += new Vector3(Utils.GetWidescreenToiPadAspectRatioLerp() * signalMeshMaxOffset, 0f, 0f);
    }

    void OnEnable() {
        recordFps = false;
        // Recording stays off until the show coroutine turns it on, so frames spent before the
        // briefing opens never enter the average.
        fpsSum = 0f;
        // Update counts each frame before it divides, so the count starts at 0. The running
        // average then sums every frame since the panel opened. For example, three frames at 60
        // fps give 180 / 3 = 60.
        fpsFrameCount = 0;
        SaveManager.averageFps = 0f;

        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                       ParamName.stepName.ToString(),
                                       ParamValue.d_briefingShow.ToString(),
                                       true);

        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                        ParamValue.d_briefingShow.ToString(),
                                        true);

        logsImageEffectsSelector.HideAllEffects();
        // Invoke finds the method by its string name, so renaming DelayedScorePlay silently stops
        // the music from starting.
        Invoke("DelayedScorePlay", 0.1f);
    }

    void DelayedScorePlay() {
        AudioManager.Instance.PlayScore("briefing", 1f);
    }

    /// <summary>
    /// Intro timeline: the logo fades, the scan bar fills over 2.25s, but after 1.75s the scan
    /// group starts fading; then the panel opens and grows, the first page starts, and the three
    /// logs drop in 0.25s apart.
    /// </summary>
    IEnumerator AnimatedBriefingShow() {
        DOTween.To(() => { return unseedLogoGroup.alpha; }, x => { unseedLogoGroup.alpha = x; }, 0, 0.35f).SetEase(Ease.InSine);
        DOTween.To(() => { return scannningForVirusesGroup.alpha; }, x => { scannningForVirusesGroup.alpha = x; }, 1, 0.35f).SetEase(Ease.OutQuad);
        // This tween keeps running while the group fades out at the 1.75s mark.
        DOTween.To(() => { return sliderScanningForViruses.value; }, x => { sliderScanningForViruses.value = x; }, 0.9355f, 2.25f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1.75f);

        DOTween.To(() => { return scannningForVirusesGroup.alpha; }, x => { scannningForVirusesGroup.alpha = x; }, 0, 0.5f).SetEase(Ease.InQuad);
        yield return new WaitForSeconds(0.5f);

        osLevel5UILayer.SetActive(true);
        AudioManager.Instance.PlaySfx("open_briefing_message");
        // From here Update adds each frame's FPS to the running average.
        recordFps = true;

        RectTransform briefingPanelRectTransform = briefingPanel.GetComponent<RectTransform>();
        // The panel starts collapsed at 120 high and the next line tweens it to 658 over one
        // second.
        briefingPanelRectTransform.sizeDelta = new Vector2(458, 120);
        CanvasGroup briefingPanelCanvasGroup = briefingPanel.GetComponent<CanvasGroup>();
        DOTween.To(() => { return briefingPanelCanvasGroup.alpha; }, x => { briefingPanelCanvasGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);
        briefingPanelRectTransform.DOSizeDelta(new Vector2(458f, 658f), 1f).SetEase(Ease.OutQuad);

        // Shows the localized label followed by a count such as 1/4 for the first of four pages.
        pageIndex.SetText(Strings.Instance.GetString(148) + " " + (currentPageIndex + 1) + "/" + pages.Count);

        yield return new WaitForSeconds(0.15f);

        // The argument is not read; RefreshPages acts on currentPageIndex, which is still 0 here.
        RefreshPages(0);

        DOTween.To(() => { return codeGroup.alpha; }, x => { codeGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.15f);

        CanvasGroup log1CanvasGroup = log1Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log1CanvasGroup.alpha; }, x => { log1CanvasGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);
        RectTransform log1RectTransform = log1Group.GetComponent<RectTransform>();
        // The log is pushed up first, so the tween below ends at its authored position and
        // overshoots slightly on the way because of OutBack.
        log1RectTransform.anchoredPosition += new Vector2(0, logVerticalOffset);
        log1RectTransform.DOAnchorPos(log1RectTransform.anchoredPosition - new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.25f);

        signalMesh.SetActive(true);
        logsImageEffectsSelector.ShowAllEffects();

        CanvasGroup log2CanvasGroup = log2Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log2CanvasGroup.alpha; }, x => { log2CanvasGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);
        RectTransform log2RectTransform = log2Group.GetComponent<RectTransform>();
        log2RectTransform.anchoredPosition += new Vector2(0, logVerticalOffset);
        log2RectTransform.DOAnchorPos(log2RectTransform.anchoredPosition - new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.25f);

        CanvasGroup log3CanvasGroup = log3Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log3CanvasGroup.alpha; }, x => { log3CanvasGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);
        RectTransform log3RectTransform = log3Group.GetComponent<RectTransform>();
        log3RectTransform.anchoredPosition += new Vector2(0, logVerticalOffset);
        log3RectTransform.DOAnchorPos(log3RectTransform.anchoredPosition - new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Outro timeline: the panel shrinks and fades, the code and button groups fade, the erasing
    /// bar fills, the logs rise out one by one, the music stops, and the fader coroutine then loads
    /// the next scene.
    /// </summary>
    IEnumerator AnimatedBriefingHide() {
        CanvasGroup briefingPanelCanvasGroup = briefingPanel.GetComponent<CanvasGroup>();
        DOTween.To(() => { return briefingPanelCanvasGroup.alpha; }, x => { briefingPanelCanvasGroup.alpha = x; }, 0f, 1f).SetEase(Ease.OutQuad);
        RectTransform briefingPanelRectTransform = briefingPanel.GetComponent<RectTransform>();
        briefingPanelRectTransform.DOSizeDelta(new Vector2(458f, 120f), 1f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.15f);

        DOTween.To(() => { return codeGroup.alpha; }, x => { codeGroup.alpha = x; }, 0f, 0.4f).SetEase(Ease.OutQuad);
        // Completes the fade-in that Update tagged with SetTarget(nextGroup), so it cannot keep
        // raising alpha against the fade-out below.
        nextGroup.DOComplete();
        DOTween.To(() => { return nextGroup.alpha; }, x => { nextGroup.alpha = x; }, 0f, 0.4f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.15f);

        DOTween.To(() => { return erasingGroup.alpha; }, x => { erasingGroup.alpha = x; }, 1, 0.35f).SetEase(Ease.OutQuad);
        DOTween.To(() => { return sliderErasing.value; }, x => { sliderErasing.value = x; }, 0.9355f, 2.25f).SetEase(Ease.Linear);

        CanvasGroup log1CanvasGroup = log1Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log1CanvasGroup.alpha; }, x => { log1CanvasGroup.alpha = x; }, 0f, 0.4f).SetEase(Ease.OutQuad);
        RectTransform log1RectTransform = log1Group.GetComponent<RectTransform>();
        // Moves up from wherever the log sits now, undoing the downward slide of the show.
        log1RectTransform.DOAnchorPos(log1RectTransform.anchoredPosition + new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.25f);

        signalMesh.SetActive(false);
        logsImageEffectsSelector.HideAllEffects();
        CanvasGroup log2CanvasGroup = log2Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log2CanvasGroup.alpha; }, x => { log2CanvasGroup.alpha = x; }, 0f, 0.4f).SetEase(Ease.OutQuad);
        RectTransform log2RectTransform = log2Group.GetComponent<RectTransform>();
        log2RectTransform.DOAnchorPos(log2RectTransform.anchoredPosition + new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.25f);

        CanvasGroup log3CanvasGroup = log3Group.GetComponent<CanvasGroup>();
        DOTween.To(() => { return log3CanvasGroup.alpha; }, x => { log3CanvasGroup.alpha = x; }, 0f, 0.4f).SetEase(Ease.OutQuad);
        RectTransform log3RectTransform = log3Group.GetComponent<RectTransform>();
        log3RectTransform.DOAnchorPos(log3RectTransform.anchoredPosition + new Vector2(0, logVerticalOffset), 0.75f, true).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1f);

        AudioManager.Instance.KillScore("briefing", -1f);
        yield return new WaitForSeconds(0.5f);

        // FaderEffect later calls DOTween.KillAll, but its wait of the fade-in duration plus 0.1s
        // outlasts this 0.5s fade.
        DOTween.To(() => { return erasingGroup.alpha; }, x => { erasingGroup.alpha = x; }, 0, 0.5f).SetEase(Ease.InQuad);

        StartCoroutine(FaderEffect());
    }

    public void OnNextButtonClick() {
        // Clicks count only when the timer has fired; resetting it to 1 ignores further clicks
        // until it fires again.
        if (nextButtonClickTimer.Fired()) {
            nextButtonClickTimer.Reset(1f);
            currentPageIndex++;

            // On reaching the last page the next button is hidden at once; Update later shows the
            // erase button in its place.
            if (currentPageIndex == pages.Count - 1) {
                nextButton.SetActive(false);
            }

            // Only the first three advances are logged to analytics; higher indexes fall to the
            // empty default.
            switch (currentPageIndex) {
                case 1:
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                   ParamName.stepName.ToString(),
                                                   ParamValue.f_briefingNext1Clicked.ToString(),
                                                   true);

                    GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                    ParamValue.f_briefingNext1Clicked.ToString(),
                                                    true);
                    break;
                }
                case 2:
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                   ParamName.stepName.ToString(),
                                                   ParamValue.g_briefingNext2Clicked.ToString(),
                                                   true);

                    GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                    ParamValue.g_briefingNext2Clicked.ToString(),
                                                    true);
                    break;
                }
                case 3:
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                   ParamName.stepName.ToString(),
                                                   ParamValue.h_briefingNext3Clicked.ToString(),
                                                   true);

                    GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                                    ParamValue.h_briefingNext3Clicked.ToString(),
                                                    true);
                    break;
                }
                default: {
                    break;
                }
            }

            RefreshPages(currentPageIndex);
            nextGroup.DOComplete();
            nextGroup.alpha = 0;
            // Deactivating the group makes Update poll the new page's text animation and show the
            // buttons again only when it completes.
            nextGroup.gameObject.SetActive(false);

            pageIndex.SetText(Strings.Instance.GetString(148) + " " + (currentPageIndex + 1) + "/" + pages.Count);
        }
    }

    /// <summary>
    /// Shows the page at currentPageIndex, fades the previous page out, and restarts both key
    /// animations from their beginning.
    /// </summary>
    private void RefreshPages(int pageIndex) {
        pages[currentPageIndex].SetActive(true);

        if (currentPageIndex > 0) {
            CanvasGroup prevPageCanvasGroup = pages[currentPageIndex - 1].GetComponent<CanvasGroup>();
            DOTween.To(() => { return prevPageCanvasGroup.alpha; }, x => { prevPageCanvasGroup.alpha = x; }, 0f, 0.5f).SetEase(Ease.OutQuad);
        }

        CanvasGroup curPageCanvasGroup = pages[currentPageIndex].GetComponent<CanvasGroup>();
        DOTween.To(() => { return curPageCanvasGroup.alpha; }, x => { curPageCanvasGroup.alpha = x; }, 1f, 0.5f).SetEase(Ease.OutQuad);

        keyText.gameObject.SetActive(false);
        keyImage.gameObject.SetActive(false);

        // Stopping the old coroutines first keeps a second copy of each from running alongside the
        // new one.
        StopCoroutineCodeKeyAnimation();
        StopCoroutineCodeKeyPairsAnimation();

        // Started by name; StopCoroutine with the stored handle ends it, so renaming the methods
        // breaks these starts without a compile error.
        coroutineCodeKeyAnimation = StartCoroutine("CodeKeyAnimation");
        coroutineCodeKeyPairsAnimation = StartCoroutine("CodeKeyPairsAnimation");
    }

    private void StopCoroutineCodeKeyAnimation() {
        if (coroutineCodeKeyAnimation != null) {
            StopCoroutine(coroutineCodeKeyAnimation);
            coroutineCodeKeyAnimation = null;
        }
    }

    private void StopCoroutineCodeKeyPairsAnimation() {
        if (coroutineCodeKeyPairsAnimation != null) {
            StopCoroutine(coroutineCodeKeyPairsAnimation);
            coroutineCodeKeyPairsAnimation = null;
        }
    }

    /// <summary>
    /// Each pass blinks the localized key text, then a growing row of asterisks, with 0.35s steps,
    /// so one pass takes 1.4s and all 50 take 70s unless stopped earlier.
    /// </summary>
    private IEnumerator CodeKeyAnimation() {
        keyImage.gameObject.SetActive(true);

        for (int i = 0; i < 50; i++) {
            keyImage.color = new Color(1f, 1f, 1f, 1f);
            keyText.gameObject.SetActive(true);
            keyText.SetText(Strings.Instance.GetString(142));
            yield return new WaitForSeconds(0.35f);

            keyImage.color = new Color(1f, 1f, 1f, 0.5f);
            keyText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.35f);

            keyImage.color = new Color(1f, 1f, 1f, 1f);
            keyText.gameObject.SetActive(true);

            string asterisks = string.Empty;
            // Pass i writes i + 2 markers; pass 0 shows "* * " and pass 3 shows five.
            for (int j = 0; j < i + 2; j++) {
                asterisks = asterisks + "* ";
            }

            keyText.SetText(asterisks);
            yield return new WaitForSeconds(0.35f);

            keyImage.color = new Color(1f, 1f, 1f, 0.5f);
            keyText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.35f);
        }

        keyImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Twenty rounds, each hiding every key pair, showing one chosen by Utils.RandInt and waiting
    /// 0.2s in total, so the flicker lasts about 4s before the final message replaces the key
    /// animation.
    /// </summary>
    private IEnumerator CodeKeyPairsAnimation() {
        // Random show keyPairs
        for (int i = 0; i < 20; i++) {
            for (int j = 0; j < keyPairs.Count; j++) {
                keyPairs[j].SetActive(false);
            }

            // This inner loop runs exactly once per round, so one pair is shown at a time.
            for (int j = 0; j < 1; j++) {
                int randKeyPair = Utils.RandInt(0, keyPairs.Count);
                keyPairs[randKeyPair].SetActive(true);
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.1f);
        }

        for (int j = 0; j < keyPairs.Count; j++) {
            keyPairs[j].SetActive(false);
        }

        // Show final message
        StopCoroutineCodeKeyAnimation();
        keyImage.gameObject.SetActive(false);
        keyText.gameObject.SetActive(true);
        keyText.SetText(Strings.Instance.GetString(147));
    }

    public void OnMailButtonClick() {
        // Only an interactable button starts the intro; hiding it right away keeps a second click
        // from starting another show.
        if (mailButton.IsInteractable()) {
            mailButton.HideButton();
            StartCoroutine(AnimatedBriefingShow());

            UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                           ParamName.stepName.ToString(),
                                           ParamValue.e_briefingMailClicked.ToString(),
                                           true);

            GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                            ParamValue.e_briefingMailClicked.ToString(),
                                            true);
        }
    }

    public void OnEraseButtonClick() {
        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                       ParamName.stepName.ToString(),
                                       ParamValue.i_briefingEraseClicked.ToString(),
                                       true);

        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
                                        ParamValue.i_briefingEraseClicked.ToString(),
                                        true);

        // The completion flag is set before the outro plays, so it is recorded even though the
        // scene only changes later.
        Save.Active.briefingCompleted = 1;
        // Hiding the button stops a second hide coroutine from starting.
        eraseButton.SetActive(false);
        StartCoroutine(AnimatedBriefingHide());
    }

    IEnumerator FaderEffect() {
        fader.FadeIn(null);
        // The extra 0.1s lets the fade finish before anything is torn down.
        yield return new WaitForSeconds(fader.GetFadeInDuration() + 0.1f);

        // All tweens and timers are cleared globally before the scene change, so nothing created
        // here keeps running into the loaded scene.
        DOTween.KillAll();
        Timer.ReleaseAllTimers();
        TimerSystem.ReleaseAllTimers();

        SceneManager.LoadScene("SceneLoadingSatlink");
    }

    void Update() {
        if (recordFps) {
            fpsSum += FpsInfo.currentFps;
            fpsFrameCount++;
            // Running mean over every recorded frame; for example frames at 60, 30 and 45 leave
            // 135 / 3 = 45.
            SaveManager.averageFps = fpsSum / fpsFrameCount;
        }

        // Polls only while the button group is hidden, so the reveal below runs once per page.
        if (!nextGroup.gameObject.activeSelf) {
            if (pagesText[currentPageIndex].AnimationComplete()) {
                nextGroup.gameObject.SetActive(true);

                if (currentPageIndex == pages.Count - 1) {
                    nextButton.SetActive(false);
                    eraseButton.SetActive(true);
                    // On the last page the erase button and its line take the place of the next
                    // button.
                    lineRect = eraseButtonLine.GetComponent<RectTransform>();
                } else {
                    lineRect = nextButtonLine.GetComponent<RectTransform>();
                }

                // The start width depends on the aspect lerp: 0 gives -164, 1 gives -45, and 0.5
                // gives about -104.5; the tween then brings it to 0 over 0.7s.
                lineRight = Mathf.Lerp(-45f, -164f, 1f - Utils.GetWidescreenToiPadAspectRatioLerp());
                DOTween.To(() => { return lineRight; }, x => { lineRight = x; }, 0f, 0.7f).SetEase(Ease.OutQuad);
                // SetTarget lets nextGroup.DOComplete in the click and hide paths find and finish
                // this fade.
                DOTween.To(() => { return nextGroup.alpha; }, x => { nextGroup.alpha = x; }, 1f, 1.5f).SetEase(Ease.OutQuad).SetTarget(nextGroup);

                // Stop keyPair animation
                StopCoroutineCodeKeyAnimation();
                StopCoroutineCodeKeyPairsAnimation();

                for (int j = 0; j < keyPairs.Count; j++) {
                    keyPairs[j].SetActive(false);
                }

                keyImage.gameObject.SetActive(false);
                keyText.gameObject.SetActive(true);
                keyText.SetText(Strings.Instance.GetString(147));
            }
        }

        // Unity's object test keeps this from running before a line has been chosen.
        if (lineRect) {
            lineRect.offsetMax = new Vector2(lineRight, lineRect.offsetMax.y);
        }
    }
}

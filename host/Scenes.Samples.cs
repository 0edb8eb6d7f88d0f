// The samples, the archive, the ending and the rewind in "SceneMain": the views that the
// transmission view fades to (sample image, archive, debriefing), the notifications over it (the
// sample's alarm, the debriefing, the rewind), the common view's rewind popup and, where no other
// builder has made them, the tutorial popups of the archive, the skipping of dialogue and the
// rewind.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Builds the parts of the transmission view that samples, endings and rewinds use.</summary>
    public static void BuildSamples(TransmissionViewManager tvm)
    {
        GameObject transmissionView = tvm.transform.parent.gameObject;
        Transform root = tvm.transform;

        tvm.alarmNotification = SampleAlarmNotification(root);
        tvm.debriefingNotification = DebriefingNotification(root);
        // The ending's rewind button is labelled from the strings table.
        tvm.commGameOverPrefab.GetComponent<CommGameOverManager>().rewindButton.GetComponentInChildren<TextMeshProUGUI>(true)
            .gameObject.AddComponent<LocalizationManager>().stringIndex = 44;
        tvm.rewindNotification = New("RewindNotification", root, false);
        StringLabel("Text", tvm.rewindNotification.transform, 31);

        tvm.sampleImageView = Replace(tvm.sampleImageView, SampleImageView(transmissionView));
        tvm.archiveView = Replace(tvm.archiveView, ArchiveView(transmissionView));
        tvm.debriefingView = Replace(tvm.debriefingView, DebriefingView(transmissionView));

        CommonViewManager common = tvm.commonView.GetComponent<CommonViewManager>();
        common.rewindPopup = Replace(common.rewindPopup, RewindPopup(common, tvm));

        tvm.popupTutorialArchive = TutorialPopup(tvm, tvm.popupTutorialArchive, "PopupTutorialArchive", 35, tvm.OnTutorialArchiveClose);
        tvm.popupTutorialSkipDialogue = TutorialPopup(tvm, tvm.popupTutorialSkipDialogue, "PopupTutorialSkipDialogue", 36, tvm.OnTutorialSkipDialogueClose);
        tvm.popupTutorialRewind = TutorialPopup(tvm, tvm.popupTutorialRewind, "PopupTutorialRewind", 38, tvm.OnTutorialRewindClose);
    }

    // Helpers --------------------------------------------------------------------------------

    // A text that takes its string from a row of the strings table, as the scenes' localized texts do.
    private static TextMeshProUGUI StringLabel(string name, Transform parent, int row, bool active = true)
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent, active);
        label.gameObject.AddComponent<LocalizationManager>().stringIndex = row;
        return label;
    }

    private static Button StringButton(string name, Transform parent, int row, UnityAction onClick, bool active = true)
    {
        Button button = MakeButton(name, parent, null, onClick, active);
        StringLabel("Text", button.transform, row);
        return button;
    }

    // The view's root (inactive, hidden by its manager through the manager's parent), its fader
    // and its effects camera, which come before the manager so that they are awake when it is.
    private static GameObject ViewRoot(string name, out FaderManager fader, out ImageEffectsSelector effects)
    {
        GameObject view = New(name, null, false);
        view.AddComponent<Canvas>();
        fader = Fader("Fader", view.transform);
        effects = EffectsCamera(name + "Camera", view.transform);
        return view;
    }

    // Notifications over the transmission --------------------------------------------------

    // The sample's alarm: it blinks over a dark fade until Proceed opens the sample image view.
    private static GameObject SampleAlarmNotification(Transform parent)
    {
        AlarmNotificationManager alarm = Add<AlarmNotificationManager>("AlarmNotification", parent, false);
        alarm.fade = Add<Image>("Fade", alarm.transform);
        alarm.notificationCanvasGroup = Add<CanvasGroup>("Notification", alarm.transform);
        StringLabel("Text", alarm.notificationCanvasGroup.transform, 174);
        StringButton("ButtonProceed", alarm.transform, 40, alarm.ProceedClick);
        return alarm.gameObject;
    }

    // The debriefing's notification at an ending: the screen fades to black, the final image may
    // show, and Proceed opens the debriefing.
    private static GameObject DebriefingNotification(Transform parent)
    {
        DebriefingNotificationManager notification = Add<DebriefingNotificationManager>("DebriefingNotification", parent, false);
        notification.fade = Add<Image>("Fade", notification.transform);
        notification.finalImage = Add<Image>("FinalImage", notification.transform);
        notification.notificationCanvasGroup = Add<CanvasGroup>("Notification", notification.transform);
        StringLabel("Text", notification.notificationCanvasGroup.transform, 42);
        StringButton("ButtonProceed", notification.transform, 40, notification.ProceedClick);
        return notification.gameObject;
    }

    // The views ------------------------------------------------------------------------------

    // The sample image: the HD image or the SD sheet, the reconstruction's notices and progress,
    // the file's info and the blinking prompt to continue.
    private static GameObject SampleImageView(GameObject transmissionView)
    {
        GameObject view = ViewRoot("SampleImageView", out FaderManager fader, out ImageEffectsSelector effects);
        SampleImageViewManager sample = Add<SampleImageViewManager>("SampleImageViewManager", view.transform);
        Transform t = sample.transform;
        sample.transmissionView = transmissionView;
        sample.fader = fader;
        sample.imageEffects = effects;
        sample.sampleImageSD = Add<Image>("SampleImageSD", t);
        sample.sampleImageHD = Add<Image>("SampleImageHD", t);
        sample.infoText = Label("InfoText", t, "");
        sample.removeNoiseNotification = Label("RemoveNoise", t, "REMOVING NOISE").gameObject;
        sample.reconstructSignalNotification = Label("ReconstructSignal", t, "RECONSTRUCTING SIGNAL").gameObject;
        sample.reconstructCompleteNotification = Label("ReconstructComplete", t, "RECONSTRUCTION COMPLETE").gameObject;
        sample.removeNoiseNotification.SetActive(false);
        sample.reconstructSignalNotification.SetActive(false);
        sample.reconstructCompleteNotification.SetActive(false);
        sample.progress = Label("Progress", t, "").gameObject;
        sample.progress.AddComponent<AnimatedProgressManager>();
        sample.continueNotification = New("ContinueNotification", t, false);
        sample.continueNotificationText = Label("Text", sample.continueNotification.transform, "");
        return view;
    }

    // The archive: two image slots of each kind to cross fade, the counter, the file's info, the
    // paging buttons and the way back.
    private static GameObject ArchiveView(GameObject transmissionView)
    {
        GameObject view = ViewRoot("ArchiveView", out FaderManager fader, out ImageEffectsSelector effects);
        ArchiveViewManager archive = Add<ArchiveViewManager>("ArchiveViewManager", view.transform);
        Transform t = archive.transform;
        archive.transmissionView = transmissionView;
        archive.fader = fader;
        archive.imageEffects = effects;
        archive.background = New("Background", t);
        archive.images = new Image[2];
        archive.imagesSD = new[] { Add<Image>("ImageSD0", t, false), Add<Image>("ImageSD1", t, false) };
        archive.imagesHD = new[] { Add<Image>("ImageHD0", t, false), Add<Image>("ImageHD1", t, false) };
        archive.decorElementsCanvasGroup = Add<CanvasGroup>("Decor", t);
        archive.loadingBar = Add<Slider>("LoadingBar", archive.decorElementsCanvasGroup.transform);
        archive.infoTextCanvasGroup = Add<CanvasGroup>("Info", t);
        archive.infoText = Label("InfoText", archive.infoTextCanvasGroup.transform, "");
        archive.footerCanvasGroup = Add<CanvasGroup>("ArchiveFooter", t);
        Transform footer = archive.footerCanvasGroup.transform;
        archive.buttonPrev = StringButton("ButtonPrevious", footer, 32, archive.ScrollPrev);
        archive.textCounter = Label("Counter", footer, "");
        archive.buttonNext = StringButton("ButtonNext", footer, 33, archive.ScrollNext);
        StringButton("ButtonArchiveBack", footer, 6, archive.OnArchiveViewLeave);
        archive.navigationLayers = new GameObject[5];
        for (int i = 0; i < archive.navigationLayers.Length; i++)
        {
            archive.navigationLayers[i] = New("NavigationLayer" + i, t, false);
        }
        return view;
    }

    // The debriefing: the panel that opens, the page whose text is typed (the manager picks the
    // small or the large one; both stay active, so that the page's text is enabled after the
    // manager has set its id), and the erase button that shows once the text is typed.
    private static GameObject DebriefingView(GameObject transmissionView)
    {
        GameObject view = ViewRoot("DebriefingView", out FaderManager fader, out ImageEffectsSelector effects);
        DebriefingViewManager debriefing = Add<DebriefingViewManager>("DebriefingViewManager", view.transform);
        Transform t = debriefing.transform;
        debriefing.transmissionView = transmissionView;
        debriefing.fader = fader;
        debriefing.cloudView = New("CloudView", view.transform, false);
        debriefing.unseedLogoGroup = Add<CanvasGroup>("Logo", t);
        debriefing.scannningForVirusesGroup = Add<CanvasGroup>("ScanningForViruses", t);
        debriefing.sliderScanningForViruses = Add<Slider>("SliderScanningForViruses", debriefing.scannningForVirusesGroup.transform);
        debriefing.erasingGroup = Add<CanvasGroup>("Erasing", t);
        debriefing.erasingGroup.alpha = 0.0f;
        debriefing.sliderErasing = Add<Slider>("SliderErasing", debriefing.erasingGroup.transform);
        debriefing.message = New("Message", t, false);
        debriefing.briefingPanel = New("BriefingPanel", debriefing.message.transform);
        debriefing.briefingPanel.AddComponent<CanvasGroup>().alpha = 0.0f;
        debriefing.pageIndex = Label("PageIndex", debriefing.briefingPanel.transform, "");
        debriefing.textOperation = StringLabel("Operation", debriefing.briefingPanel.transform, 45);
        debriefing.smallTextPage = DebriefingPage("SmallTextPage", t);
        debriefing.largeTextPage = DebriefingPage("LargeTextPage", t);
        debriefing.nextGroup = Add<CanvasGroup>("Next", t, false);
        debriefing.eraseButton = StringButton("ButtonErase", debriefing.nextGroup.transform, 47, debriefing.OnEraseButtonClick, false).gameObject;
        debriefing.eraseButtonLine = Add<Image>("EraseButtonLine", debriefing.nextGroup.transform);
        return view;
    }

    private static GameObject DebriefingPage(string name, Transform parent)
    {
        GameObject page = New(name, parent);
        page.AddComponent<CanvasGroup>().alpha = 0.0f;
        GameObject text = New("Text", page.transform);
        text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<AnimatedBriefingText>();
        return page;
    }

    // Popups ---------------------------------------------------------------------------------

    // The rewind popup of the common view: the point's text and thumbnail, paging, and Go; the
    // unlock offers stay hidden while rewinding is free.
    private static GameObject RewindPopup(CommonViewManager common, TransmissionViewManager tvm)
    {
        PopupRewindManager popup = Add<PopupRewindManager>("PopupRewind", common.transform, false);
        Transform t = popup.transform;
        popup.gameObject.AddComponent<CanvasGroup>();
        popup.gameObject.AddComponent<PurchasePopupAnimation>();
        popup.transmissionCanvasGroup = tvm.transmissionCanvasGroup;
        popup.panelCanvasGroup = tvm.panelCanvasGroup;
        popup.popupUnlockCombo = common.popupUnlockCombo;
        popup.popupUnlockIap = common.popupUnlockIap;
        StringLabel("Title", t, 31);
        popup.textDescription = Label("Description", t, "");
        popup.thumbnailImage = Add<Image>("Thumbnail", t);
        popup.riskTop = New("RiskTop", t);
        popup.riskBottom = New("RiskBottom", t);
        popup.iapObject = New("Iap", t);
        popup.iapObject.AddComponent<Image>();
        popup.adObject = New("Ad", t);
        popup.adObject.AddComponent<Image>();
        StringButton("ButtonPrevious", t, 32, popup.OnPreviousClick);
        StringButton("ButtonNext", t, 33, popup.OnNextClick);
        StringButton("ButtonGo", t, 34, popup.OnGoClick);
        StringButton("ButtonClose", t, 10, popup.OnCloseClick);
        return popup.gameObject;
    }

    // A tutorial popup, inactive, closed by its OK button; one that another builder made is kept.
    private static GameObject TutorialPopup(TransmissionViewManager tvm, GameObject made, string name, int row, UnityAction onClose)
    {
        if (made != null && made.GetComponent<PopupTutorialManager>() != null)
        {
            return made;
        }
        PopupTutorialManager popup = Add<PopupTutorialManager>(name, tvm.transform, false);
        popup.transmissionCanvasGroup = tvm.transmissionCanvasGroup;
        popup.panelCanvasGroup = tvm.panelCanvasGroup;
        StringLabel("Message", popup.transform, row);
        StringButton("ButtonOk", popup.transform, 39, onClose);
        return Replace(made, popup.gameObject);
    }
}

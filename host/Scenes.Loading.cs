// The builders of "SceneLoading" and "SceneBriefing".
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    // The strings of the briefing's labels: the four pages, then Next, Erase, the scan and the
    // erase captions and the mail button.
    private static readonly int[] BriefingPageStrings = { 51, 52, 53, 54 };
    private const int NextString = 48;
    private const int EraseString = 47;
    private const int ScanningString = 45;
    private const int ErasingString = 46;
    private const int MailString = 49;

    /// <summary>
    /// The fader's image is a single opaque black child under the manager, named "ImageFade"; the
    /// two-argument Fader used by the main scenes names both objects differently.
    /// </summary>
    private static FaderManager Fader(Transform parent)
    {
        FaderManager fader = Add<FaderManager>("Fader", parent);
        Add<Image>("ImageFade", fader.transform).color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        return fader;
    }

    /// <summary>
    /// The text comes from LocalizationManager's stringIndex rather than a fixed string; with
    /// active set to false, the label is built inactive.
    /// </summary>
    private static TextMeshProUGUI Label(string name, Transform parent, int stringIndex, bool active = true)
    {
        GameObject go = New(name, parent, active);
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        go.AddComponent<LocalizationManager>().stringIndex = stringIndex;
        return text;
    }

    /// <summary>
    /// Unlike MakeButton, no Image is added and the click is always registered. The inner "Label"
    /// is always active; only the button's own object follows active.
    /// </summary>
    private static Button LabelButton(string name, Transform parent, int stringIndex, UnityAction click, bool active = true)
    {
        GameObject go = New(name, parent, active);
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(click);
        Label("Label", go.transform, stringIndex);
        return button;
    }

    private static Slider Bar(string name, Transform parent)
    {
        // Bars start empty at 0 and are filled later by the managers that own them.
        Slider slider = Add<Slider>(name, parent);
        slider.value = 0.0f;
        return slider;
    }

    private static CanvasGroup Group(string name, Transform parent, float alpha, bool active = true)
    {
        // Alpha 0 lets a group be active but invisible until its manager fades it in.
        CanvasGroup group = Add<CanvasGroup>(name, parent, active);
        group.alpha = alpha;
        return group;
    }

    // "SceneLoading": the loading bar before the briefing, or the way straight on to the satlink.
    private static void BuildLoading()
    {
        // The trigger gets a root object of its own, apart from the loading UI.
        New("App42LoadingTrigger").AddComponent<App42LoadingTrigger>();

        GameObject root = New("LoadSceneBriefing");
        LoadSceneBriefing loading = root.AddComponent<LoadSceneBriefing>();
        // The fader sits under its own "CanvasFader" root, separate from the canvas that holds the
        // bar.
        loading.fader = Fader(New("CanvasFader").transform);
        loading.canvasVFX = New("CanvasVFX");
        loading.canvas = New("Canvas");
        loading.canvas.AddComponent<Canvas>();
        loading.loadingBar = Bar("LoadingBar", loading.canvas.transform);
    }

    // "SceneBriefing": the OS desktop, the mail and the briefing's pages, erased at the end.
    private static void BuildBriefing()
    {
        // BriefingManager's page and key-pair lists are appended to below, so they must already
        // exist when this builder runs.
        BriefingManager briefing = Add<BriefingManager>("BriefingManager");

        GameObject canvas = New("Canvas");
        canvas.AddComponent<Canvas>();

        // OS level 2: the status bar with its lock and clock.
        OSLevel2Manager level2 = Add<OSLevel2Manager>("OSLevel2UILayer", canvas.transform);
        level2.encryptedTop = New("EncryptedTop", level2.transform);
        level2.encryptedBottom = New("EncryptedBottom", level2.transform);
        level2.lockElement = Add<Image>("Lock", level2.transform);
        level2.timeText = Add<TextMeshProUGUI>("Time", level2.transform);

        // OS level 4: the desktop, with the logo and the mail button.
        OSLevel4Manager level4 = Add<OSLevel4Manager>("OSLevel4UILayer", canvas.transform);
        // The same object serves as the briefing's logo group and OS level 4's logo, fully visible
        // from the start.
        briefing.unseedLogoGroup = Group("UnseedLogo", level4.transform, 1.0f);
        level4.logo = briefing.unseedLogoGroup.gameObject;
        // The scan and erase groups each hold a caption and a bar, both hidden at alpha 0.
        briefing.scannningForVirusesGroup = Group("ScanningForViruses", level4.transform, 0.0f);
        Label("ScanningLabel", briefing.scannningForVirusesGroup.transform, ScanningString);
        briefing.sliderScanningForViruses = Bar("ScanningSlider", briefing.scannningForVirusesGroup.transform);
        briefing.erasingGroup = Group("Erasing", level4.transform, 0.0f);
        Label("ErasingLabel", briefing.erasingGroup.transform, ErasingString);
        briefing.sliderErasing = Bar("ErasingSlider", briefing.erasingGroup.transform);

        MailButtonManager mail = Add<MailButtonManager>("Mail", level4.transform);
        // A click on the mail button goes straight to the briefing manager.
        mail.button = LabelButton("MailButton", mail.transform, MailString, briefing.OnMailButtonClick);
        mail.animationLayer = Add<Image>("AnimationLayer", mail.transform);
        briefing.mailButton = mail;

        // OS level 5: the briefing's window, its pages, the code and the logs.
        briefing.osLevel5UILayer = New("OSLevel5UILayer", canvas.transform, false);
        Transform level5 = briefing.osLevel5UILayer.transform;
        briefing.briefingPanel = New("BriefingPanel", level5);
        briefing.briefingPanel.AddComponent<CanvasGroup>().alpha = 0.0f;
        // Each size gets one page per entry of BriefingPageStrings, in order: SmallTextPage1 to 4
        // and LargeTextPage1 to 4. List index i holds page i+1, and each page is inactive at alpha
        // 0.
        foreach (KeyValuePair<string, List<GameObject>> size in new[]
        {
            new KeyValuePair<string, List<GameObject>>("SmallTextPage", briefing.smallTextPages),
            new KeyValuePair<string, List<GameObject>>("LargeTextPage", briefing.largeTextPages)
        })
        {
            for (int i = 0; i < BriefingPageStrings.Length; i++)
            {
                CanvasGroup page = Group(size.Key + (i + 1), briefing.briefingPanel.transform, 0.0f, false);
                Label("Text", page.transform, BriefingPageStrings[i]).gameObject.AddComponent<AnimatedBriefingText>();
                size.Value.Add(page.gameObject);
            }
        }
        briefing.pageIndex = Add<TextMeshProUGUI>("PageIndex", briefing.briefingPanel.transform);

        briefing.codeGroup = Group("Code", level5, 0.0f);
        briefing.keyText = Add<TextMeshProUGUI>("KeyText", briefing.codeGroup.transform, false);
        briefing.keyImage = Add<Image>("KeyImage", briefing.codeGroup.transform, false);
        // Four key pairs, KeyPair1 to KeyPair4, inactive, appended to keyPairs in that order.
        for (int i = 0; i < 4; i++)
        {
            briefing.keyPairs.Add(New("KeyPair" + (i + 1), briefing.codeGroup.transform, false));
        }

        briefing.nextGroup = Group("NextGroup", level5, 0.0f);
        briefing.nextButton = LabelButton("NextButton", briefing.nextGroup.transform, NextString, briefing.OnNextButtonClick).gameObject;
        briefing.nextButtonLine = Add<Image>("Line", briefing.nextButton.transform);
        // Next starts active and Erase inactive, both inside NextGroup, which is itself at alpha
        // 0.
        briefing.eraseButton = LabelButton("EraseButton", briefing.nextGroup.transform, EraseString, briefing.OnEraseButtonClick, false).gameObject;
        briefing.eraseButtonLine = Add<Image>("Line", briefing.eraseButton.transform);

        briefing.allLogs = New("AllLogs", level5);
        briefing.log1Group = Add<Image>("Log1", briefing.allLogs.transform);
        briefing.log2Group = Add<Image>("Log2", briefing.allLogs.transform);
        briefing.log3Group = Add<Image>("Log3", briefing.allLogs.transform);
        // Each log image gets its own CanvasGroup at alpha 0, so each log fades on its own.
        foreach (Image log in new[] { briefing.log1Group, briefing.log2Group, briefing.log3Group })
        {
            log.gameObject.AddComponent<CanvasGroup>().alpha = 0.0f;
        }
        // The signal mesh is an inactive root object outside the canvas.
        briefing.signalMesh = New("SignalMesh", null, false);
        briefing.logsImageEffectsSelector = Add<ImageEffectsSelector>("LogsCamera");

        // OS level 3: the cover that fades away as the scene opens.
        briefing.osLevel3UILayer = New("OSLevel3UILayer", canvas.transform, false);
        briefing.osLevel3UILayer.AddComponent<CanvasGroup>();
        briefing.osLevel3UILayer.AddComponent<OSLevel3Manager>();

        // Added last, the fader is the canvas's last child and so draws over the layers above.
        briefing.fader = Fader(canvas.transform);
    }
}

// The transmission view of "SceneMain": the story's screen on the TransmissionViewManager object
// that BuildMain makes. It keeps the views that BuildMain shares with the menu and builds the rest:
// canvases, the prelude, the scroll, the comm parents and the prefabs of comms and choices.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Fields that BuildMain fills from the menu's objects; they are left as they are.</summary>
    private static readonly HashSet<string> TransmissionShared = new HashSet<string>
    {
        "commonView", "mainView", "purchasingView", "signInView", "adsView", "baseView", "descentView",
        "sampleImageView", "timerValidationView", "archiveView", "debriefingView", "sideAndHeader", "sideFade",
        "panelLog", "fader", "archiveButton", "archiveButtonDivider", "popupTutorialSkipDialogue",
        "popupTutorialArchive", "popupTutorialTimers", "popupTutorialRewind", "imageEffectsCommonViewCameraVFX",
        "commonViewCamera", "commonViewCanvas", "footerBackButton", "footerArchiveButton", "footerExtrasButton",
        "footerProfilesButton", "footerSettingsButton", "buttonContinue", "buttonContinueDivider", "postDescentView", "postDescentViewCanvasGroup",
        "postDescentViewManager"
    };

    /// <summary>Both entries of the prefab tables: index 0 for the default screen, 1 for large screens.</summary>
    private const int TransmissionScales = 2;

    private const int NpcIcons = 7;

    /// <summary>
    /// Builds the transmission view on the manager that BuildMain made, and returns the manager to
    /// wire further: the manager hides its view through its parent, so one made on the view's root
    /// is moved, with its fields, to a child of the root.
    /// </summary>
    public static TransmissionViewManager BuildTransmissionView(TransmissionViewManager made)
    {
        TransmissionViewManager tvm = made;
        if (made.transform.parent == null)
        {
            tvm = Add<TransmissionViewManager>("TransmissionViewManager", made.transform);
            foreach (FieldInfo f in typeof(TransmissionViewManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                f.SetValue(tvm, f.GetValue(made));
            }
            Object.Destroy(made);
        }
        ClearBlankFields(tvm, made.transform);
        Transform root = tvm.transform;

        tvm.transmissionViewCanvas = Add<Canvas>("TransmissionCanvas", root);
        Transform canvas = tvm.transmissionViewCanvas.transform;
        tvm.transmissionCanvasGroup = canvas.gameObject.AddComponent<CanvasGroup>();

        // The feed: bubbles are made under their side's panel and moved into the history once
        // placed; the scroll content's position shifts them all.
        tvm.scroll = Add<ScrollRect>("Scroll", canvas);
        // The view's size, as the manager's transmission width and height give it.
        ((RectTransform)tvm.scroll.transform).sizeDelta = new Vector2(982.0f, 698.0f);
        tvm.scrollContentRect = (RectTransform)New("ScrollContent", tvm.scroll.transform).transform;
        tvm.scroll.content = tvm.scrollContentRect;
        tvm.commParentTransformHistory = New("CommHistory", canvas).transform;
        tvm.transmissionPanelTheirs = New("TransmissionPanelTheirs", canvas);
        tvm.commParentTransformTheirs = tvm.transmissionPanelTheirs.transform;
        tvm.transmissionPanelOurs = New("TransmissionPanelOurs", canvas);
        tvm.commParentTransformOurs = tvm.transmissionPanelOurs.transform;

        tvm.transmissionCenterCanvasGroup = Add<CanvasGroup>("TransmissionCenter", canvas);
        tvm.commParentTransformCenter = tvm.transmissionCenterCanvasGroup.transform;
        tvm.commParentTransformCenterRewindNotice = New("CenterRewindNotice", canvas).transform;
        tvm.commParentTransform2 = New("CommParent2", canvas, false);
        tvm.commParentTransformCenter2 = New("Center2", tvm.commParentTransform2.transform).transform;

        tvm.panelCanvasGroup = Add<CanvasGroup>("Panel", canvas);
        tvm.choiceParentTransform = New("Choices", tvm.panelCanvasGroup.transform, false).transform;
        tvm.choiceParentHiddenTransform = New("ChoicesHidden", tvm.panelCanvasGroup.transform, false).transform;

        // The typing prelude: a slider that fills while the next message is on its way.
        tvm.preludeCanvasGroup = Add<CanvasGroup>("Prelude", canvas);
        tvm.preludeCanvasGroup.alpha = 0.0f;
        tvm.preludeSlider = Add<Slider>("PreludeSlider", tvm.preludeCanvasGroup.transform);
        tvm.sliderHandle = Add<Image>("SliderHandle", tvm.preludeSlider.transform);

        tvm.reconstructionCanvasGroup = Add<CanvasGroup>("Reconstruction", canvas, false);
        tvm.reconstructionSlider = Add<Slider>("ReconstructionSlider", tvm.reconstructionCanvasGroup.transform);
        tvm.reconstructionSliderCanvasGroup = tvm.reconstructionSlider.gameObject.AddComponent<CanvasGroup>();

        tvm.delayAnimation = Add<Image>("DelayAnimation", canvas, false);
        tvm.skipDialogue = Add<Image>("SkipDialogue", canvas, false);
        tvm.deathMood = Add<Image>("DeathMood", canvas, false);

        // The relays and the crosses of the moon view.
        tvm.lroc02Manager = Relay("Lroc02", root);
        tvm.lroc03Manager = Relay("Lroc03", root);
        tvm.lrocsManager = Fill(Add<LROCSManager>("Lrocs", root, false));
        tvm.lrocsManager.lroc2 = tvm.lroc02Manager;
        tvm.lrocsManager.lroc3 = tvm.lroc03Manager;
        tvm.crosses = Fill(Add<TransmissionCrossesManager>("Crosses", root));

        // Notifications over the transmission; they show themselves when the story sets them active.
        tvm.fastForwardNotification = New("FastForwardNotification", root, false);
        Fill(tvm.fastForwardNotification.AddComponent<FastForwardNotification>());

        // Prefabs.
        tvm.commNpcPrefab = Scaled(NpcCommPrefab);
        tvm.commChoicePrefab = Scaled(ChoiceCommPrefab);
        tvm.commSystemPrefab = Scaled(SystemCommPrefab);
        tvm.commSamplePrefab = Scaled(SystemCommPrefab);
        tvm.commBioPrefab = Scaled(BioCommPrefab);
        tvm.commTimerNoticePrefab = TimerNoticePrefab(0);
        tvm.commGameOverPrefab = GameOverPrefab(0);
        tvm.commRewindNoticePrefab = CommPrefab("CommRewindNotice", 0);
        tvm.commRewindNoticePrefab.AddComponent<CommRewindNoticeManager>();
        tvm.choiceSquaredTextPrefab = Scaled(s => ChoicePrefab("ChoiceSquaredText", s));
        tvm.choiceTrapezoidTextPrefab = Scaled(s => ChoicePrefab("ChoiceTrapezoidText", s));
        tvm.choiceTrapezoidLargeTextPrefab = Scaled(s => ChoicePrefab("ChoiceTrapezoidLargeText", s));
        tvm.choiceSquaredTextExecutedPrefab = Scaled(s => ChoicePrefab("ChoiceSquaredTextExecuted", s));
        tvm.choiceTrapezoidTextExecutedPrefab = Scaled(s => ChoicePrefab("ChoiceTrapezoidTextExecuted", s));
        tvm.choiceTrapezoidLargeTextExecutedPrefab = Scaled(s => ChoicePrefab("ChoiceTrapezoidLargeTextExecuted", s));
        tvm.choiceTrapezoidFastForwardPrefab = Scaled(FastForwardChoicePrefab);
        tvm.choiceTrapezoidRewindPrefab = Scaled(RewindChoicePrefab);
        tvm.choiceSidePrefab = Prefab("ChoiceSide");
        tvm.choiceSidePrefab.AddComponent<CanvasGroup>();
        tvm.choiceSidePrefab.AddComponent<LayoutElement>();
        tvm.choiceSidePrefab.AddComponent<ChoiceSideManager>();
        BuildSamples(tvm);

        BuildEvents(tvm);
        Fill(tvm);
        return tvm;
    }

    // Drops the blank objects that a generic Fill of the manager on owner may have made for the
    // fields built here.
    private static void ClearBlankFields(TransmissionViewManager tvm, Transform owner)
    {
        foreach (FieldInfo f in typeof(TransmissionViewManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Object value = f.GetValue(tvm) as Object;
            GameObject go = value is GameObject g ? g : value is Component c ? c.gameObject : null;
            if (go != null && !TransmissionShared.Contains(f.Name) && go.name == f.Name && go.transform.parent == owner)
            {
                Object.Destroy(go);
                f.SetValue(tvm, null);
            }
        }
    }

    // A relay marker with no path to move along (the moon's paths are drawn by nothing here).
    private static LROCManager Relay(string name, Transform parent)
    {
        LROCManager relay = Add<LROCManager>(name, parent, false);
        relay.activeImage = Add<Image>("ActiveImage", relay.transform);
        relay.inactiveImage = Add<Image>("InactiveImage", relay.transform);
        relay.glowImage = Add<Image>("GlowImage", relay.transform);
        return relay;
    }

    private static GameObject[] Scaled(System.Func<int, GameObject> make)
    {
        return Enumerable.Range(0, TransmissionScales).Select(make).ToArray();
    }

    private static TextMeshProUGUI TaggedText(string name, Transform parent, string tag)
    {
        TextMeshProUGUI text = Add<TextMeshProUGUI>(name, parent);
        text.tag = tag;
        return text;
    }

    private static Image TaggedImage(string name, Transform parent, string tag)
    {
        Image image = Add<Image>(name, parent);
        image.tag = tag;
        return image;
    }

    private static Sprite[] NpcIconSprites()
    {
        return Enumerable.Range(0, NpcIcons).Select(i => new Sprite { name = "npcIconSD" + i }).ToArray();
    }

    // A bubble of the feed: placed low in the transmission, with no height until the layout has
    // fitted it to its text.
    private static GameObject CommPrefab(string name, int scale)
    {
        GameObject prefab = Prefab(name + scale);
        RectTransform rect = (RectTransform)prefab.transform;
        rect.anchoredPosition = new Vector2(0.0f, -600.0f);
        rect.sizeDelta = new Vector2(800.0f, 0.0f);
        prefab.AddComponent<CommFitter>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<LayoutElement>();
        prefab.AddComponent<RectTransformAnchoredPosExt>();
        return prefab;
    }

    private static GameObject NpcCommPrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommNpc", scale);
        TaggedImage("NpcIcon", prefab.transform, "npcicon");
        TaggedText("NpcName", prefab.transform, "npcname");
        TaggedText("NpcText", prefab.transform, "npctext");
        prefab.AddComponent<CommNpcManager>().npcIconSpritesSD = NpcIconSprites();
        return prefab;
    }

    private static GameObject BioCommPrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommBio", scale);
        TaggedImage("NpcIcon", prefab.transform, "npcicon");
        TaggedText("NpcName", prefab.transform, "npcname");
        TaggedText("BioInfo", prefab.transform, "bioinfo");
        prefab.AddComponent<CommBioManager>().npcIconSpritesSD = NpcIconSprites();
        return prefab;
    }

    private static GameObject ChoiceCommPrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommChoice", scale);
        Add<TextMeshProUGUI>("ChoiceText", prefab.transform);
        prefab.AddComponent<CommChoiceManager>();
        return prefab;
    }

    // A system line (also the sample line, on the other side): its icon, text, cursor and end image.
    private static GameObject SystemCommPrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommSystem", scale);
        SystemIconAnimationManager icon = Add<SystemIconAnimationManager>("SystemIcon", prefab.transform);
        icon.circles = Add<Image>("Circles", icon.transform);
        icon.starShip = Add<Image>("StarShip", icon.transform);
        icon.planetSmallPivot = New("PlanetSmallPivot", icon.transform);
        icon.planetSmall = Add<Image>("PlanetSmall", icon.planetSmallPivot.transform);
        icon.planetBigPivot = New("PlanetBigPivot", icon.transform);
        icon.planetBig = Add<Image>("PlanetBig", icon.planetBigPivot.transform);
        icon.activatedSD = new Sprite { name = "systemIconActivatedSD" };
        icon.activatedHD = new Sprite { name = "systemIconActivatedHD" };
        icon.deactivatedSD = new Sprite { name = "systemIconDeactivatedSD" };
        icon.deactivatedHD = new Sprite { name = "systemIconDeactivatedHD" };
        Add<TextMeshProUGUI>("SystemText", prefab.transform);
        CommSystemManager manager = prefab.AddComponent<CommSystemManager>();
        manager.cursor = Add<Image>("Cursor", prefab.transform);
        manager.postTypeAnimation = Add<Image>("PostTypeAnimation", prefab.transform, false);
        return prefab;
    }

    // The timer notice: its notice and ETA texts, then its status and fast-forward buttons.
    private static GameObject TimerNoticePrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommTimerNotice", scale);
        Add<TextMeshProUGUI>("NoticeText", prefab.transform);
        Add<TextMeshProUGUI>("EtaText", prefab.transform);
        ButtonWithText("StatusUpdateButton", prefab.transform, "");
        ButtonWithText("FastForwardButton", prefab.transform, "");
        prefab.AddComponent<CommTimerNoticeManager>();
        return prefab;
    }

    private static GameObject GameOverPrefab(int scale)
    {
        GameObject prefab = CommPrefab("CommGameOver", scale);
        CommGameOverManager manager = prefab.AddComponent<CommGameOverManager>();
        GameObject typed = New("GameOverText", prefab.transform);
        Add<TextMeshProUGUI>("Text", typed.transform);
        manager.typedTextManagerSimplified = typed.AddComponent<TypedTextManagerSimplified>();
        manager.rewindButton = ButtonWithText("RewindButton", prefab.transform, "");
        prefab.AddComponent<EventSystemObjectSelectorManual>().firstObjectToSelect = manager.rewindButton.gameObject;
        return prefab;
    }

    private static Button ButtonWithText(string name, Transform parent, string text)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        Add<TextMeshProUGUI>("Text", button.transform).text = text;
        return button;
    }

    // A choice button: the text of the option on it; ChoiceTextManager adds the click listener.
    private static GameObject ChoicePrefab(string name, int scale)
    {
        GameObject prefab = Prefab(name + scale);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<LayoutElement>();
        Add<TextMeshProUGUI>("ChoiceText", prefab.transform);
        prefab.AddComponent<ChoiceTextManager>();
        return prefab;
    }

    private static GameObject FastForwardChoicePrefab(int scale)
    {
        GameObject prefab = Prefab("ChoiceTrapezoidFastForward" + scale);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<LayoutElement>();
        prefab.AddComponent<ChoiceFastForwardManager>();
        return prefab;
    }

    private static GameObject RewindChoicePrefab(int scale)
    {
        GameObject prefab = Prefab("ChoiceTrapezoidRewind" + scale);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<LayoutElement>();
        prefab.AddComponent<ChoiceRewindManager>();
        return prefab;
    }
}

/// <summary>
/// Stands in for the layout that fits a bubble to its text: once a frame has run, a bubble with no
/// height yet takes one line height for every 60 characters of its texts.
/// </summary>
public class CommFitter : MonoBehaviour
{
    private const float LineHeight = 30.0f;
    private const int LineLength = 60;

    private void LateUpdate()
    {
        RectTransform rect = (RectTransform)transform;
        if (rect.sizeDelta.y > 0.0f)
        {
            return;
        }
        int lines = 0;
        foreach (TextMeshProUGUI text in GetComponentsInChildren<TextMeshProUGUI>())
        {
            lines += (text.text.Length + LineLength - 1) / LineLength;
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, (lines > 0 ? lines : 1) * LineHeight);
    }
}

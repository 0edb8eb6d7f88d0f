// The parts of the scenes for settings, save slots, extras and tutorials: their popups, the
// localised labels of the menu and the popups, the back key and the controller navigation.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The scene's "On Value Changed" of a slider, which the stand-in slider lacks: it calls the
    /// listener in the frame after the value changed, whoever changed it.
    /// </summary>
    public class SliderValueChanged : MonoBehaviour
    {
        public Slider slider;
        public Action<float> listener;
        private float last = float.NaN;

        private void Update()
        {
            if (slider.value != last)
            {
                last = slider.value;
                listener(last);
            }
        }
    }

    // Helpers of these parts -----------------------------------------------------------------

    /// <summary>Gives c's object a LocalizationManager with the strings table's row.</summary>
    private static T Localized<T>(T c, int row) where T : Component
    {
        c.gameObject.AddComponent<LocalizationManager>().stringIndex = row;
        return c;
    }

    private static TextMeshProUGUI Label(string name, Transform parent, int row)
    {
        return Localized(Label(name, parent, ""), row);
    }

    private static Button MakeButton(string name, Transform parent, int row, UnityAction onClick)
    {
        return Localized(MakeButton(name, parent, "", onClick), row);
    }

    /// <summary>
    /// A toggle, clicked as a button: a click turns it on and calls its listener, as the scene's
    /// toggle in a group does.
    /// </summary>
    private static Toggle MakeToggle(string name, Transform parent, int row, Action<bool> onValueChanged)
    {
        Button button = MakeButton(name, parent, row, null);
        Toggle toggle = button.gameObject.AddComponent<Toggle>();
        button.onClick.AddListener(() => { toggle.isOn = true; onValueChanged(true); });
        return toggle;
    }

    private static Slider MakeSlider(string name, Transform parent, Action<float> onValueChanged)
    {
        Slider slider = Add<Slider>(name, parent);
        SliderValueChanged changed = slider.gameObject.AddComponent<SliderValueChanged>();
        changed.slider = slider;
        changed.listener = onValueChanged;
        return slider;
    }

    /// <summary>Explicit navigation from each selectable to the next one down, and back up.</summary>
    private static void NavigateVertically(params Selectable[] column)
    {
        for (int i = 0; i < column.Length; i++)
        {
            Navigation nav = column[i].navigation;
            nav.mode = Navigation.Mode.Explicit;
            nav.selectOnUp = i > 0 ? column[i - 1] : null;
            nav.selectOnDown = i < column.Length - 1 ? column[i + 1] : null;
            column[i].navigation = nav;
        }
    }

    /// <summary>When the event fires, each button of the row goes left and right to its neighbours, up to up.</summary>
    private static void NavigateFooterOn(string eventTrigger, Selectable up, Selectable[] row)
    {
        for (int i = 0; i < row.Length; i++)
        {
            NavigationOverrideManager navigation = row[i].gameObject.AddComponent<NavigationOverrideManager>();
            navigation.eventTrigger = eventTrigger;
            navigation.selectOnUpOverride = up;
            navigation.selectOnLeftOverride = i > 0 ? row[i - 1] : null;
            navigation.selectOnRightOverride = i < row.Length - 1 ? row[i + 1] : null;
        }
    }

    /// <summary>The first object the controller selects when the popup opens, and the one it goes back to.</summary>
    private static void SelectOnEnable(GameObject popup, Selectable first, Selectable previous)
    {
        EventSystemObjectSelector selector = popup.AddComponent<EventSystemObjectSelector>();
        selector.firstObjectToSelect = first.gameObject;
        selector.previousLevelObjectToSelect = previous != null ? previous.gameObject : null;
    }

    // The first scene ------------------------------------------------------------------------

    /// <summary>The window mode: it applies the stored mode and keeps itself across scenes.</summary>
    private static void BuildStartSettings()
    {
        Add<WindowModeManager>("WindowModeManager");
    }

    // "SceneMain" ----------------------------------------------------------------------------

    /// <summary>The settings, saves and extras popups of the common view, inactive.</summary>
    private static void BuildCommonPopups(CommonViewManager common)
    {
        Transform parent = common.transform;

        PopupSettingsManager settings = Add<PopupSettingsManager>("PopupSettings", parent, false);
        Transform s = settings.transform;
        Label("LanguageLabel", s, 11);
        Button language = MakeButton("ButtonLanguage", s, "", settings.OnNextLanguageClick);
        settings.languageName = language.GetComponentInChildren<TextMeshProUGUI>(true);
        Label("SpeedLabel", s, 12);
        Button speed = MakeButton("ButtonSpeed", s, "", settings.OnNextSpeedClick);
        settings.speedName = speed.GetComponentInChildren<TextMeshProUGUI>(true);
        settings.windowModeBlock = New("WindowModeBlock", s);
        Label("WindowModeLabel", settings.windowModeBlock.transform, 13);
        Button windowMode = MakeButton("ButtonWindowMode", settings.windowModeBlock.transform, "", settings.OnWindowModeChange);
        settings.windowModeName = windowMode.GetComponentInChildren<TextMeshProUGUI>(true);
        settings.censoringBlock = New("CensoringBlock", s);
        Label("CensoringLabel", settings.censoringBlock.transform, 14);
        Button censoring = MakeButton("ButtonCensoring", settings.censoringBlock.transform, "", settings.OnCensoringModeChange);
        settings.censoringText = censoring.GetComponentInChildren<TextMeshProUGUI>(true);
        settings.musicSlider = MakeSlider("SliderMusic", s, v => AudioManager.Instance.SetMusicVol(v));
        settings.sfxSlider = MakeSlider("SliderSfx", s, v => AudioManager.Instance.SetSfxVol(v));
        settings.restorePurchaseBlock = New("RestorePurchaseBlock", s);
        MakeButton("ButtonRestorePurchase", settings.restorePurchaseBlock.transform, 15, settings.OnRestorePurchaseClick);
        settings.signInBlock = New("SignInBlock", s);
        settings.signInButton = MakeButton("ButtonSignIn", settings.signInBlock.transform, 16, settings.OnSignInClick).gameObject;
        settings.signOutButton = MakeButton("ButtonSignOut", settings.signInBlock.transform, 17, settings.OnSignOutClick).gameObject;
        Label("VersionLabel", s, 18);
        settings.version = Label("Version", s, "");
        Button settingsClose = MakeButton("ButtonClose", s, 10, settings.OnCloseClick);
        NavigateVertically(language, speed, windowMode, censoring, settings.musicSlider, settings.sfxSlider, settingsClose);
        common.popupSettings = settings.gameObject;

        PopupSavesManager saves = Add<PopupSavesManager>("PopupSaves", parent, false);
        Transform v = saves.transform;
        saves.slot1 = MakeToggle("Slot1", v, 20, saves.Slot1Toggled);
        saves.reset1 = MakeButton("ButtonReset1", v, 23, saves.ResetSlotClicked);
        saves.slot2 = MakeToggle("Slot2", v, 21, saves.Slot2Toggled);
        saves.reset2 = MakeButton("ButtonReset2", v, 23, saves.ResetSlotClicked);
        saves.slot3 = MakeToggle("Slot3", v, 22, saves.Slot3Toggled);
        saves.reset3 = MakeButton("ButtonReset3", v, 23, saves.ResetSlotClicked);
        Button savesClose = MakeButton("ButtonClose", v, 10, saves.OnCloseClick);
        saves.popupProfileSwitch = common.popupProfileSwitch;
        saves.popupProfileReset = common.popupProfileReset;
        NavigateVertically(saves.slot1.GetComponent<Button>(), saves.slot2.GetComponent<Button>(), saves.slot3.GetComponent<Button>(), savesClose);
        common.popupSaves = saves.gameObject;

        PopupExtrasManager extras = Add<PopupExtrasManager>("PopupExtras", parent, false);
        Transform e = extras.transform;
        Button support = MakeButton("ButtonSupport", e, 26, extras.OnSupportClick);
        Button privacy = MakeButton("ButtonPrivacy", e, 27, extras.OnPrivacyClick);
        Button rate = MakeButton("ButtonRate", e, 28, extras.OnRateClick);
        Button follow = MakeButton("ButtonFollow", e, 29, extras.OnTwitterClick);
        Button news = MakeButton("ButtonNews", e, 30, extras.OnFacebookClick);
        Button extrasClose = MakeButton("ButtonClose", e, 10, extras.OnCloseClick);
        NavigateVertically(support, privacy, rate, follow, news, extrasClose);
        common.popupExtras = extras.gameObject;

        // The profile popups that Scenes.Main.cs built: their texts from the strings table.
        foreach (ModalPopupManager popup in new[] { common.popupProfileSwitch, common.popupProfileReset })
        {
            Localized(popup.GetComponentInChildren<TextMeshProUGUI>(true), popup == common.popupProfileSwitch ? 24 : 25);
            Localized(popup.transform.Find("ButtonYes"), 8);
            Localized(popup.transform.Find("ButtonNo"), 9);
        }
    }

    /// <summary>
    /// A tutorial popup, inactive: its text (a row of the strings table) and its OK button, which
    /// calls onClose; with an action, a second button (its label's row) that calls it.
    /// </summary>
    public static GameObject BuildTutorialPopup(string name, Transform parent, int textRow, UnityAction onClose, int actionRow = -1, UnityAction onAction = null)
    {
        PopupTutorialManager popup = Add<PopupTutorialManager>(name, parent, false);
        Label("Message", popup.transform, textRow);
        Button ok = MakeButton("ButtonOk", popup.transform, 39, onClose);
        if (onAction != null)
        {
            NavigateVertically(ok, MakeButton("ButtonAction", popup.transform, actionRow, onAction));
        }
        SelectOnEnable(popup.gameObject, ok, null);
        return popup.gameObject;
    }

    /// <summary>The transmission view's four tutorial popups, closed by the view's own handlers.</summary>
    private static void BuildTutorialPopups(TransmissionViewManager transmission)
    {
        Transform parent = transmission.transform;
        transmission.popupTutorialArchive = BuildTutorialPopup("PopupTutorialArchive", parent, 35, transmission.OnTutorialArchiveClose);
        transmission.popupTutorialSkipDialogue = BuildTutorialPopup("PopupTutorialSkipDialogue", parent, 36, transmission.OnTutorialSkipDialogueClose);
        transmission.popupTutorialTimers = BuildTutorialPopup("PopupTutorialTimers", parent, 37, transmission.OnTutorialTimersClose,
            40, transmission.OnTutorialTimersCloseAndFastForward);
        transmission.popupTutorialRewind = BuildTutorialPopup("PopupTutorialRewind", parent, 38, transmission.OnTutorialRewindClose,
            44, transmission.OnTutorialRewindCloseAndShowRewindPopup);
    }

    /// <summary>
    /// The menu's labels from the strings table, and the controller's
    /// navigation: the footer in a row, the popups' first selections, the menu's overrides.
    /// </summary>
    private static void BuildMainNavigation(MainViewManager main, CommonViewManager common)
    {
        Transform footer = common.transform.Find("Footer");
        string[] names = { "ButtonBack", "ButtonArchive", "ButtonConnection", "ButtonSettings", "ButtonSaves", "ButtonExtras", "ButtonContinue" };
        int[] rows = { 6, 1, 2, 4, 5, 3, 40 };
        Selectable[] row = new Selectable[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            row[i] = Localized(footer.Find(names[i]).GetComponent<Button>(), rows[i]);
            row[i].gameObject.AddComponent<ControllerHighlightManager>();
        }
        // Left and right walk the buttons that show: never Connection, Extras where the channel
        // has them, Continue in the transmission while it is scrolled back, Archive there once a
        // sample is received. The row with them all is set now, for the buttons that are hidden
        // when their view's event sets the row without them.
        Selectable extras = FeatureSet.ExtrasAvailable() ? row[5] : null;
        Selectable[] full = new[] { row[0], row[1], row[3], row[4], extras, row[6] }.Where(s => s != null).ToArray();
        for (int i = 0; i < full.Length; i++)
        {
            Navigation nav = full[i].navigation;
            nav.mode = Navigation.Mode.Explicit;
            nav.selectOnLeft = i > 0 ? full[i - 1] : null;
            nav.selectOnRight = i < full.Length - 1 ? full[i + 1] : null;
            full[i].navigation = nav;
        }

        // On the menu, up from the footer goes to the incoming-transmission button, and down
        // from it to the footer's back button.
        Button incoming = Localized(main.transmissionButton.GetComponent<Button>(), 43);
        Navigation down = incoming.navigation;
        down.mode = Navigation.Mode.Explicit;
        down.selectOnDown = row[0];
        incoming.navigation = down;
        NavigateFooterOn("NavOverrideOnMainViewEnabled", incoming, full.Where(s => s != row[1] && s != row[6]).ToArray());
        NavigateFooterOn("NavOverrideOnTransmissionViewEnabled", null, full.Where(s => s != row[1]).ToArray());
        NavigateFooterOn("NavOverrideOnTransmissionViewEnabledAndArchiveEnabled", null, full);
        foreach (Selectable button in row)
        {
            NavigationOnUpOverrideManager up = button.gameObject.AddComponent<NavigationOnUpOverrideManager>();
            up.selectOnUpOverride = incoming;
            up.eventTrigger = "NavOverrideOnMainViewEnabled";
        }
        SelectOnEnable(main.gameObject, incoming, null);

        SelectOnEnable(common.popupSettings, common.popupSettings.GetComponentInChildren<Button>(true), row[3]);
        SelectOnEnable(common.popupSaves, common.popupSaves.GetComponentInChildren<Button>(true), row[4]);
        SelectOnEnable(common.popupExtras, common.popupExtras.GetComponentInChildren<Button>(true), row[5]);

        foreach (ModalPopupManager popup in new[] { main.popupExit, main.popupOwnerChanged, common.popupProfileSwitch, common.popupProfileReset })
        {
            Button[] buttons = popup.GetComponentsInChildren<Button>(true);
            NavigateVertically(buttons);
            SelectOnEnable(popup.gameObject, buttons[0], null);
        }
        Localized(main.popupExit.GetComponentInChildren<TextMeshProUGUI>(true), 7);
        Localized(main.popupExit.transform.Find("ButtonYes"), 8);
        Localized(main.popupExit.transform.Find("ButtonNo"), 9);
        Localized(main.popupOwnerChanged.GetComponentInChildren<TextMeshProUGUI>(true), 59);
        Localized(main.popupOwnerChanged.transform.Find("ButtonClose"), 39);
    }
}

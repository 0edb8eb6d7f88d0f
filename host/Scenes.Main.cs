// The builders of "SceneLoadingSatlink" and "SceneMain".
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    // Helpers of these scenes ----------------------------------------------------------------

    private static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        // Fixed text with no LocalizationManager, unlike the stringIndex overload of Label.
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The Image gives the button a graphic. A null text adds no "Text" child, and a null onClick
    /// adds no listener, so the caller can wire the click later.
    /// </summary>
    private static Button MakeButton(string name, Transform parent, string text, UnityAction onClick, bool active = true)
    {
        GameObject go = New(name, parent, active);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (text != null)
        {
            Label("Text", go.transform, text);
        }
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>A fader: the manager, with its full-screen image (black, opaque) as a child.</summary>
    private static FaderManager Fader(string name, Transform parent)
    {
        FaderManager fader = Add<FaderManager>(name, parent);
        Add<Image>("FaderImage", fader.transform).color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        return fader;
    }

    /// <summary>A modal popup, inactive: its message first, then its buttons.</summary>
    private static ModalPopupManager Popup(string name, Transform parent, string message, params Button[] buttons)
    {
        // The popup is built inactive. Its buttons, made with no parent, are moved under it after
        // the message, so the message is its first child; SetParent with false keeps their local
        // placement.
        ModalPopupManager popup = Add<ModalPopupManager>(name, parent, false);
        Label("Message", popup.transform, message);
        foreach (Button button in buttons)
        {
            button.transform.SetParent(popup.transform, false);
        }
        return popup;
    }

    private static ImageEffectsSelector EffectsCamera(string name, Transform parent = null)
    {
        // The camera and its effects selector share one object; the selector is returned so
        // callers can hand it to managers and reach the camera through it.
        GameObject go = New(name, parent);
        go.AddComponent<Camera>();
        return go.AddComponent<ImageEffectsSelector>();
    }

    // "SceneLoadingSatlink" ------------------------------------------------------------------

    /// <summary>The HD art that the satlink loader preloads for the menu (Resources/).</summary>
    private static readonly string[] HdSpriteNames = { "main_background@HD", "main_side@HD" };

    private static void BuildLoadingSatlink()
    {
        // The camera and the canvas are built inactive and switched on only at the end. Their
        // components therefore wake with every field already set.
        GameObject camera = New("SatlinkCamera", null, false);
        camera.AddComponent<Camera>();
        camera.AddComponent<ImageEffectsSelector>();
        camera.AddComponent<LoadingSatlinkGlitchManager>();

        // The loader keeps its own root object into "SceneMain" (DontDestroyOnLoad).
        GameObject canvas = New("SatlinkCanvas", null, false);
        canvas.AddComponent<Canvas>();
        LoadSceneMain loader = canvas.AddComponent<LoadSceneMain>();
        // The loader gets its own list copied from the array.
        loader.hdSpriteNames = new List<string>(HdSpriteNames);
        loader.loadingBar = Add<Slider>("LoadingBar", canvas.transform);
        // The status text starts empty.
        loader.statusText = Label("StatusText", canvas.transform, "");
        loader.antennasManager = Add<AnimatedAntennasManager>("Antennas", canvas.transform);
        loader.antennasManager.antenna0 = Add<Image>("Antenna0", loader.antennasManager.transform);
        loader.antennasManager.antenna1 = Add<Image>("Antenna1", loader.antennasManager.transform);
        loader.fader = Fader("Fader", canvas.transform);

        camera.SetActive(true);
        canvas.SetActive(true);
    }

    // "SceneMain" ----------------------------------------------------------------------------

    private static void BuildMain()
    {
        // The event system carries both input modules together with the manager.
        GameObject eventSystem = New("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<StandaloneInputModule>();
        eventSystem.AddComponent<StandaloneInputModuleExt>();
        eventSystem.AddComponent<EventSystemManager>();

        ImageEffectsSelector commonViewCameraVFX = EffectsCamera("CommonViewCamera");
        ImageEffectsSelector mainViewCameraVFX = EffectsCamera("MainViewCamera");

        // The common view: the footer and the shared popups, over every view.
        GameObject commonView = New("CommonView", null, false);
        // The common view stays inactive until the end of BuildMain.
        Canvas commonViewCanvas = commonView.AddComponent<Canvas>();
        CommonViewManager common = commonView.AddComponent<CommonViewManager>();
        // The back key on this view raises the footer's event; popups wired below raise
        // "OnSystemBackButton" instead.
        commonView.AddComponent<SystemBackButtonManager>().triggerEvent = "OnSystemBackButtonFooter";
        // The shared fader sits on a canvas of its own, over every view, so that it fades while
        // the views under it come and go.
        GameObject faderCanvas = New("FaderCanvas");
        faderCanvas.AddComponent<Canvas>();
        // This one fader is handed to the common view, the main view and the transmission view.
        FaderManager fader = Fader("Fader", faderCanvas.transform);
        common.fader = fader;
        common.imageEffectsCommonViewCameraVFX = commonViewCameraVFX;
        // Left empty here; the transmission builder sets it to the first relay's name.
        common.logSatName = Label("LogSatName", commonView.transform, "");

        Transform footer = New("Footer", commonView.transform).transform;
        Button footerBack = MakeButton("ButtonBack", footer, "Back", common.OnBackButtonClick);
        Button footerSettings = MakeButton("ButtonSettings", footer, "Settings", common.OnSettingsClick);
        Button footerSaves = MakeButton("ButtonSaves", footer, "Saves", common.OnSavesClick);
        Button footerExtras = MakeButton("ButtonExtras", footer, "Extras", common.OnExtrasClick);
        common.footerExtrasButton = footerExtras.gameObject;
        common.footerExtrasDivider = New("ExtrasDivider", footer);
        // Archive and Continue start hidden and without listeners; their clicks are added once the
        // transmission manager exists.
        Button footerArchive = MakeButton("ButtonArchive", footer, "Archive", null, false);
        GameObject footerArchiveDivider = New("ArchiveDivider", footer, false);
        Button footerContinue = MakeButton("ButtonContinue", footer, "Continue", null, false);
        common.footerContinueButton = footerContinue.gameObject;
        common.footerContinueDivider = New("ContinueDivider", footer, false);
        // Only this divider gets an Image, because the transmission view reads it through
        // GetComponent<Image>.
        common.footerContinueDivider.AddComponent<Image>();
        common.buttonConnection = MakeButton("ButtonConnection", footer, "Connection", common.OnConnectionClick, false).gameObject;
        common.buttonConnectionDivider = New("ConnectionDivider", footer, false);

        // The Yes and No buttons are made with no parent and moved under the popup by Popup.
        common.popupProfileSwitch = Popup("PopupProfileSwitch", commonView.transform, "Switch profile?",
            MakeButton("ButtonYes", null, "Yes", common.OnPopupProfileSwitchYes),
            MakeButton("ButtonNo", null, "No", common.OnPopupProfileSwitchNo));
        common.popupProfileReset = Popup("PopupProfileReset", commonView.transform, "Reset profile?",
            MakeButton("ButtonYes", null, "Yes", common.OnPopupProfileResetYes),
            MakeButton("ButtonNo", null, "No", common.OnPopupProfileResetNo));
        // This runs before Fill, so the popups it builds are in place when Fill sees the common
        // view's fields.
        BuildCommonPopups(common);
        // The other popups (rewind, remove ads, unlock, connection, the invisible block) stay
        // blank inactive objects for now.
        Fill(common);

        // The other views, inactive: each is shown by a fade from the main view.
        GameObject signInView = New("SignInView", null, false);
        // Each of these views is an inactive root object whose manager's fields Fill sets.
        Fill(signInView.AddComponent<SignInViewManager>());
        GameObject adsView = New("AdsView", null, false);
        Fill(adsView.AddComponent<AdsViewManager>());
        GameObject purchasingView = New("PurchasingView", null, false);
        Fill(purchasingView.AddComponent<PurchasingViewManager>());

        // The main view: the menu with the incoming-transmission button.
        GameObject mainView = New("MainView", null, false);
        mainView.AddComponent<Canvas>();
        MainViewManager main = Add<MainViewManager>("MainViewManager", mainView.transform);
        // The manager's own object is switched off as well and is switched on again only after
        // every field is wired.
        main.gameObject.SetActive(false);
        Transform menu = main.transform;
        main.commonView = commonView;
        main.signInView = signInView;
        main.adsView = adsView;
        main.purchasingView = purchasingView;
        main.fader = fader;
        main.imageEffectsCommonViewCameraVFX = commonViewCameraVFX;
        main.imageEffectsMainViewCameraVFX = mainViewCameraVFX;
        main.commonViewCamera = commonViewCameraVFX.GetComponent<Camera>();
        main.commonViewCanvas = commonViewCanvas;
        main.sideAndHeader = New("SideAndHeader", menu, false);
        main.sideFade = New("SideFade", menu, false);
        main.panelLog = New("PanelLog", menu, false);

        // Hidden at first; a click opens the transmission view.
        Button incoming = MakeButton("ButtonIncomingTransmission", menu, "Incoming transmission", main.ShowTransmissionView, false);
        incoming.gameObject.AddComponent<CanvasGroup>();
        main.transmissionButton = incoming.gameObject;
        main.transmissionButtonManager = incoming.gameObject.AddComponent<IncomingButtonManager>();

        // The footer's archive and continue buttons: the menu hides them, the transmission view
        // shows them.
        main.archiveButton = footerArchive.gameObject;
        // These are the footer's own objects, so the main view and the transmission view both work
        // on the same ones.
        main.archiveButtonDivider = footerArchiveDivider;
        main.buttonContinue = footerContinue.gameObject;
        // This is the common view's divider, shared rather than copied.
        main.buttonContinueDivider = common.footerContinueDivider;

        // Both popups are made inactive under the menu, with their buttons wired to the main
        // view's handlers.
        main.popupExit = Popup("PopupExit", menu, "Exit the game?",
            MakeButton("ButtonYes", null, "Yes", main.OnExitPopupYes),
            MakeButton("ButtonNo", null, "No", main.OnExitPopupNo));
        main.popupOwnerChanged = Popup("PopupOwnerChanged", menu, "This save now belongs to another player.",
            MakeButton("ButtonClose", null, "OK", main.OnOwnerChangePopupClose));

        // The transmission view: its manager waits inactive, wired to the shared objects; its own
        // parts are blank for now.
        GameObject transmissionView = New("TransmissionView", null, false);
        TransmissionViewManager transmission = transmissionView.AddComponent<TransmissionViewManager>();
        transmission.commonView = commonView;
        transmission.mainView = mainView;
        transmission.purchasingView = purchasingView;
        transmission.signInView = signInView;
        transmission.adsView = adsView;
        transmission.sideAndHeader = main.sideAndHeader;
        transmission.sideFade = main.sideFade;
        transmission.panelLog = main.panelLog;
        transmission.fader = fader;
        transmission.archiveButton = main.archiveButton;
        transmission.archiveButtonDivider = main.archiveButtonDivider;
        transmission.imageEffectsCommonViewCameraVFX = commonViewCameraVFX;
        transmission.commonViewCamera = main.commonViewCamera;
        transmission.commonViewCanvas = commonViewCanvas;
        // The shared footer objects are handed over by component, so the Button and the Image
        // looked up here must be present.
        transmission.buttonContinue = main.buttonContinue.GetComponent<Button>();
        transmission.buttonContinueDivider = main.buttonContinueDivider.GetComponent<Image>();
        transmission.footerBackButton = footerBack;
        transmission.footerArchiveButton = footerArchive;
        transmission.footerExtrasButton = footerExtras;
        transmission.footerProfilesButton = footerSaves;
        transmission.footerSettingsButton = footerSettings;
        // Fill runs before BuildTransmissionView, and the manager it returns replaces the local
        // one. The tutorial popups and the listeners below are therefore attached to the returned
        // manager.
        Fill(transmission);
        transmission = BuildTransmissionView(transmission);
        BuildTutorialPopups(transmission);
        // The footer buttons built without listeners get their clicks only here, once the
        // transmission manager exists.
        footerArchive.onClick.AddListener(transmission.OnArchiveOpenIntentWithBlock);
        footerContinue.onClick.AddListener(transmission.OnContinueClick);
        main.transmissionView = transmissionView;
        BuildMainStore(main, common, transmission);

        // The scene manager stays inactive until the end, like the views it points to.
        SceneMainManager scene = Add<SceneMainManager>("SceneMainManager", null, false);
        scene.mainView = mainView;
        // Swaps the art for its HD or SD version; the satlink loader goes once it has run.
        scene.gameObject.AddComponent<HDTrigger>();

        // Navigation is wired only after the store, the transmission view and the popups exist.
        BuildMainNavigation(main, common);
        // A popup over the transmission holds the story while it shows, and closes on the back
        // key, after the footer's back key (which the open popup holds) has had its turn.
        common.popupProfileSwitch.gameObject.AddComponent<TransmissionSemaphore>();
        // The profile popups get only the semaphore; the back key is wired for the popups in the
        // list below.
        common.popupProfileReset.gameObject.AddComponent<TransmissionSemaphore>();
        // Every field in this list must hold an object by now, from BuildCommonPopups, Fill or
        // BuildTutorialPopups; a null entry would fail on AddComponent.
        foreach (GameObject popup in new[] { common.rewindPopup, common.removeAdsPopup, common.popupUnlockCombo,
            common.popupUnlockIap, common.popupSettings, common.popupExtras, common.popupSaves, transmission.popupTutorialArchive,
            transmission.popupTutorialRewind, transmission.popupTutorialSkipDialogue, transmission.popupTutorialTimers })
        {
            popup.AddComponent<TransmissionSemaphore>();
            popup.AddComponent<SystemBackButtonManager>().triggerEvent = "OnSystemBackButton";
        }
        // Switched on in this order: the menu's manager, then the common view, then the scene
        // manager last.
        main.gameObject.SetActive(true);
        commonView.SetActive(true);
        scene.gameObject.SetActive(true);
    }
}

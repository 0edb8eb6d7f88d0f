// The store, ads, sign-in, cloud and notification parts of the scenes: the managers kept across
// scenes (built in the first scene), and the views and offer popups of "SceneMain".
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The first scene ------------------------------------------------------------------------

    /// <summary>The managers that keep themselves across scenes (DontDestroyOnLoad in Awake).</summary>
    private static void BuildStartStore()
    {
        // Each type gets its own new active object at the scene root, named after the type.
        // AddComponent(Type) is used because the list holds Type values. Unity's DontDestroyOnLoad
        // applies only to root objects, so these objects must not be given a parent.
        foreach (Type kept in new[]
        {
            typeof(PurchaseManager), typeof(AdsManager), typeof(App42), typeof(OwnerChangeManager), typeof(FocusTrigger),
            typeof(NotificationsManager), typeof(FacebookManager), typeof(WindowModeManager)
        })
        {
            New(kept.Name).AddComponent(kept);
        }
    }

    // "SceneMain" ----------------------------------------------------------------------------

    /// <summary>
    /// The cloud view and the views shown over it (purchasing, ads, sign-in, timer validation),
    /// each an inactive root with its manager on a child, as the managers leave through
    /// transform.parent; and the offer popups of the common view. They take the place of the
    /// blank objects that the main scene's builder gave these fields.
    /// </summary>
    private static void BuildMainStore(MainViewManager main, CommonViewManager common, TransmissionViewManager transmission)
    {
        // The main view is taken as the parent of the main manager's object. The transmission view
        // is the transmission manager's own object, not its parent.
        GameObject mainView = main.transform.parent.gameObject;
        GameObject transmissionView = transmission.gameObject;

        // One inactive root is shared by all four store views below through their cloudView
        // fields. It has no parent, so none of the views contains it.
        GameObject cloudView = New("CloudView", null, false);
        cloudView.AddComponent<Canvas>();
        CloudViewManager cloud = cloudView.AddComponent<CloudViewManager>();
        // The logo's CanvasGroup sits on an active child of the inactive cloud root, so it shows
        // once the root is activated.
        cloud.logoCanvasGroup = Add<CanvasGroup>("CloudLogo", cloudView.transform);

        // The two placeholders are read as arguments and destroyed inside StoreView, before both
        // fields are pointed at the new root.
        PurchasingViewManager purchasing = StoreView<PurchasingViewManager>("PurchasingView", main.purchasingView, transmission.purchasingView);
        purchasing.cloudView = cloudView;
        purchasing.mainView = mainView;
        purchasing.transmissionView = transmissionView;
        // The state label starts with empty text.
        purchasing.textPurchaseState = Label("TextPurchaseState", purchasing.transform, "");
        // Retry and Close go to the manager's retry and leave handlers. The buttons are made with
        // a null parent, so where they end up is left to Popup.
        purchasing.popupError = Popup("PopupError", purchasing.transform, "",
            MakeButton("ButtonRetry", null, "Retry", purchasing.OnPurchasingViewRetry),
            MakeButton("ButtonClose", null, "Close", purchasing.OnPurchasingViewLeave));
        purchasing.popupSuccess = Popup("PopupSuccess", purchasing.transform, "",
            MakeButton("ButtonClose", null, "OK", purchasing.OnPurchasingViewLeave));
        purchasing.fader = Fader("Fader", purchasing.transform);
        // The chained assignment points both menus' fields at the same inactive root, the
        // manager's parent. Activating it from either side opens one shared view.
        main.purchasingView = transmission.purchasingView = purchasing.transform.parent.gameObject;

        // This is built the same way as the purchasing view, with its own retry and leave
        // handlers.
        AdsViewManager ads = StoreView<AdsViewManager>("AdsView", main.adsView, transmission.adsView);
        ads.cloudView = cloudView;
        ads.mainView = mainView;
        ads.transmissionView = transmissionView;
        ads.textOperation = Label("TextOperation", ads.transform, "");
        ads.popupError = Popup("PopupError", ads.transform, "",
            MakeButton("ButtonRetry", null, "Retry", ads.OnAdsViewRetry),
            MakeButton("ButtonClose", null, "Close", ads.OnAdsViewLeave));
        ads.popupSuccess = Popup("PopupSuccess", ads.transform, "",
            MakeButton("ButtonClose", null, "OK", ads.OnAdsViewLeave));
        ads.fader = Fader("Fader", ads.transform);
        main.adsView = transmission.adsView = ads.transform.parent.gameObject;

        // This is built the same way again, wired to the sign-in handlers.
        SignInViewManager signIn = StoreView<SignInViewManager>("SignInView", main.signInView, transmission.signInView);
        signIn.cloudView = cloudView;
        signIn.mainView = mainView;
        signIn.transmissionView = transmissionView;
        signIn.textOperation = Label("TextOperation", signIn.transform, "");
        signIn.popupError = Popup("PopupError", signIn.transform, "",
            MakeButton("ButtonRetry", null, "Retry", signIn.OnSignInViewRetry),
            MakeButton("ButtonClose", null, "Close", signIn.OnSignInViewLeave));
        signIn.popupSuccess = Popup("PopupSuccess", signIn.transform, "",
            MakeButton("ButtonClose", null, "OK", signIn.OnSignInViewLeave));
        signIn.fader = Fader("Fader", signIn.transform);
        main.signInView = transmission.signInView = signIn.transform.parent.gameObject;

        // Only the transmission side has a placeholder here. This view gets no mainView and no
        // success popup, only the error popup with retry and close.
        TimerValidationViewManager timerValidation = StoreView<TimerValidationViewManager>("TimerValidationView", transmission.timerValidationView);
        timerValidation.cloudView = cloudView;
        timerValidation.transmissionView = transmissionView;
        timerValidation.textOperation = Label("TextOperation", timerValidation.transform, "");
        timerValidation.popupError = Popup("PopupError", timerValidation.transform, "",
            MakeButton("ButtonRetry", null, "Retry", timerValidation.OnTimerValidateViewRetry),
            MakeButton("ButtonClose", null, "Close", timerValidation.OnTimerValidateViewLeave));
        timerValidation.fader = Fader("Fader", timerValidation.transform);
        // As with the other views, the field holds the root rather than the manager's object.
        transmission.timerValidationView = timerValidation.transform.parent.gameObject;

        // The offers, inactive in the common view.
        Transform popups = common.transform;
        // OfferPopup destroys the common view's placeholder and builds the popup inactive under
        // the common view. The manager sits on the popup object itself.
        PopupUnlockIapManager unlockIap = OfferPopup<PopupUnlockIapManager>("PopupUnlockIap", popups, common.popupUnlockIap);
        unlockIap.iapTitleText = Label("IapTitle", unlockIap.transform, "Unlock");
        // The buy button gets the shine animation, and the close button does not.
        ShiningButton("ButtonUnlockNow", unlockIap.transform, "Unlock now", unlockIap.OnUnlockNowClick);
        MakeButton("ButtonClose", unlockIap.transform, "Close", unlockIap.OnCloseClick);
        // Unlike the store views, the field holds the popup object that carries the manager, not a
        // parent.
        common.popupUnlockIap = unlockIap.gameObject;

        // The combo offer adds a second path, an ad, with its own details label and button next to
        // the buy button.
        PopupUnlockComboManager unlockCombo = OfferPopup<PopupUnlockComboManager>("PopupUnlockCombo", popups, common.popupUnlockCombo);
        unlockCombo.iapTitleText = Label("IapTitle", unlockCombo.transform, "Unlock");
        unlockCombo.adsDetailsText = Label("AdsDetails", unlockCombo.transform, "");
        ShiningButton("ButtonUnlockNow", unlockCombo.transform, "Unlock now", unlockCombo.OnUnlockNowClick);
        MakeButton("ButtonWatchAd", unlockCombo.transform, "Watch an ad", unlockCombo.OnWatchAdClick);
        MakeButton("ButtonClose", unlockCombo.transform, "Close", unlockCombo.OnCloseClick);
        common.popupUnlockCombo = unlockCombo.gameObject;

        // This popup's field in the common view is named removeAdsPopup. It is read here for the
        // placeholder and written back below.
        PopupRemoveAdsManager removeAds = OfferPopup<PopupRemoveAdsManager>("PopupRemoveAds", popups, common.removeAdsPopup);
        removeAds.removeAdsTitleText = Label("RemoveAdsTitle", removeAds.transform, "Remove ads");
        ShiningButton("ButtonRemoveAds", removeAds.transform, "Remove ads", removeAds.OnRemoveAdsClick);
        MakeButton("ButtonClose", removeAds.transform, "Close", removeAds.OnCloseClick);
        common.removeAdsPopup = removeAds.gameObject;

        // The blinking time-hack notice, inactive.
        TimeHackNotification timeHack = Add<TimeHackNotification>("TimeHackNotification", transmissionView.transform, false);
        // The CanvasGroup goes on the notice's own inactive object, so it covers the fade, icon
        // and text children.
        timeHack.notificationCanvasGroup = timeHack.gameObject.AddComponent<CanvasGroup>();
        timeHack.fade = Add<Image>("Fade", timeHack.transform);
        timeHack.rewindIcon = Add<Image>("RewindIcon", timeHack.transform);
        timeHack.rewindText = Label("RewindText", timeHack.transform, "");

        // The trigger gets its own active root, apart from every view.
        New("App42LoadingTrigger").AddComponent<App42LoadingTrigger>();
    }

    /// <summary>
    /// A view: an inactive root with a canvas, and the manager on an active child; the blank
    /// objects that held its place go.
    /// </summary>
    private static T StoreView<T>(string name, params GameObject[] blanks) where T : Component
    {
        // Null entries are skipped. Unity's Object.Destroy takes effect at the end of the frame,
        // so a blank still exists until then.
        foreach (GameObject blank in blanks)
        {
            if (blank != null)
            {
                UnityEngine.Object.Destroy(blank);
            }
        }
        // The root is inactive and holds the Canvas. The manager goes on an active child named
        // after its type, for example "PurchasingViewManager", so it shows when the root is
        // activated.
        GameObject view = New(name, null, false);
        view.AddComponent<Canvas>();
        // The manager is returned, and callers reach the root through transform.parent.gameObject.
        return Add<T>(typeof(T).Name, view.transform);
    }

    /// <summary>An offer popup, inactive: its canvas group and slide animation, then the manager.</summary>
    private static T OfferPopup<T>(string name, Transform parent, GameObject blank) where T : Component
    {
        // A null blank, meaning no placeholder, is allowed.
        if (blank != null)
        {
            UnityEngine.Object.Destroy(blank);
        }
        // The popup is inactive under the given parent, and its components are added directly to
        // it.
        GameObject popup = New(name, parent, false);
        popup.AddComponent<CanvasGroup>();
        popup.AddComponent<PurchasePopupAnimation>();
        return popup.AddComponent<T>();
    }

    /// <summary>A purchase button with its shine sweeping across it.</summary>
    private static Button ShiningButton(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick)
    {
        // MakeButton builds the button first, then the shine component is added to the same
        // object. Its image is a child of the button.
        Button button = MakeButton(name, parent, text, onClick);
        PurchaseButtonAnimation shine = button.gameObject.AddComponent<PurchaseButtonAnimation>();
        shine.shining = Add<Image>("Shining", button.transform);
        return button;
    }
}

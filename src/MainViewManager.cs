/*
 * Runs the main menu view. On each enable it resets the UI, logs onboarding analytics, fades the
 * fader out, subscribes to navigation events and schedules the transmission button, with an
 * optional glitch intro. Each navigation request (purchase, ad, sign-in, transmission, exit) runs
 * a coroutine. The coroutine calls fader.FadeIn, waits for the fade-in duration plus 0.1 s,
 * deactivates this object's parent and activates the target view. Deactivating the parent triggers
 * OnDisable, which unsubscribes the events. Static flags carry state across activations:
 * canShowGlitchEffects and showOwnershipChangeMessage are consumed by an enable, and
 * needToReinitializeLrocCamera is raised on LROC transmission changes.
 */
using UnityEngine;
using DG.Tweening;

public class MainViewManager : MonoBehaviour 
{
    /// <summary>
    /// OnEnable reads this flag and then resets it to false, so the glitch intro can play only on
    /// the first enable after it is set.
    /// </summary>
    public static bool canShowGlitchEffects = false;
    /// <summary>
    /// Starts true, and either LROC transmission change handler sets it back to true.
    /// </summary>
    public static bool needToReinitializeLrocCamera = true;

    public GameObject transmissionView;
    public GameObject signInView;
    public GameObject adsView;
    public GameObject commonView;
    public GameObject purchasingView;
    public ModalPopupManager popupOwnerChanged;
    public ModalPopupManager popupExit;
    public GameObject sideAndHeader;
    public GameObject sideFade;
    public FaderManager fader;
    public GameObject transmissionButton;
    public IncomingButtonManager transmissionButtonManager;
    public GameObject panelLog;
    public GameObject archiveButton;
    public GameObject archiveButtonDivider;
    public GameObject buttonContinue;
    public GameObject buttonContinueDivider;

    public ImageEffectsSelector imageEffectsCommonViewCameraVFX;
    public ImageEffectsSelector imageEffectsMainViewCameraVFX;

    public Camera commonViewCamera;
    public Canvas commonViewCanvas;
    public LayerMask commonViewCameraUIOnlyMask;

    /// <summary>
    /// Set by ShowOwnershipChangeMessageOnEnable. OnEnableDelayed clears it only when the save is
    /// valid; an invalid save returns early and leaves it set.
    /// </summary>
    private static bool showOwnershipChangeMessage = false;

    /// <summary>
    /// Never changed in this class, so ShowTransmissionButton always requests the grand animation.
    /// </summary>
    private bool showIncomingButtonGrandAnimation = true;

    /// <summary>
    /// Call this before the view is enabled. The popup then appears about 1.1 s after OnEnable: the
    /// 0.1 s OnEnableDelayed delay plus the 1.0 s Invoke.
    /// </summary>
    public static void ShowOwnershipChangeMessageOnEnable()
    {
        showOwnershipChangeMessage = true;
    }

    // --- Unity calls ---
    private void Awake()
    {
        FpsManager.Instance.LockFps();
    }
	
	private void OnEnable() 
	{
        AdsWrapper.DebugShowAdsStatus();
        FeatureSet.RecheckControllersSupport();

		// Runs a full garbage collection and unloads unused assets every time the menu is enabled.
		System.GC.Collect();
        Resources.UnloadUnusedAssets();

        IncomingButtonManager.incomingSignalSfxCounter = 0;

        // The continue and archive buttons are hidden on every enable; nothing in this class shows
        // them again.
        buttonContinue.SetActive(false);
        buttonContinueDivider.SetActive(false);
        archiveButton.SetActive(false);
        archiveButtonDivider.SetActive(false);

        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamName.stepName.ToString(), ParamValue.j_mainShow.ToString(), true);
        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamValue.j_mainShow.ToString(), true);

        PopupOffsetManager.SetOffset(new Vector2(134.0f, 0.0f));

        fader.SetFadeInDuration(0.5f);
        fader.SetFadeOutDuration(0.5f);
		fader.FadeOut();

        // sideFade is shown only at Ultra quality.
        if (QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
        {
            sideFade.SetActive(true);
        }
        else
        {
            sideFade.SetActive(false);
        }

        sideAndHeader.SetActive(true);
        panelLog.SetActive (true);
        commonView.SetActive (true);

        EventManager.Instance.StartListening("OnUserPurchaseIntent", OnUserPurchaseIntent);
        EventManager.Instance.StartListening("OnUserAdViewIntent", OnUserAdViewIntent);
        EventManager.Instance.StartListening("OnUserPurchaseIntentWithBlock", OnUserPurchaseIntentWithBlock);
        EventManager.Instance.StartListening("OnUserSignInIntentWithBlock", OnUserSignInIntentWithBlock);
        EventManager.Instance.StartListening("OnTransmissionViewShow", OnTransmissionViewShow);
        EventManager.Instance.StartListening("OnPurchaseViewLeft", OnPurchaseViewLeft);
        EventManager.Instance.StartListening("OnSignInViewLeft", OnSignInViewLeft);
        EventManager.Instance.StartListening("OnBackButtonClick", OnBackButtonClick);
        EventManager.Instance.StartListening("OnExitPopupYes", OnExitPopupYes);

        EventManager.Instance.StartListening("OnTransmissionChangedToLROC02", OnTransmissionChangedToLROC02);
        EventManager.Instance.StartListening("OnTransmissionChangedToLROC03", OnTransmissionChangedToLROC03);

        // Invoke calls by method name, so renaming OnEnableDelayed or ShowTransmissionButton
        // breaks these calls without a compile error.
        Invoke("OnEnableDelayed", 0.1f);

		FocusTrigger.StartListening();

        EventManager.Instance.BroadcastEvent("NavOverrideOnMainViewEnabled");

        IncomingButtonManager.forceInvisible = true;
        // The glitch intro needs all three conditions: the flag is set, quality is Mid, High or
        // Ultra, and Save.Active.nodeId is non-empty. Then the button appears after 2.5 s while
        // the 4 s glitch runs. Every other case shows the button after 0.5 s and hides the effects
        // at once. For example, Low quality with the flag set takes the 0.5 s path.
        if (canShowGlitchEffects)
        {
            if (QualityIndex.Instance.GetIndex() == QualityIndexType.Mid || QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
            {
                if (Save.Active.nodeId.Length > 0)
                {
                    Invoke("ShowTransmissionButton", 2.5f);
                    StartCoroutine(ShowGlitchEffects());
                }
                else
                {
                    Invoke("ShowTransmissionButton", 0.5f);
                    HideGlitchEffects();
                }
            }
            else
            {
                Invoke("ShowTransmissionButton", 0.5f);
                HideGlitchEffects();
            }
        }
        else
        {
            Invoke("ShowTransmissionButton", 0.5f);
            HideGlitchEffects();
        }
        canShowGlitchEffects = false;
	}

    /// <summary>
    /// Activating the button and setting the static grandAnimation flag come before
    /// UpdateGrandAnimation, so that call sees the new state.
    /// </summary>
    private void ShowTransmissionButton()
    {
        transmissionButton.SetActive(true);
        if (showIncomingButtonGrandAnimation)
        {
            IncomingButtonManager.grandAnimation = true;
            transmissionButtonManager.UpdateGrandAnimation();
        }
    }

    private void OnEnableDelayed()
    {
        // Below 55 average FPS the spectrum-offset glitch is turned off on the common camera. For
        // example, 54.9 hides it and 55.0 shows it.
        if (SaveManager.averageFps < 55.0f)
        {
            imageEffectsCommonViewCameraVFX.HideVideoGlitchSpectrumOffsetMaskEffect();
        }
        else
        {
            imageEffectsCommonViewCameraVFX.ShowVideoGlitchSpectrumOffsetMaskEffect();
        }

        // The purchase and sign-in intents turn TransmissionSemaphore red, and leaving those views
        // resumes it. This call resumes it again whenever the menu comes back.
        TransmissionSemaphore.Resume();
        GenericSemaphore.Resume();
        ControllerRaycastSemaphore.Resume();

        OwnerChangeManager.StartListening();
        
        // With an invalid save, the code broadcasts OnOwnerChangeRequired and returns. That skips
        // the menu score and leaves showOwnershipChangeMessage set.
        if (!SaveManager.Instance.IsValid())
        {
            EventManager.Instance.BroadcastEvent("OnOwnerChangeRequired");
            return;
        }
        else
        {
            if (showOwnershipChangeMessage)
            {
                // Fullscreen stays blocked for the 1 s until ShowOwnerChangePopup broadcasts
                // UnblockFullscreen.
                EventManager.Instance.BroadcastEvent("BlockFullscreen");
                Invoke("ShowOwnerChangePopup", 1.0f);
            }
        }
        showOwnershipChangeMessage = false;

        AudioManager.Instance.PlayScore("menu", -1.0f);
    }

	/// <summary>
	/// Sets the effects to strong start values (jitter 0.2, drift 0.1, noise 1.0) and tweens each
	/// to 0 linearly over 4 s. It then waits the same 4 s and hides the effects. The DOTween
	/// getters and setters fetch the effect objects again on every update.
	/// </summary>
	private System.Collections.IEnumerator ShowGlitchEffects()
	{
        AudioManager.Instance.PlaySfxOneInstance("interference");

        imageEffectsMainViewCameraVFX.ShowAllEffects();

        imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = 0.2f;
        imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift = 0.1f;
        imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = 1.0f;

        DOTween.To(() => imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x => imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0.0f, 4.0f).SetEase(Ease.Linear);
        DOTween.To(() => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter, x => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = x, 0.0f, 4.0f).SetEase(Ease.Linear);
        DOTween.To(() => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, 0.0f, 4.0f).SetEase(Ease.Linear);

		yield return new WaitForSeconds (4.0f);

		HideGlitchEffects ();
	}

    /// <summary>
    /// A weaker, shorter version of ShowGlitchEffects: start values of 0.15, 0.09 and 0.7 reach 0
    /// over 2 s. The interference sound is stopped at the 1 s mark, and the effects are hidden at 2
    /// s.
    /// </summary>
    private System.Collections.IEnumerator ShowGlitchEffectsLess()
    {
        AudioManager.Instance.PlaySfx("interference", true);

        imageEffectsMainViewCameraVFX.ShowAllEffects();

        imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = 0.15f;
        imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift = 0.09f;
        imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = 0.7f;

        DOTween.To(() => imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x => imageEffectsMainViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0.0f, 2.0f).SetEase(Ease.Linear);
        DOTween.To(() => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter, x => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = x, 0.0f, 2.0f).SetEase(Ease.Linear);
        DOTween.To(() => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x => imageEffectsMainViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, 0.0f, 2.0f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(1.0f);
        AudioManager.Instance.KillSfx("interference", 1.0f);
        yield return new WaitForSeconds(1.0f);

        HideGlitchEffects();
    }

	/// <summary>
	/// Hides only the analog glitch and digital noise effects, which are the two that the glitch
	/// coroutines drive.
	/// </summary>
	private void HideGlitchEffects()
	{
		imageEffectsMainViewCameraVFX.HideAnalogGlitchEffect();
		imageEffectsMainViewCameraVFX.HideVideoGlitchNoiseDigitalEffect();
	}

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

	private void OnDisable() 
	{
        // Same quit guard as in OnApplicationQuit: while the app quits, cleanup and unsubscription
        // are skipped.
        if (AppManager.isQuitting)
        {
            return;
        }

        if (null != commonView)
        {
            fader.Reset();
        }

        // Hiding the button here means the next OnEnable brings it back through the delayed
        // ShowTransmissionButton.
        transmissionButton.SetActive(false);

		FocusTrigger.StopListening ();

        // Every StartListening in OnEnable has a matching StopListening here; keep both lists in
        // step when adding events.
        EventManager.Instance.StopListening("OnUserPurchaseIntentWithBlock", OnUserPurchaseIntentWithBlock);
        EventManager.Instance.StopListening("OnUserPurchaseIntent", OnUserPurchaseIntent);
        EventManager.Instance.StopListening("OnUserAdViewIntent", OnUserAdViewIntent);
        EventManager.Instance.StopListening("OnUserSignInIntentWithBlock", OnUserSignInIntentWithBlock);
        EventManager.Instance.StopListening("OnTransmissionViewShow", OnTransmissionViewShow);
        EventManager.Instance.StopListening("OnPurchaseViewLeft", OnPurchaseViewLeft);
        EventManager.Instance.StopListening("OnSignInViewLeft", OnSignInViewLeft);
        EventManager.Instance.StopListening("OnBackButtonClick", OnBackButtonClick);
        EventManager.Instance.StopListening("OnExitPopupYes", OnExitPopupYes);

        EventManager.Instance.StopListening("OnTransmissionChangedToLROC02", OnTransmissionChangedToLROC02);
        EventManager.Instance.StopListening("OnTransmissionChangedToLROC03", OnTransmissionChangedToLROC03);
    }

    private void OnTransmissionChangedToLROC02()
    {
        needToReinitializeLrocCamera = true;
    }

    private void OnTransmissionChangedToLROC03()
    {
        needToReinitializeLrocCamera = true;
    }

    private void ShowOwnerChangePopup()
    {
        EventManager.Instance.BroadcastEvent("UnblockFullscreen");
        popupOwnerChanged.Show();
    }

    public void OnOwnerChangePopupClose()
    {
        popupOwnerChanged.Hide();
    }

    private void OnUserPurchaseIntentWithBlock()
    {
        TransmissionSemaphore.TurnRed();
        StartCoroutine(FaderEffectToPurchasingInView());
    }

	private void OnUserPurchaseIntent()
	{
		StartCoroutine (FaderEffectToPurchasingInView ());
	}

	/// <summary>
	/// With the 0.5 s fade-in set in OnEnable, the wait is 0.6 s. Deactivating the parent disables
	/// this behaviour and stops its coroutines. The remaining lines still run because they come
	/// before any further yield.
	/// </summary>
	private System.Collections.IEnumerator FaderEffectToPurchasingInView()
	{
		fader.FadeIn ();

		yield return new WaitForSeconds (fader.GetFadeInDuration () + 0.1f);

		commonView.SetActive (false);
		transform.parent.gameObject.SetActive (false);

        // The source screen is set before the purchasing view is activated.
        PurchasingViewManager.SetSourceScreen(ScreenName.ScreenMainView);
        purchasingView.SetActive (true);
	}

    private void OnUserAdViewIntent()
    {
        StartCoroutine(FaderEffectToAdView());
    }

    /// <summary>
    /// Same fade-and-switch flow as the purchase coroutine, with the ads view as the target.
    /// </summary>
    private System.Collections.IEnumerator FaderEffectToAdView()
    {
        fader.FadeIn();

        yield return new WaitForSeconds(fader.GetFadeInDuration() + 0.1f);

        commonView.SetActive(false);
        transform.parent.gameObject.SetActive(false);

        AdsViewManager.SetSourceScreen(ScreenName.ScreenMainView);
        adsView.SetActive(true);
    }

    private void OnUserSignInIntentWithBlock()
    {
        TransmissionSemaphore.TurnRed();

        StartCoroutine(FaderEffectToSignInView());
    }

    /// <summary>
    /// Same fade-and-switch flow as the purchase coroutine, with the sign-in view as the target.
    /// </summary>
    private System.Collections.IEnumerator FaderEffectToSignInView()
    {
        fader.FadeIn();
        yield return new WaitForSeconds(fader.GetFadeInDuration() + 0.1f);

        commonView.SetActive(false);
        transform.parent.gameObject.SetActive(false);

        SignInViewManager.SetSourceScreen(ScreenName.ScreenMainView);
        signInView.SetActive (true);
    }

    private void OnSignInViewLeft()
    {
        TransmissionSemaphore.Resume ();
    }

    private void OnPurchaseViewLeft()
    {
        TransmissionSemaphore.Resume();
    }

	private void OnTransmissionViewShow()
	{
        ShowTransmissionView();
	}

    public void ShowTransmissionView()
    {
        StartCoroutine(FaderEffectToTransmissionScreen());
    }

	private System.Collections.IEnumerator FaderEffectToTransmissionScreen()
	{
        // The incoming button is hidden and the menu score started in OnEnableDelayed is killed
        // before the fade.
        transmissionButtonManager.Hide();

        fader.FadeIn ();

        AudioManager.Instance.KillScore("menu", -1.0f);
		
		yield return new WaitForSeconds (fader.GetFadeInDuration() + 0.1f);

		transform.parent.gameObject.SetActive (false);
		transmissionView.SetActive (true);
	}

	private void OnBackButtonClick()
	{
        popupExit.Show();
	}

    public void OnExitPopupYes()
    {
        // A silent cloud sync runs only if the user is registered in the cloud, cloud and
        // cross-platform sync are available, and App42 is neither busy nor offline. The sync is
        // started but not waited for, and exit goes ahead in every case.
        if (Save.Persistent.RegisteredInCloud() && FeatureSet.CloudAvailable() && FeatureSet.CrossPlatformSyncAvailable())
        {
            if (!App42.Instance.IsBusyOrNoNetwork())
            {
                App42.Instance.RunCustomCode(App42RequestType.SyncSilent);
            }
        }

        popupExit.Hide();

        StartCoroutine(FaderEffectToExit());
    }

 	private System.Collections.IEnumerator FaderEffectToExit()
	{
		fader.FadeIn ();

		// Audio fades over the same duration as the fader, so sound and picture go out together.
		// The save happens after the fade, just before Application.Quit.
		AudioManager.Instance.FadeOutAllAudio(fader.GetFadeInDuration());

		yield return new WaitForSeconds (fader.GetFadeInDuration() + 0.1f);
		SaveManager.Instance.Save(false);
		Application.Quit ();
	}

    public void OnExitPopupNo()
    {
        popupExit.Hide();
    }
}

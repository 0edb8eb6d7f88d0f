/*
 * Drives the shared view and opens its popups. While enabled it listens for broadcast events:
 * rewind, remove-ads offer, fullscreen blocking, satellite name changes and footer back. It also
 * exposes click handlers for the footer buttons. The extras, settings and saves popups exclude
 * each other and are refused while the first master alarm is in progress. The profile switch and
 * reset confirmations both end in a coroutine that stops audio, fades out, saves, clears tweens
 * and timers, and loads the loading scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class CommonViewManager : MonoBehaviour
{
	public GameObject             rewindPopup;
    public GameObject             removeAdsPopup;
    public GameObject             popupUnlockCombo;
    public GameObject             popupUnlockIap;
    public GameObject             popupInvisibleBlock;
    public GameObject             popupSettings;
    public GameObject             popupConnection;
    public GameObject             popupExtras;
    public GameObject             popupSaves;

    public GameObject             buttonConnection;
    public GameObject             buttonConnectionDivider;

    public ModalPopupManager      popupProfileSwitch;
    public ModalPopupManager      popupProfileReset;

    public TextMeshProUGUI        logSatName;

    public FaderManager           fader;
    public ImageEffectsSelector   imageEffectsCommonViewCameraVFX;

    public GameObject             footerExtrasButton;
    public GameObject             footerExtrasDivider;
    public GameObject             footerContinueButton;
    public GameObject             footerContinueDivider;

    // -----------------------------------

    void Awake()
    {
        // When extras are unavailable, the extras button and its divider are hidden, and the
        // continue button and divider move 128 units along x. This runs in Awake, so the shift is
        // applied once per instance.
        if (FeatureSet.ExtrasAvailable() == false)
        {
            footerExtrasButton .SetActive(false);
            footerExtrasDivider.SetActive(false);

            footerContinueButton .GetComponent<RectTransform>().anchoredPosition += new Vector2(128f, 0f);
            footerContinueDivider.GetComponent<RectTransform>().anchoredPosition += new Vector2(128f, 0f);
        }
    }

    // -----------------------

    private void HideRewindEffects()
    {
        imageEffectsCommonViewCameraVFX.HideAnalogGlitchEffect();
        imageEffectsCommonViewCameraVFX.HideAnalogGlitch20Effect();
        imageEffectsCommonViewCameraVFX.HideVideoGlitchNoiseDigitalEffect();
        imageEffectsCommonViewCameraVFX.HideVideoGlitchOldTapeEffect();
        imageEffectsCommonViewCameraVFX.HideDigitalGlitchEffect();
        imageEffectsCommonViewCameraVFX.HideVideoGlitchSpectrumOffsetEffect();
        imageEffectsCommonViewCameraVFX.HideNoiseAndGrainEffect();
        imageEffectsCommonViewCameraVFX.HideVideoGlitchOldTVEffect();
        imageEffectsCommonViewCameraVFX.HideVideoGlitchShiftEffect();
    }

    // ------------

    void OnEnable()
    {
        // Glitch effects are cleared every time the view is enabled, before any of the listeners
        // below are registered.
        HideRewindEffects();

        // Each StartListening here pairs with a StopListening in OnDisable that uses the same
        // event name and method; adding an event means adding to both lists.
        EventManager.Instance.StartListening("OnRewindClick"                   , OnRewindClick);
        EventManager.Instance.StartListening("OnFree2PlayFastForwardIntent"    , OnFree2PlayFastForwardIntent);
        EventManager.Instance.StartListening("OnTimeToShowRemoveAdsOffer"      , OnTimeToShowRemoveAdsOffer);
        EventManager.Instance.StartListening("BlockFullscreen"                 , BlockFullscreen);
        EventManager.Instance.StartListening("UnblockFullscreen"               , UnblockFullscreen);
        EventManager.Instance.StartListening("OnSystemBackButtonFooter"        , OnSystemBackButtonFooter);
        EventManager.Instance.StartListening("OnTransmissionChangedToLROC02"   , OnTransmissionChangedToLROC02);
        EventManager.Instance.StartListening("OnTransmissionChangedToLROC03"   , OnTransmissionChangedToLROC03);
    }

    // ------------

    void OnApplicationQuit()
    {
        // Sets the shared quit flag that the OnDisable methods in these popups check before
        // unsubscribing.
        AppManager.isQuitting = true;
    }

    // ------------

    void OnDisable()
    {
        // During quit the unsubscribe calls are skipped, so EventManager.Instance is not accessed
        // while objects are being torn down.
        if (AppManager.isQuitting) return;

        EventManager.Instance.StopListening("OnRewindClick"                 , OnRewindClick);
        EventManager.Instance.StopListening("OnFree2PlayFastForwardIntent"  , OnFree2PlayFastForwardIntent);
        EventManager.Instance.StopListening("OnTimeToShowRemoveAdsOffer"    , OnTimeToShowRemoveAdsOffer);
        EventManager.Instance.StopListening("BlockFullscreen"               , BlockFullscreen);
        EventManager.Instance.StopListening("UnblockFullscreen"             , UnblockFullscreen);
        EventManager.Instance.StopListening("OnSystemBackButtonFooter"      , OnSystemBackButtonFooter);
        EventManager.Instance.StopListening("OnTransmissionChangedToLROC02" , OnTransmissionChangedToLROC02);
        EventManager.Instance.StopListening("OnTransmissionChangedToLROC03" , OnTransmissionChangedToLROC03);
    }

    // -----------------------------------

    public void BlockFullscreen()
    {
        // BlockFullscreen and UnblockFullscreen only toggle the invisible block object; they are
        // public and are also driven by the events of the same names.
        popupInvisibleBlock.gameObject.SetActive(true);
    }

    public void UnblockFullscreen()
    {
        popupInvisibleBlock.gameObject.SetActive(false);
    }

    // -----------------------

    private void OnTransmissionChangedToLROC02()
    {
        logSatName.SetText(Strings.Instance.GetString("logsatnamelroc02"));
    }

    private void OnTransmissionChangedToLROC03()
    {
        logSatName.SetText(Strings.Instance.GetString("logsatnamelroc03"));
    }

    // -----------------------------------

    private void OnRewindClick()
    {
        rewindPopup.SetActive(true);
    }

    // ------------

    private void OnFree2PlayFastForwardIntent()
    {
    }

    // ------------

    private void OnTimeToShowRemoveAdsOffer()
    {
        removeAdsPopup.SetActive(true);
    }

    // -----------------------------------

    public void OnConnectionClick()
    {
        popupConnection.SetActive(true);
    }

    // ------------

    public void OnExtrasClick()
    {
        // Opens only when neither of the other two footer popups is open and no first master alarm
        // is running; otherwise the click is ignored without feedback.
        if (popupSettings.activeSelf == false &&
            popupSaves.activeSelf    == false &&
            TransmissionViewManager.firstMasterAlarmInProgress == false)
        {
            popupExtras.SetActive(true);
        }
    }

    // ------------

    public void OnSettingsClick()
    {
        if (popupExtras.activeSelf == false &&
            popupSaves.activeSelf  == false &&
            TransmissionViewManager.firstMasterAlarmInProgress == false)
        {
            popupSettings.SetActive(true);
        }
    }

    // ------------

    public void OnSavesClick()
    {
        if (popupExtras.activeSelf   == false &&
            popupSettings.activeSelf == false &&
            TransmissionViewManager.firstMasterAlarmInProgress == false)
        {
            popupSaves.SetActive(true);
        }
    }

    // ------------

    public void OnSystemBackButtonFooter()
    {
        // The system back key counts as a footer back click only while the transmission semaphore
        // gives a green light and no first master alarm is running.
        if (TransmissionSemaphore.GreenLight() && TransmissionViewManager.firstMasterAlarmInProgress == false)
        {
            OnBackButtonClick();
        }
    }
        
    // ------------

    public void OnBackButtonClick()
    {
        EventManager.Instance.BroadcastEvent("OnBackButtonClick");
    }

    // -----------------------------------

    public void OnPopupProfileSwitchYes()
    {
        popupProfileSwitch.Hide();

        // With save index 0 active, the waiting save index is handed to
        // DebugEnableCloneFromFirstSave before the coroutine runs SelectWaitingSave.
        if (SaveManager.Instance.GetActiveSaveIndex() == 0)
        {
            SaveManager.DebugEnableCloneFromFirstSave(SaveManager.Instance.GetWaitingSaveIndex());
        }

        StartCoroutine(FaderEffectToProfileSwitch());
    }

    // ------------

    private IEnumerator FaderEffectToProfileSwitch()
    {
        AudioManager.Instance.KillScore(string.Empty);
        AudioManager.Instance.KillEvent(string.Empty);
        
        fader.FadeIn();

        // Waits the fade-in duration plus 0.1 s (0.6 s for a 0.5 s fade), so the save switch and
        // scene load happen only after the fade has run.
        yield return new WaitForSeconds(fader.GetFadeInDuration() + 0.1f);

        // Order matters: the waiting save is selected first, then saved and the profiles reloaded,
        // all before the scene is replaced.
        SaveManager.Instance.SelectWaitingSave();
        SaveManager.Instance.Save(false);
        SaveManager.Instance.DebugReloadProfiles();

        // Tweens are killed without being completed, and both timer systems are released, right
        // before the loading scene replaces this one.
        DOTween.KillAll(false);
        Timer.ReleaseAllTimers();
        TimerSystem.ReleaseAllTimers();
        SceneManager.LoadScene("SceneLoading");
    }

    // ------------

    public void OnPopupProfileSwitchNo()
    {
        // Declining reopens the saves popup through OnSavesClick, so that method's guards still
        // apply.
        popupProfileSwitch.Hide();

        OnSavesClick();
    }

    // -----------------------------------

    public void OnPopupProfileResetYes()
    {
        popupProfileReset.Hide();

        // The active save is reset and the semaphore turned red before the fade starts;
        // OnSystemBackButtonFooter checks the same semaphore's GreenLight.
        Save.Active.Reset();
        TransmissionSemaphore.TurnRed();

        StartCoroutine(FaderEffectToProfileReset());
    }

    // ------------

    private IEnumerator FaderEffectToProfileReset()
    {
        AudioManager.Instance.KillScore(string.Empty);
        AudioManager.Instance.KillEvent(string.Empty);
        
        fader.FadeIn();

        yield return new WaitForSeconds(fader.GetFadeInDuration() + 0.1f);

        // Unlike the switch path, no other save is selected here; the reset save is written only
        // after the fade.
        SaveManager.Instance.Save(false);

        DOTween.KillAll(false);
        Timer.ReleaseAllTimers();
        TimerSystem.ReleaseAllTimers();
        SceneManager.LoadScene("SceneLoading");
    }

    // ------------

    public void OnPopupProfileResetNo()
    {
        popupProfileReset.Hide();

        OnSavesClick();
    }

}

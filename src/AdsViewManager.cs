/*
 * Runs the rewarded-ad screen. After a one-second delay it asks AdsWrapper for a rewarded ad; when
 * the ad provider reports success it sends an ad-key request through App42 and then shows a
 * success or error popup based on the reply. Each step arrives as an EventManager event,
 * subscribed in OnEnable and dropped in OnDisable, and each handler records the step reached in
 * state. Two statics, the source screen and the prelude action type, are set by other code before
 * the view opens. They choose the key sent to App42, the screen returned to, and the reward
 * ShowSourceScreen applies when leaving after an App42 success.
 */
using System.Collections;
using App42_SimpleJSON;
using TMPro;
using UnityEngine;

public class AdsViewManager : MonoBehaviour
{

    #region Variables.

    /// <summary>
    /// Static, so the value set before the view opens reaches this instance. It picks the key sent
    /// to App42 and the reward given on leaving, and is cleared to None only after the reward step
    /// in OnAdsViewLeaveFadeOut.
    /// </summary>
    private static PlayerAdViewPreludeActionType playerAdViewPreludeActionType = PlayerAdViewPreludeActionType.None;

    //-----

    private static ScreenName sourceScreen = ScreenName.ScreenTransmissionView;

    //-----

    public GameObject cloudView;
    public GameObject mainView;
    public GameObject transmissionView;

    //-----

    public TextMeshProUGUI textOperation;

    //-----

    AdViewState state;
    /// <summary>
    /// longOperationIndex cycles through 0..maxLongOperationIndex to build one of three
    /// "longerthanexpected" string keys. The value -1 means no such message has been shown yet.
    /// </summary>
    private const int maxLongOperationIndex = 2;
    private int longOperationIndex = -1;
    /// <summary>
    /// Handle of the running LongRequestNotification, kept so it can be stopped before a restart
    /// and when a reply or a leave arrives.
    /// </summary>
    Coroutine coroutineLongRequestNotification;

    //-----

    public ModalPopupManager popupError;
    public ModalPopupManager popupSuccess;

    //-----

    public FaderManager fader;

    #endregion

    #region Main.

    /// <summary>
    /// Clears the handle after stopping, so a second call, or a call with nothing running, does
    /// nothing.
    /// </summary>
    void StopCoroutineLongRequestNotification()
    {
        if (null != coroutineLongRequestNotification) {
            StopCoroutine(coroutineLongRequestNotification);
            coroutineLongRequestNotification = null;
        }
    }

    /// <summary>
    /// Starting from -1, successive calls show longerthanexpected0, 1, 2, then wrap back to 0. It
    /// is also an event handler, so external "OnApp42RepeatRequest" broadcasts advance the same
    /// cycle as the coroutine.
    /// </summary>
    void OnApp42RepeatRequest()
    {
        ++longOperationIndex;
        if (longOperationIndex > maxLongOperationIndex)
            longOperationIndex = 0;

        textOperation.SetText(Strings.Instance.GetString("longerthanexpected" + longOperationIndex));
    }

    /// <summary>
    /// Swaps the status text at 10, 20 and 30 seconds after the App42 request is sent, then ends;
    /// either App42 reply stops it sooner.
    /// </summary>
    IEnumerator LongRequestNotification()
    {
        yield return new WaitForSeconds(10.0f);

        OnApp42RepeatRequest();

        yield return new WaitForSeconds(10.0f);

        OnApp42RepeatRequest();

        yield return new WaitForSeconds(10.0f);

        OnApp42RepeatRequest();
    }

    /// <summary>
    /// Also sets sourceScreen, which picks the screen reactivated on close: ScreenTransmissionView
    /// shows transmissionView and any other value shows mainView. Both setters are static, so they
    /// can be called before this view exists.
    /// </summary>
    public static void SetSourceScreen(ScreenName _sourceScreen)
    {
        sourceScreen = _sourceScreen;
    }

    public static void SetPlayerAdViewPreludeActionType(PlayerAdViewPreludeActionType _actionType)
    {
        playerAdViewPreludeActionType = _actionType;
    }

    #endregion

    #region MonoBehaviour.

    /// <summary>
    /// Start follows the first OnEnable, so on first activation the view is reset twice; the
    /// one-second Invoke from OnEnable is not cancelled by this.
    /// </summary>
    void Start()
    {
        ResetAdView();

    }

    void OnEnable()
    {
        cloudView.SetActive(true);

        // Handlers are added on every enable and removed in OnDisable, giving one subscription per
        // handler while the view is shown.
        fader.FadeOut(null);

        EventManager.Instance.StartListening("OnAdsViewLeave", OnAdsViewLeave);

        EventManager.Instance.StartListening("OnAdsProviderAdSuccess", OnAdsProviderAdSuccess);
        EventManager.Instance.StartListening("OnAdsProviderAdFailed", OnAdsProviderAdFailed);

        EventManager.Instance.StartListening("OnApp42AdRequestSuccess", OnApp42AdRequestSuccess);
        EventManager.Instance.StartListening("OnApp42AdRequestException", OnApp42AdRequestException);

        EventManager.Instance.StartListening("OnSystemBackButtonComplex", OnSystemBackButtonComplex);

        EventManager.Instance.StartListening("OnApp42RepeatRequest", OnApp42RepeatRequest);

        // Reset comes before the Invoke so the status text and popups are in their idle form
        // during the one-second wait.
        ResetAdView();

        // Invoke calls the method by name, so renaming StartAdsViewLogic would stop the ad from
        // ever being requested.
        Invoke("StartAdsViewLogic", 1.0f);
    }

    void OnApplicationQuit()
    {
        // OnDisable reads this flag, here and in BaseViewManager, to skip teardown while the
        // application is quitting.
        AppManager.isQuitting = true;
    }

    void OnDisable()
    {
        // On quit, OnApplicationQuit has already set the flag, so unsubscribing and hiding the
        // cloud view are skipped.
        if (!AppManager.isQuitting) {
            cloudView.SetActive(false);


            EventManager.Instance.StopListening("OnAdsViewLeave", OnAdsViewLeave);

            EventManager.Instance.StopListening("OnAdsProviderAdSuccess", OnAdsProviderAdSuccess);
            EventManager.Instance.StopListening("OnAdsProviderAdFailed", OnAdsProviderAdFailed);

            EventManager.Instance.StopListening("OnApp42AdRequestSuccess", OnApp42AdRequestSuccess);
            EventManager.Instance.StopListening("OnApp42AdRequestException", OnApp42AdRequestException);

            EventManager.Instance.StopListening("OnSystemBackButtonComplex", OnSystemBackButtonComplex);

            EventManager.Instance.StopListening("OnApp42RepeatRequest", OnApp42RepeatRequest);
        }
    }

    #endregion

    #region Logic.

    void ResetAdView()
    {
        // Stopping first keeps an earlier notification from overwriting the "plswait" text set
        // below.
        StopCoroutineLongRequestNotification();

        EventManager.Instance.BroadcastEvent("OnAnimatedStarsShow");

        state = AdViewState.Idle;
        // Set to -1 so that the next OnApp42RepeatRequest shows message 0.
        longOperationIndex = -1;

        textOperation.gameObject.SetActive(true);
        textOperation.SetText(Strings.Instance.GetString("plswait"));

        popupError.Hide();
        popupSuccess.Hide();
    }

    void StartAdsViewLogic()
    {
        textOperation.SetText(Strings.Instance.GetString("deliverad"));

        // A rewarded ad that is not ready is handled like a provider failure and shows the same
        // error popup.
        if (AdsWrapper.IsReadyRewarded()) {
            AdsWrapper.ShowAdRewarded();
        }
        else {
            OnAdsProviderAdFailed();
        }
    }

    //-----

    void OnAdsProviderAdFailed()
    {
        AudioManager.Instance.PlaySfx("popup_appear");

        // Any state other than App42Succces means ShowSourceScreen gives no reward when the view
        // is left.
        state = AdViewState.AdProviderFailed;

        textOperation.gameObject.SetActive(false);

        textOperation.gameObject.SetActive(false);
        popupError.Show(Strings.Instance.GetString("adfailed"));

        EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
    }

    //-----

    void OnAdsProviderAdSuccess()
    {

        state = AdViewState.AdProviderSuccess;

        textOperation.SetText(Strings.Instance.GetString("plswait"));


        // The key for the prelude action goes under "keyName". With None, only an error is logged,
        // and the request below still goes out with an empty object.
        JSONClass keyName = new JSONClass();

        switch (playerAdViewPreludeActionType) {

            case PlayerAdViewPreludeActionType.None:
                Utils.LogRed("Error, playerAdViewPreludeActionType can't be None.");
                break;

            case PlayerAdViewPreludeActionType.FastForward:
                keyName["keyName"] = FastForwardAdapter.GetNodeEncryptionKey();
                break;

            case PlayerAdViewPreludeActionType.Rewind:
                keyName["keyName"] = RewindAdapter.GetNodeEncryptionKey();
                break;
        }

        App42.Instance.RunCustomCode(App42RequestType.AdKey, keyName, 1);

        StopCoroutineLongRequestNotification();
        // Restarts the 10-second notification cycle for this request; the stop just before keeps
        // only one copy running.
        coroutineLongRequestNotification = StartCoroutine(LongRequestNotification());
    }

    //-----

    void OnApp42AdRequestSuccess()
    {
        AudioManager.Instance.PlaySfx("popup_appear");

        StopCoroutineLongRequestNotification();

        // This is the only state that makes ShowSourceScreen apply the reward and log analytics on
        // leave.
        state = AdViewState.App42Succces;

        textOperation.gameObject.SetActive(false);

        JSONClass payload = EventManager.Instance.GetPayload();

        if (payload["key"] != null) {
        }

        popupSuccess.Show(Strings.Instance.GetString("adsuccess"));

        EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");

        SaveManager.Instance.Save();
    }

    //-----

    void OnApp42AdRequestException()
    {
        AudioManager.Instance.PlaySfx("popup_appear");

        StopCoroutineLongRequestNotification();

        state = AdViewState.App42Exception;

        textOperation.gameObject.SetActive(false);

        // NetworkUnreacheable gets the network message; RedSemaphore, App42Exception and
        // InfiniteOperation share the App42 message; every other code gets the generic one.
        switch (App42.Instance.GetApp42OperationCode()) {
            case App42OperationCode.NetworkUnreacheable:
                popupError.Show(Strings.Instance.GetString("neterror"));
                break;

            case App42OperationCode.RedSemaphore:
            case App42OperationCode.App42Exception:
            case App42OperationCode.InfiniteOperation:
                popupError.Show(Strings.Instance.GetString("app42error"));
                break;

            default:
                popupError.Show(Strings.Instance.GetString("unknownerror"));
                break;
        }

        EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
    }

    //-----

    public void OnAdsViewRetry()
    {
        // Resets the view and reschedules the ad with the same one-second delay used in OnEnable.
        ResetAdView();
        
        Invoke("StartAdsViewLogic", 1.0f);
    }

    //-----

    public void OnSystemBackButtonComplex()
    {
        // The back button leaves the same way as the leave event, fading out before switching
        // screens.
        OnAdsViewLeave();
    }

    //-----

    public void OnAdsViewLeave()
    {
        textOperation.gameObject.SetActive(false);

        // The screen switch waits for the fade, because OnAdsViewLeaveFadeOut is FadeIn's
        // callback; the text and popups hide at once.
        fader.FadeIn(OnAdsViewLeaveFadeOut);

        popupError.Hide();
        popupSuccess.Hide();
    }

    //-----

    public void OnAdsViewLeaveFadeOut()
    {
        StopCoroutineLongRequestNotification();

        // ShowSourceScreen must run before the action type is cleared below, because it reads that
        // type to choose the reward.
        ShowSourceScreen();

        playerAdViewPreludeActionType = PlayerAdViewPreludeActionType.None;

        EventManager.Instance.BroadcastEvent("OnAdViewLeft");
    }

    //-----

    void ShowSourceScreen()
    {
        // Deactivates this view's parent, then activates the screen named by sourceScreen.
        transform.parent.gameObject.SetActive(false);

        if (sourceScreen == ScreenName.ScreenTransmissionView)
            transmissionView.SetActive(true);
        else
            mainView.SetActive(true);

        // The reward only follows an App42 success; after a provider failure, an App42 error or an
        // early leave the screen returns without one.
        if (state == AdViewState.App42Succces) {

            switch (playerAdViewPreludeActionType) {

                case PlayerAdViewPreludeActionType.None:
                    Utils.LogRed("Error, playerAdViewPreludeActionType can't be None.");
                    break;

                case PlayerAdViewPreludeActionType.FastForward:
                    
                    // FastForward logs both timer validation and reward delivery to both analytics
                    // wrappers before applying the fast-forward.
                    UnityAnalyticsWrapper.LogEvent(EventName.timerValidated.ToString(),
                                                    ParamName.timerValidationType.ToString(),
                                                    ParamValue.adKey.ToString());

                    GoogleAnalyticsWrapper.LogEvent(EventName.timerValidated.ToString(),
                                                    ParamValue.adKey.ToString());

                    UnityAnalyticsWrapper.LogEvent(EventName.adRewardDelivered.ToString(),
                                                    ParamName.adReward.ToString(),
                                                    ParamValue.rewardFastForward.ToString());

                    GoogleAnalyticsWrapper.LogEvent(EventName.adRewardDelivered.ToString(),
                                                    ParamValue.rewardFastForward.ToString());


                    FastForwardAdapter.FastForward();
                    break;

                case PlayerAdViewPreludeActionType.Rewind:

                    UnityAnalyticsWrapper.LogEvent(EventName.adRewardDelivered.ToString(),
                                                    ParamName.adReward.ToString(),
                                                    ParamValue.rewardRewind.ToString());

                    GoogleAnalyticsWrapper.LogEvent(EventName.adRewardDelivered.ToString(),
                                                    ParamValue.rewardRewind.ToString());

                    RewindAdapter.Rewind(RewindAdapter.nodeIndex == 0, true);
                    break;
            }
        }
    }

    #endregion
}

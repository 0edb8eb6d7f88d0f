using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Collections;

public class PurchasingViewManager : MonoBehaviour {
    public GameObject cloudView;
    public GameObject transmissionView;
    public GameObject mainView;
    static ScreenName sourceScreen = ScreenName.ScreenTransmissionView;
    static TransactionType transactionType = TransactionType.None;
    static PlayerPurchasePreludeActionType playerPurchasePreludeActionType;
    public TextMeshProUGUI textPurchaseState;
    public ModalPopupManager popupError;
    public ModalPopupManager popupSuccess;
    public FaderManager fader;

    const int maxLongOperationIndex = 2;
    Coroutine coroutineLongRequestNotification;

    int longOperationIndex = -1;

    // ---------------------------------------------------------------------
    void StopCoroutineLongRequestNotification () {
        if (null != coroutineLongRequestNotification) {
            StopCoroutine (coroutineLongRequestNotification);
            coroutineLongRequestNotification = null;
        }
    }

    // ---------------------------------------------------------------------
    void OnApp42RepeatRequest () {
        longOperationIndex++;
        if (longOperationIndex > maxLongOperationIndex) {
            longOperationIndex = 0;
        }

        textPurchaseState.SetTextInChildren (Strings.Instance.GetString ("longerthanexpected" + longOperationIndex));
    }

    IEnumerator LongRequestNotification () {
        yield return new WaitForSeconds (10);
        OnApp42RepeatRequest ();
        yield return new WaitForSeconds (10);
        OnApp42RepeatRequest ();
        yield return new WaitForSeconds (10);
        OnApp42RepeatRequest ();
    }

    // ---------------------------------------------------------------------
    public static void SetSourceScreen (ScreenName _sourceScreen) {
        sourceScreen = _sourceScreen;
    }

    public static void SetTransactionType (TransactionType _transactiopType) {
        transactionType = _transactiopType;
    }

    public static void SetPlayerPurchasePreludeActionType (PlayerPurchasePreludeActionType _actionType) {
        playerPurchasePreludeActionType = _actionType;
    }

    // ---------------------------------------------------------------------
    void Start () {
        ResetPurchasingView ();
    }

    // ---------------------------------------------------------------------
    void OnEnable () {
        cloudView.SetActive (true);
        fader.FadeOut (null);
        EventManager.Instance.StartListening ("OnRestorePurchasesFailedUnknown", OnRestorePurchasesFailedUnknown);
        EventManager.Instance.StartListening ("OnRestorePurchasesFailedInvalidPlatform", OnRestorePurchasesFailedInvalidPlatform);
        EventManager.Instance.StartListening ("OnPurchasingNotInitialized", OnPurchasingNotInitialized);
        EventManager.Instance.StartListening ("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventManager.Instance.StartListening ("OnPurchaseSuccess", OnPurchaseSuccess);
        EventManager.Instance.StartListening ("OnPurchaseFailed", OnPurchaseFailed);
        EventManager.Instance.StartListening ("OnValidatePendingProcessed", OnValidatePendingProcessed);
        EventManager.Instance.StartListening ("OnRestorePurchasesZeroResult", OnRestorePurchasesZeroResult);
        EventManager.Instance.StartListening ("OnSystemBackButtonComplex", OnSystemBackButtonComplex);
        EventManager.Instance.StartListening ("OnApp42RepeatRequest", OnApp42RepeatRequest);

        ResetPurchasingView ();
        Invoke ("StartPurchaseLogic", 1.0f);
    }

    // ----------------------------------------------------------------------------
    void OnApplicationQuit () {
        AppManager.isQuitting = true;
    }

    // ---------------------------------------------------------------------
    void OnDisable () {
        if (AppManager.isQuitting) {
            return;
        }

        cloudView.SetActive (false);
        EventManager.Instance.StopListening ("OnRestorePurchasesFailedUnknown", OnRestorePurchasesFailedUnknown);
        EventManager.Instance.StopListening ("OnRestorePurchasesFailedInvalidPlatform", OnRestorePurchasesFailedInvalidPlatform);
        EventManager.Instance.StopListening ("OnPurchasingNotInitialized", OnPurchasingNotInitialized);
        EventManager.Instance.StopListening ("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventManager.Instance.StopListening ("OnPurchaseSuccess", OnPurchaseSuccess);
        EventManager.Instance.StopListening ("OnPurchaseFailed", OnPurchaseFailed);
        EventManager.Instance.StopListening ("OnValidatePendingProcessed", OnValidatePendingProcessed);
        EventManager.Instance.StopListening ("OnRestorePurchasesZeroResult", OnRestorePurchasesZeroResult);
        EventManager.Instance.StopListening ("OnSystemBackButtonComplex", OnSystemBackButtonComplex);
        EventManager.Instance.StopListening ("OnApp42RepeatRequest", OnApp42RepeatRequest);
    }

    // ---------------------------------------------------------------------
    void ResetPurchasingView () {
        StopCoroutineLongRequestNotification ();

        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsShow");
        textPurchaseState.gameObject.SetActive (true);
        textPurchaseState.SetTextInChildren (Strings.Instance.GetString ("plswait"));
        popupError.Hide ();
        popupSuccess.Hide ();
    }

    // ---------------------------------------------------------------------
    void StartPurchaseLogic () {
        textPurchaseState.SetTextInChildren (Strings.Instance.GetString ("processpayment"));

        switch (PurchaseManager.Instance.GetState ()) {
            case PurchaseManagerState.Idle:
            case PurchaseManagerState.PurchaseFailed:
            case PurchaseManagerState.ValidateSuccess:
                if ((transactionType == TransactionType.RemoveAds) || 
                    (transactionType == TransactionType.FullUnlock) || 
                    (transactionType == TransactionType.FullUnlockPriceCut)) {
                    PurchaseManager.Instance.StartPurchase (transactionType);
                } else if (transactionType == TransactionType.RestorePurchases) {
                    textPurchaseState.SetTextInChildren (Strings.Instance.GetString ("restorepurchase"));
                    PurchaseManager.Instance.RestorePurchases ();
                } else {
                    // Intentionally left blank
                }
                break;

            case PurchaseManagerState.ValidateException:
            case PurchaseManagerState.ValidateFailed:
            case PurchaseManagerState.ValidatePending:
                StartCoroutine (PurchaseManager.Instance.ValidatePendingProducts ());
                StopCoroutineLongRequestNotification ();
                coroutineLongRequestNotification = StartCoroutine (LongRequestNotification ());
                break;

            case PurchaseManagerState.PurchaseInProgress:
            case PurchaseManagerState.ValidateInProgress:
                AudioManager.Instance.PlaySfx ("popup_appear");
                textPurchaseState.gameObject.SetActive (false);
                popupError.Show (Strings.Instance.GetString ("pmterror009"));
                Utils.LogRed ("Invalid Purchase Manager State.", true);
                EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
                break;
        }
    }

    // ---------------------------------------------------------------------
    void OnValidatePendingProcessed () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        StopCoroutineLongRequestNotification ();
        textPurchaseState.gameObject.SetActive (false);
        switch (PurchaseManager.Instance.GetState ()) {
            case PurchaseManagerState.ValidateSuccess:
                if (transactionType == TransactionType.RestorePurchases) {
                    popupSuccess.Show (Strings.Instance.GetString ("pmtrestored"));
                } else {
                    popupSuccess.Show (Strings.Instance.GetString ("pmtsuccess"));
                    #if UNITY_IOS || UNITY_EDITOR || UNITY_ANDROID
                    UnityEngine.Purchasing.Product product = PurchaseManager.Instance.GetProductData (transactionType);
                    if (null != product) {
                        UnityAnalyticsWrapper.LogTransaction (
                            product.definition.id,
                            product.metadata.localizedPrice,
                            product.metadata.isoCurrencyCode,
                            null,
                            null
                        );

                    GoogleAnalyticsWrapper.LogTransaction (
                        product.definition.id,
                        product.metadata.localizedPrice,
                        product.metadata.isoCurrencyCode);
                    }
                    #endif
                }
                break;

            case PurchaseManagerState.ValidateFailed:
                popupError.Show (Strings.Instance.GetString ("pmtfailed"));
                break;

            case PurchaseManagerState.ValidateException:
                switch (App42.Instance.GetApp42OperationCode ()) {
                    case App42OperationCode.NetworkUnreacheable:
                        popupError.Show (Strings.Instance.GetString ("pmterror100"));
                        break;

                    case App42OperationCode.RedSemaphore:
                    case App42OperationCode.App42Exception:
                    case App42OperationCode.InfiniteOperation:
                        popupError.Show (Strings.Instance.GetString ("pmterror100"));
                        break;

                    default:
                        popupError.Show (Strings.Instance.GetString ("pmterror100"));
                        break;
                }

                break;
        }

        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");

        // Save immediately
        SaveManager.Instance.Save (true);
    }

    // ---------------------------------------------------------------------
    void OnPurchasingNotInitialized () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        textPurchaseState.gameObject.SetActive (false);
        popupError.Show (Strings.Instance.GetString ("pmterror006"));
        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
    }

    // ---------------------------------------------------------------------
    void OnRestorePurchasesFailedInvalidPlatform () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        textPurchaseState.gameObject.SetActive (false);
        popupError.Show (Strings.Instance.GetString ("pmterror008"));
        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
    }

    // ---------------------------------------------------------------------
    void OnRestorePurchasesFailedUnknown () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        textPurchaseState.gameObject.SetActive (false);
        popupError.Show (Strings.Instance.GetString ("pmterror007"));
        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
    }

    // ---------------------------------------------------------------------
    void OnRestorePurchasesZeroResult () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        textPurchaseState.gameObject.SetActive (false);
        popupSuccess.Show (Strings.Instance.GetString ("pmtrestorezero"));
        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
    }

    // ---------------------------------------------------------------------
    void OnPurchaseFailed () {
        AudioManager.Instance.PlaySfx ("popup_appear");
        textPurchaseState.gameObject.SetActive (false);
        switch (PurchaseManager.Instance.GetPurchaseFailedReason ()) {
            case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
                popupError.Show (Strings.Instance.GetString ("pmterror001"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined:
                popupError.Show (Strings.Instance.GetString ("pmtdeclined"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
                popupError.Show (Strings.Instance.GetString ("pmterror002"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
                popupError.Show (Strings.Instance.GetString ("pmtusercancelled"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
                popupError.Show (Strings.Instance.GetString ("pmterror003"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid:
                popupError.Show (Strings.Instance.GetString ("pmterror004"));
                break;

            case UnityEngine.Purchasing.PurchaseFailureReason.Unknown:
            default:
                popupError.Show (Strings.Instance.GetString ("pmterror005"));
                break;
        }

        EventManager.Instance.BroadcastEvent ("OnAnimatedStarsHide");
    }

    // ---------------------------------------------------------------------
    void OnPurchaseSuccess () {
        if (PurchaseManager.Instance.GetState () == PurchaseManagerState.ValidatePending) {
            StartCoroutine (PurchaseManager.Instance.ValidatePendingProducts ());

            StopCoroutineLongRequestNotification ();
            coroutineLongRequestNotification = StartCoroutine (LongRequestNotification ());
        }
    }

    // ---------------------------------------------------------------------
    public void OnPurchasingViewRetry () {
        ResetPurchasingView ();
        Invoke ("StartPurchaseLogic", 1.0f);
    }

    // --------------------------------------------------------------------
    public void OnSystemBackButtonComplex () {
        OnPurchasingViewLeave ();
    }

    // --------------------------------------------------------------------
    public void OnPurchasingViewLeave () {
        textPurchaseState.gameObject.SetActive (false);
        fader.FadeIn (OnPurchasingViewLeaveFadeOut);
        popupError.Hide ();
        popupSuccess.Hide ();
    }

    // --------------------------------------------------------------------
    void OnPurchasingViewLeaveFadeOut () {
        StopCoroutineLongRequestNotification ();
        ShowSourceScreen ();

        transactionType = TransactionType.None;
        playerPurchasePreludeActionType = PlayerPurchasePreludeActionType.None;
        EventManager.Instance.BroadcastEvent ("OnPurchaseViewLeft");
    }

    // --------------------------------------------------------------------
    void ShowSourceScreen () {
        transform.parent.gameObject.SetActive (false);

        // Return to the view from where we came from
        if (sourceScreen == ScreenName.ScreenTransmissionView) {
            transmissionView.SetActive (true);
        } else {
            mainView.SetActive (true);
        }

        if (PurchaseManager.Instance.GetState () == PurchaseManagerState.ValidateSuccess) {
            switch (playerPurchasePreludeActionType) {
                case PlayerPurchasePreludeActionType.None:
                    //Intentionally left blank
                    break;

                case PlayerPurchasePreludeActionType.RestorePurchase:
                    if (transactionType == TransactionType.RestorePurchases) {
                    } else {
                        Utils.LogRed ("Invalid transaction type for PlayerPurchasePreludeActionType.RestorePurchase.", true);
                    }
                    break;

                case PlayerPurchasePreludeActionType.FastForward:
                    if ((transactionType == TransactionType.FullUnlock) || 
                        (transactionType == TransactionType.FullUnlockPriceCut)) {
                        UnityAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamName.iapReward.ToString (),
                            ParamValue.rewardFastForward.ToString (),
                            false);
                        GoogleAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamValue.rewardFastForward.ToString (),
                            false);

                        FastForwardAdapter.FastForward ();
                    } else {
                        Utils.LogRed ("Invalid transaction type for PlayerPurchasePreludeActionType.FastForward.", true);
                    }
                    break;

                case PlayerPurchasePreludeActionType.RemoveAds:
                    if (transactionType == TransactionType.RemoveAds) {
                        UnityAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamName.iapReward.ToString (),
                            ParamValue.rewardRemoveAds.ToString (),
                            false);
                        GoogleAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamValue.rewardRemoveAds.ToString (),
                            false);
                    } else {
                        Utils.LogRed ("Invalid transaction type for PlayerPurchasePreludeActionType.RemoveAds.", true);
                    }
                    break;

                case PlayerPurchasePreludeActionType.Rewind:
                    if ((transactionType == TransactionType.FullUnlock) || 
                        (transactionType == TransactionType.FullUnlockPriceCut)) {
                        UnityAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamName.iapReward.ToString (),
                            ParamValue.rewardRewind.ToString (),
                            false);
                        GoogleAnalyticsWrapper.LogEvent (
                            EventName.iapRewardDelivered.ToString (),
                            ParamValue.rewardRewind.ToString (),
                            false);

                        RewindAdapter.Rewind (false, false);
                    } else {
                        Utils.LogRed ("Invalid transaction type for PlayerPurchasePreludeActionType.Rewind.", true);
                    }
                    break;
            }
        }
    }    

    public static bool PurchaseProcessingRequired (PurchaseManagerState _state) {
        if ((_state == PurchaseManagerState.PurchaseFailed) ||
            (_state == PurchaseManagerState.ValidateSuccess) ||
            (_state == PurchaseManagerState.Idle)) {
            return false;
        }

        return true;
    }
}

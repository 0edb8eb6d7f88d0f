/*
 * Runs in-app purchasing through Unity IAP and validates each receipt with App42 custom code
 * before confirming it with the store. A purchase from StartPurchase arrives in ProcessPurchase,
 * is queued as a PendingPurchase and left pending with the store. The ValidatePendingProducts
 * coroutine sends queued receipts one at a time and waits for App42 success, failure or exception
 * events, whose handlers mark the entry in progress. Successes are confirmed and kept in
 * validatedPurchases. RestorePurchases replays earlier Apple transactions through the same
 * ProcessPurchase path.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Collections;
using App42_SimpleJSON;

/// <summary>
/// A queued store purchase awaiting receipt validation. Its state moves from Idle to
/// ValidateInProgress and then to a result. Entries left after a validation run go back to Idle for
/// a later attempt.
/// </summary>
public class PendingPurchase
{
    public PendingPurchase()
    {
        pendingPurchaseState = PendingPurchaseState.Idle;
        product = null;
    }

    // Only the actual stuff here. We will create the server request on demand.
    public PendingPurchaseState pendingPurchaseState;
    public Product product;
}

/// <summary>
/// A purchase whose receipt passed validation, stored with the App42 payload that came with the
/// success event.
/// </summary>
public class ValidatedPurchase
{
    public ValidatedPurchase()
    {
        app42Response = null;
        product = null;
    }

    public Product product;
    public JSONClass app42Response;
}

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    private PurchaseFailureReason failedPurchaseReason;
    private PurchaseManagerState state;
    private IStoreController storeController;
    private IExtensionProvider extensions;
    private List<PendingPurchase> pendingPurchases;
    /// <summary>
    /// Static, so it is shared across instances. StartPurchase and RestorePurchases clear it, and
    /// Initialize replaces it.
    /// </summary>
    private static List<ValidatedPurchase> validatedPurchases = null;
    private static PurchaseManager instance;

    /// <summary>
    /// Set by ProcessPurchase so CheckForZeroRestoredPurchases can tell whether a restore delivered
    /// anything.
    /// </summary>
    bool thereArePurchasesToBeRestoredApple;

    #region Initialization/Unloading

    /// <summary>
    /// IsInitialized stays false until OnInitialized stores the store controller. So both this
    /// getter and Awake call Initialize, and each call replaces both lists.
    /// </summary>
    public static PurchaseManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(PurchaseManager)) as PurchaseManager;

                if (!instance)
                {
                    Utils.LogMagenta("There needs to be one active PurchaseManager script on a GameObject in your scene.");
                }
                else
                {
                    if (!instance.IsInitialized())
                    {
                        instance.Initialize();
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Reading Instance here also finds and initializes the manager on first use.
    /// </summary>
    public static bool IsAvailable()
    {
        if (null == Instance)
        {
            return false;
        }

        return true;
    }

    void Awake()
    {
        if (!IsInitialized())
        {
            Initialize();
        }

        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Subscribes the three handlers that record validation results on the entry in progress.
    /// </summary>
    void OnEnable()
    {
        EventManager.Instance.StartListening("OnApp42ValidateSuccess", OnApp42ValidateSuccess);
        EventManager.Instance.StartListening("OnApp42ValidateFailed", OnApp42ValidateFailed);
        EventManager.Instance.StartListening("OnApp42ValidateException", OnApp42ValidateException);
    }

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    /// <summary>
    /// While quitting, EventManager is not touched and the handlers stay subscribed.
    /// </summary>
    void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        EventManager.Instance.StopListening("OnApp42ValidateSuccess", OnApp42ValidateSuccess);
        EventManager.Instance.StopListening("OnApp42ValidateFailed", OnApp42ValidateFailed);
        EventManager.Instance.StopListening("OnApp42ValidateException", OnApp42ValidateException);
    }

    private void Initialize()
    {
        pendingPurchases = new List<PendingPurchase>();
        validatedPurchases = new List<ValidatedPurchase>();
    }

    //
    // End of Availability/Initialization----------------
    //

    public List<ValidatedPurchase> GetValidatedPurchases()
    {
        return validatedPurchases;
    }

    /// <summary>
    /// True only after the store has handed over its controller and extensions in OnInitialized;
    /// running Initialize does not make it true.
    /// </summary>
    public bool IsInitialized()
    {
        return storeController != null && extensions != null;
    }

    public PurchaseManagerState GetState()
    {
        return state;
    }

    public PurchaseFailureReason GetPurchaseFailedReason()
    {
        return failedPurchaseReason;
    }

    /// <summary>
    /// Looks the product up by the id from TransactionTypeToString. Returns null before
    /// initialization, or when the product is absent or not available to purchase.
    /// </summary>
    public Product GetProductData(TransactionType _productId)
    {
        return GetProductData(TransactionTypeToString(_productId));
    }

    private Product GetProductData(string _productId)
    {
        if (!IsInitialized())
        {
            Utils.LogMagenta("GetProductData(). Not initialized.");
            return null;
        }

        foreach (Product product in storeController.products.all)
        {
            if (product.definition.id.Equals(_productId) &&
               product.availableToPurchase)
            {
                return product;
            }
        }

        return null;
    }

    /// <summary>
    /// Before the store is initialized the state is left unchanged.
    /// </summary>
    public void SetState(PurchaseManagerState _state)
    {
        if (!IsInitialized())
        {
            Utils.LogMagenta("SetState(). Not initialized.");
            return;
        }

        state = _state;
        Utils.LogMagenta("Changing manager state to:" + state);
    }

    /// <summary>
    /// Earlier validated results are cleared first, even when the call then returns early. A
    /// purchase or validation in progress blocks a new one, but queued unvalidated purchases only
    /// cause a warning. The store answers through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void StartPurchase(TransactionType _transactionType)
    {
        validatedPurchases.Clear();

        string purchaseId = TransactionTypeToString(_transactionType);

        if (!IsInitialized())
        {
            EventManager.Instance.BroadcastEvent("OnPurchasingNotInitialized");
            Utils.LogMagenta("StartPurchase(). Not initialized.");
            return;
        }

        if (state == PurchaseManagerState.PurchaseInProgress ||
           GetState() == PurchaseManagerState.ValidateInProgress)
        {
            Utils.LogMagenta("IAP. A purchase or validation is in progress. Aborting.");
            return;
        }

        if (pendingPurchases.Count != 0)
        {
            Utils.LogMagenta("IAP. Warning, there are waiting purchases to be validated, one more will be added to the list.");
        }

        Utils.LogMagenta("IAP. Start purchase " + purchaseId);
        SetState(PurchaseManagerState.PurchaseInProgress);
        storeController.InitiatePurchase(purchaseId);
    }

    /// <summary>
    /// Validates queued purchases in order, one request at a time; processedReceiptsCount indexes
    /// the entry being worked on. An Idle entry is sent and marked in progress. Later passes wait
    /// while it stays in progress, move on after a success and stop at the first failure or
    /// exception. Example: A then B queued, A succeeds, B fails; A is removed, B is reset to Idle
    /// and the state becomes ValidateFailed. With an empty queue the loop never runs, the state
    /// stays ValidateInProgress and the completion event is still broadcast.
    /// </summary>
    public IEnumerator ValidatePendingProducts()
    {
        if (!IsInitialized())
        {
            Utils.LogMagenta("ValidatePendingProducts(). Not initialized.");
            EventManager.Instance.BroadcastEvent("OnValidatePendingProcessed");
            yield break;
        }

        SetState(PurchaseManagerState.ValidateInProgress);

        int processedReceiptsCount = 0;
        bool breakFromLoop = false;
        while (processedReceiptsCount < pendingPurchases.Count)
        {
            if (pendingPurchases[processedReceiptsCount].pendingPurchaseState != PendingPurchaseState.Idle)
            {
                switch (pendingPurchases[processedReceiptsCount].pendingPurchaseState)
                {
                    case PendingPurchaseState.ValidateSuccess:
                        // Step past the validated entry; after the last one, stop and settle the
                        // results.
                        ++processedReceiptsCount;

                        // Break out for all purchases.
                        if (processedReceiptsCount >= pendingPurchases.Count)
                        {
                            breakFromLoop = true;
                        }
                        break;

                    case PendingPurchaseState.ValidateFailed:
                    case PendingPurchaseState.ValidateException:
                        breakFromLoop = true;
                        break;

                    // A result is still awaited, so wait an extra frame.
                    default:
                        yield return null;
                        break;
                }
            }

            // Each pass waits one frame, giving the App42 events time to change the entry's state.
            yield return null;

            // Break out same frame.
            if (breakFromLoop)
            {
                // Validated entries are removed one per pass, with a recount each time, because
                // RemoveAt shifts the later indices.
                while (true)
                {
                    int successCount = 0;
                    for (int i = 0; i < pendingPurchases.Count; ++i)
                    {
                        if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateSuccess)
                        {
                            successCount++;
                        }
                    }

                    // If no successes remain, an empty queue means every entry validated.
                    // Otherwise the first failed or exception entry in queue order sets the state.
                    // The inner break leaves only the for loop; the break after it leaves the
                    // while.
                    if (successCount == 0)
                    {
                        if (pendingPurchases.Count == 0)
                        {
                            SetState(PurchaseManagerState.ValidateSuccess);
                            break;
                        }

                        for (int i = 0; i < pendingPurchases.Count; i++)
                        {
                            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateException)
                            {
                                SetState(PurchaseManagerState.ValidateException);
                                break;
                            }

                            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateFailed)
                            {
                                SetState(PurchaseManagerState.ValidateFailed);
                                break;
                            }
                        }
                        break;
                    }
                    else
                    {
                        for (int i = 0; i < pendingPurchases.Count; i++)
                        {
                            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateSuccess)
                            {
                                pendingPurchases.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                // Entries still queued go back to Idle so the next run sends them again.
                for (int i = 0; i < pendingPurchases.Count; i++)
                {
                    pendingPurchases[i].pendingPurchaseState = PendingPurchaseState.Idle;
                }
                break;
            }

            // Process new purchase.
            if (pendingPurchases[processedReceiptsCount].pendingPurchaseState == PendingPurchaseState.Idle)
            {
                // The entry is marked before sending, so this branch runs once per entry and the
                // result handlers can find it.
                pendingPurchases[processedReceiptsCount].pendingPurchaseState = PendingPurchaseState.ValidateInProgress;

                // The store receipt is parsed as a JSON object, and the store-specific product id
                // is added before it goes to App42.
                JSONClass receiptAsJSONObj = (JSONClass)(JSON.Parse(pendingPurchases[processedReceiptsCount].product.receipt));
                receiptAsJSONObj["productId"] = pendingPurchases[processedReceiptsCount].product.definition.storeSpecificId;
                App42.Instance.RunCustomCode(App42RequestType.Validate, receiptAsJSONObj, 3, null);
            }
        }

        // This event is broadcast on every exit, including the uninitialized one above.
        EventManager.Instance.BroadcastEvent("OnValidatePendingProcessed");
    }

    /// <summary>
    /// Acts on the first entry marked ValidateInProgress. The payload EventManager holds for this
    /// event is stored with the product. The purchase is then confirmed with the store, so it stops
    /// being pending.
    /// </summary>
    public void OnApp42ValidateSuccess()
    {
        for (int i = 0; i < pendingPurchases.Count; ++i)
        {
            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateInProgress)
            {
                // Analytics are logged only in the free-to-play feature set.
                if (FeatureSet.FreeToPlay())
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.validateSuccess.ToString(),
                                                   ParamName.osName.ToString(), App42.Instance.GetOsName().ToString(),
                                                   ParamName.productName.ToString(), pendingPurchases[i].product.definition.id);

                    GoogleAnalyticsWrapper.LogEvent(EventName.purchaseValidation.ToString(),
                                                    EventName.validateSuccess.ToString(),
                                                   pendingPurchases[i].product.definition.id);
                }

                ValidatedPurchase validatedPurchase = new ValidatedPurchase();
                validatedPurchase.product = pendingPurchases[i].product;
                validatedPurchase.app42Response = EventManager.Instance.GetPayload();

                validatedPurchases.Add(validatedPurchase);
                pendingPurchases[i].pendingPurchaseState = PendingPurchaseState.ValidateSuccess;
                CompletePurchase(pendingPurchases[i].product);
                break;
            }
        }

        Utils.LogMagenta("IAP. OnApp42ValidateSuccess().");
    }

    /// <summary>
    /// Marks the in-progress entry failed. It is not confirmed with the store, and the coroutine
    /// later resets it to Idle for another attempt.
    /// </summary>
    public void OnApp42ValidateFailed()
    {
        for (int i = 0; i < pendingPurchases.Count; ++i)
        {
            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateInProgress)
            {
                if (FeatureSet.FreeToPlay())
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.validateFailed.ToString(),
                                                   ParamName.osName.ToString(), App42.Instance.GetOsName().ToString(),
                                                   ParamName.productName.ToString(), pendingPurchases[i].product.definition.id);

                    GoogleAnalyticsWrapper.LogEvent(EventName.purchaseValidation.ToString(),
                                                    EventName.validateFailed.ToString(),
                                                   pendingPurchases[i].product.definition.id);
                }

                pendingPurchases[i].pendingPurchaseState = PendingPurchaseState.ValidateFailed;
                break;
            }
        }

        Utils.LogMagenta("IAP. OnApp42ValidateFailed().");
    }

    /// <summary>
    /// Works like the failure handler, but records an exception, so ValidatePendingProducts reports
    /// ValidateException.
    /// </summary>
    public void OnApp42ValidateException()
    {
        for (int i = 0; i < pendingPurchases.Count; ++i)
        {
            if (pendingPurchases[i].pendingPurchaseState == PendingPurchaseState.ValidateInProgress)
            {
                if (FeatureSet.FreeToPlay())
                {
                    UnityAnalyticsWrapper.LogEvent(EventName.validateException.ToString(),
                                                   ParamName.osName.ToString(), App42.Instance.GetOsName().ToString(),
                                                   ParamName.productName.ToString(), pendingPurchases[i].product.definition.id);

                    GoogleAnalyticsWrapper.LogEvent(EventName.purchaseValidation.ToString(),
                                                    EventName.validateException.ToString(),
                                                    pendingPurchases[i].product.definition.id);
                }

                pendingPurchases[i].pendingPurchaseState = PendingPurchaseState.ValidateException;
                break;
            }
        }

        Utils.LogMagenta("IAP. OnApp42ValidateException().");
    }

    /// <summary>
    /// Finishes the transaction with the store; until this call, the Pending result from
    /// ProcessPurchase keeps it open.
    /// </summary>
    public void CompletePurchase(Product _purchase)
    {
        if (!IsInitialized())
        {
            Utils.LogMagenta("CompletePurchase(). Not initialized.");
            return;
        }

        storeController.ConfirmPendingPurchase(_purchase);
        Utils.LogMagenta("IAP. Pending product purchase confirmed.");
    }

    /// <summary>
    /// Only Apple platforms restore; elsewhere a failure event is broadcast. Restored transactions
    /// arrive through ProcessPurchase, which sets the flag, so the flag is cleared before the
    /// request.
    /// </summary>
    public void RestorePurchases()
    {
        validatedPurchases.Clear();

        if (!IsInitialized())
        {
            EventManager.Instance.BroadcastEvent("OnPurchasingNotInitialized");
            Utils.LogMagenta("RestorePurchases(). Not initialized.");
            return;
        }

        thereArePurchasesToBeRestoredApple = false;
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
            {
                if (result)
                {
                    Utils.LogMagenta("IAP. RestorePurchases() success.");
                    // The coroutine is started by name, so this string must match the method name
                    // below.
                    StartCoroutine("CheckForZeroRestoredPurchases");
                }
                else
                {
                    EventManager.Instance.BroadcastEvent("OnRestorePurchasesFailedUnknown");
                    Utils.LogMagenta("IAP. RestorePurchases() failed. Unknown reason.");
                }
            });
        }
        else
        {
            EventManager.Instance.BroadcastEvent("OnRestorePurchasesFailedInvalidPlatform");
            Utils.LogMagenta("IAP. RestorePurchases() failed. Invalid platform.");
        }
    }

    /// <summary>
    /// After the configured delay, reports that nothing was restored if no ProcessPurchase call has
    /// set the flag in the meantime.
    /// </summary>
    private IEnumerator CheckForZeroRestoredPurchases()
    {
        yield return new WaitForSeconds(BalanceHardcoded.BALANCE_TIME_TO_WAIT_FOR_ZERO_RESTORED_PURCHASES_CHECK);

        if (!thereArePurchasesToBeRestoredApple)
        {
            EventManager.Instance.BroadcastEvent("OnRestorePurchasesZeroResult");
        }
    }

    /// <summary>
    /// From here on IsInitialized is true, so purchases, state changes and validation are allowed.
    /// </summary>
    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
    {
        storeController = _controller;
        extensions = _extensions;

        Utils.LogMagenta("IAP. OnInitialized() success. Listing all products:");

        if (FeatureSet.FreeToPlay())
        {
            UnityAnalyticsWrapper.LogEvent(EventName.purchaseInitializeSuccess.ToString(),
                                           ParamName.osName.ToString(), App42.Instance.GetOsName().ToString());

            GoogleAnalyticsWrapper.LogEvent(EventName.purchaseInitialize.ToString(),
                                            EventName.purchaseInitializeSuccess.ToString());
        }
    }

    /// <summary>
    /// Clearing both keeps IsInitialized false, so later calls log and return or broadcast
    /// OnPurchasingNotInitialized.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        storeController = null;
        extensions = null;

        if (FeatureSet.FreeToPlay())
        {
            UnityAnalyticsWrapper.LogEvent(EventName.purchaseInitializeFailed.ToString(),
                                           ParamName.osName.ToString(), App42.Instance.GetOsName().ToString());

            GoogleAnalyticsWrapper.LogEvent(EventName.purchaseInitialize.ToString(),
                                            EventName.purchaseInitializeFailed.ToString(),
                                            error.ToString());
        }

        Utils.LogMagenta("IAP. OnInitialized() failed. Reason - " + error);
    }

    /// <summary>
    /// Returning Pending leaves the transaction open with the store until CompletePurchase confirms
    /// it after validation. OnPurchaseSuccess is broadcast before any validation has taken place.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e)
    {
        thereArePurchasesToBeRestoredApple = true;
        SetState(PurchaseManagerState.ValidatePending);

        PendingPurchase pendingPurchase = new PendingPurchase();
        pendingPurchase.product = (Product)(_e.purchasedProduct);
        pendingPurchases.Add(pendingPurchase);

        Utils.LogMagenta("IAP. ProcessPurchase() receipt:" + _e.purchasedProduct.receipt);
        Utils.LogMagenta("IAP. ProcessPurchase() completed. Waiting for validation.");
        EventManager.Instance.BroadcastEvent("OnPurchaseSuccess");
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// The reason is kept so GetPurchaseFailedReason can return it.
    /// </summary>
    public void OnPurchaseFailed(Product _i, PurchaseFailureReason _p)
    {
        SetState(PurchaseManagerState.PurchaseFailed);
        failedPurchaseReason = _p;

        Utils.LogMagenta("IAP. Purchase failed.");

        if (FeatureSet.FreeToPlay())
        {
            UnityAnalyticsWrapper.LogEvent(EventName.purchaseFailed.ToString(),
                                           ParamName.osName.ToString(), App42.Instance.GetOsName().ToString(),
                                           ParamName.productName.ToString(), _i.definition.id,
                                           ParamName.purchaseFailedReason.ToString(), _p.ToString());

            GoogleAnalyticsWrapper.LogEvent(EventName.purchaseFailed.ToString(), _i.definition.id, _p.ToString());
        }

        EventManager.Instance.BroadcastEvent("OnPurchaseFailed");
    }
    #endregion

    /// <summary>
    /// Matches substrings of the lower-cased id, so order matters: "zarya1_unlock_cut" also
    /// contains "unlock" and must be tested first. "zarya1_removeads" matches "remove", and
    /// anything unmatched gives None.
    /// </summary>
    public static TransactionType StringToTransactionType(string _rawData)
    {
        string data = _rawData.ToLower();

        if (data.Contains("unlock_cut"))
        {
            return TransactionType.FullUnlockPriceCut;
        }
        else if (data.Contains("unlock"))
        {
            return TransactionType.FullUnlock;
        }
        else if (data.Contains("remove"))
        {
            return TransactionType.RemoveAds;
        }
        else if (data.Contains("restore"))
        {
            return TransactionType.RestorePurchases;
        }

        Utils.LogMagenta("Unidentified transaction type (1).");
        return TransactionType.None;
    }

    /// <summary>
    /// Store product ids for each transaction type, which StringToTransactionType maps back; any
    /// other type yields "none".
    /// </summary>
    public static string TransactionTypeToString(TransactionType _transactionType)
    {
        switch (_transactionType)
        {
            case TransactionType.FullUnlock:
                return "zarya1_unlock";

            case TransactionType.RemoveAds:
                return "zarya1_removeads";

            case TransactionType.FullUnlockPriceCut:
                return "zarya1_unlock_cut";

            case TransactionType.RestorePurchases:
                return "zarya1_restore";

            default:
                Utils.LogMagenta("Unidentified transaction type (2).");
                return "none";
        }
    }
}

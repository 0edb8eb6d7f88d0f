/// <summary>
/// Event names, always used through ToString(). The On... ones are EventManager events; the rest
/// are analytics events.
/// </summary>
public enum EventName
{
    // EventManager events
    OnLanguageChange,
    OnRewindConfirm,
    OnSystemBackButton,
    OnUnlockComboOfferDismissed,
    OnUnlockIapOfferDismissed,
    OnUserAdViewIntent,
    OnUserPurchaseIntent,
    OnUserPurchaseIntentWithBlock,
    OnUserSignInIntentWithBlock,
    OnWindowModeUpdateRequired,

    // Analytics events
    onBoarding,
    qualityVisual,
    gameOver,
    signIn,
    timerValidated,
    adRewardDelivered,
    iapRewardDelivered,
    iapOffer,
    iapOfferClose,
    iapOfferProceed,
    purchaseInitialize,
    purchaseInitializeSuccess,
    purchaseInitializeFailed,
    purchaseFailed,
    purchaseValidation,
    validateSuccess,
    validateFailed,
    validateException,
}

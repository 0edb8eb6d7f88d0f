/// <summary>
/// Progress of the current purchase and its receipt check.
/// </summary>
public enum PurchaseManagerState
{
    Idle,
    PurchaseInProgress,
    PurchaseFailed,
    ValidatePending,
    ValidateInProgress,
    ValidateSuccess,
    ValidateFailed,
    ValidateException,
}

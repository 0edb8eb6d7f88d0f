/// <summary>
/// Progress of the receipt check of one pending purchase.
/// </summary>
public enum PendingPurchaseState
{
    Idle,
    ValidateInProgress,
    ValidateSuccess,
    ValidateFailed,
    ValidateException,
}

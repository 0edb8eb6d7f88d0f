/// <summary>
/// What a purchase buys.
/// </summary>
public enum TransactionType
{
    None,
    FullUnlock,
    FullUnlockPriceCut,
    RemoveAds,
    RestorePurchases,
}

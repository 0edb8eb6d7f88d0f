/// <summary>
/// What the player was doing when the purchase view opened.
/// </summary>
public enum PlayerPurchasePreludeActionType
{
    None,
    FastForward,
    Rewind,
    RemoveAds,
    RestorePurchase,
}

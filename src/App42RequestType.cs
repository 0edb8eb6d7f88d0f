/// <summary>
/// Requests sent through the App42 wrapper; None before the first.
/// </summary>
public enum App42RequestType
{
    None,
    Register,
    Validate,
    AdKey,
    TimeKey,
    TimeKeySilent,
    ChangeOwner,
    SyncSilent,
    SignIn,
    PriceCut,
}

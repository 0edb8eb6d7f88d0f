/// <summary>
/// Screen a purchase, ad or sign-in view was opened from.
/// </summary>
public enum ScreenName
{
    ScreenMainView,
    ScreenTransmissionView,
}

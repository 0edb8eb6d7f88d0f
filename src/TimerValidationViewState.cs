/// <summary>
/// Outcome of the server time check in TimerValidationViewManager.
/// </summary>
public enum TimerValidationViewState
{
    Idle,
    App42Succces,
    App42TimerReset,
    App42Exception,
}

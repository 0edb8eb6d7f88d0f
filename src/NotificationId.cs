/// <summary>
/// Local notifications: the retention reminders by day, and the story timer.
/// </summary>
public enum NotificationId
{
    Retention1,
    Retention3,
    Retention7,
    Retention14,
    Retention28,
    Retention365,
    Timer,
}

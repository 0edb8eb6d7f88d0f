/*
 * Static notification calls used by NotificationsManager; each body is empty here, and
 * FeatureAvailable returns false.
 */
using UnityEngine;

public class NotificationsWrapper
{
    public NotificationsWrapper()
    {
    }

    public static bool FeatureAvailable()
    {
        return false;
    }

    public static void Initialize()
    {

    }

    public static void CancelAllNotifications()
    {

    }

    public static void ScheduleNotification(int _triggerInSeconds, string _title, string _text, NotificationId _type)
    {

    }
}

/*
 * Schedules reminder notifications when the app leaves the foreground and cancels them when it
 * returns, while learning at which hours of the day the app is used. Awake starts a 60-second
 * timer, and each time Update sees it fire, the current hour's counter in NotificationsOptimalTime
 * grows by one. On pause or quit, ScheduleNotifications queues six retention messages at fixed day
 * offsets, plus one for the end of a running game timer. OptimizeShowTime moves the retention
 * messages toward the learned peak hour and moves the timer message out of do-not-disturb hours.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class NotificationsManager : MonoBehaviour
{
    void Awake()
    {
        learnTimer.Reset(learnInterval);

        NotificationsWrapper.Initialize();
        // Any reminders scheduled by an earlier pause or quit are cleared because the player is
        // back in the app. DontDestroyOnLoad keeps the timer and lifecycle callbacks alive across
        // scene loads.
        NotificationsWrapper.CancelAllNotifications();

        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Pausing schedules the set and resuming cancels it, so reminders do not fire while the app is
    /// in use.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ScheduleNotifications();
        }
        else
        {
            NotificationsWrapper.CancelAllNotifications();
        }
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    /// <summary>
    /// Returns an adjusted delay in seconds. With _optimizeForPeakHour, a fire time on another
    /// calendar day is shifted by whole hours to that day's peak hour. For example, 15:20 plus
    /// 86400 s gives 15:20 tomorrow, and a peak hour of 19 adds 4 × 3600 s, giving 19:20. A fire
    /// time still on today's date is not shifted and falls through to the log. Without the flag, a
    /// fire time inside a do-not-disturb hour is pushed forward hour by hour.
    /// </summary>
    private int OptimizeShowTime(int _secondsFromNow, bool _optimizeForPeakHour = true)
    {
        int peakHour = NotificationsOptimalTime.Instance.GetPeakAppUseHour();
        DateTime candidateFireTime = DateTime.Now;
        candidateFireTime = candidateFireTime.AddSeconds(_secondsFromNow);

        if (_optimizeForPeakHour)
        {
            if (candidateFireTime.Day != DateTime.Now.Day ||
               candidateFireTime.Month != DateTime.Now.Month ||
               candidateFireTime.Year != DateTime.Now.Year)
            {
                // Optimize for that day candidate's peak hour.
                int newSecondsFromNow = _secondsFromNow + (peakHour - candidateFireTime.Hour) * 3600;
                return newSecondsFromNow;
            }
        }
        else
        {
            if (NotificationsOptimalTime.Instance.DoNotDisturbHour(candidateFireTime.Hour))
            {
                // Set the notification to the first hour in the future that won't be a Do Not Disturb Hour.
                for (int i = 0; i < 24; i++)
                {
                    // i + 1 is the number of hours added so far. Example with the default quiet
                    // hours 23 and 0–7: a fire time of 23:30 first clears the range at 08:30 on i
                    // = 8, so 9 × 3600 s is added.
                    candidateFireTime = candidateFireTime.AddHours(1);

                    if (!NotificationsOptimalTime.Instance.DoNotDisturbHour(candidateFireTime.Hour))
                    {
                        int newSecondsFromNow = _secondsFromNow + (i + 1) * 3600;
                        return newSecondsFromNow;
                    }
                }
            }
            else
            {
                // The candidate fire time is already optimal. Just return it.
                return _secondsFromNow;
            }
        }

        // This is reached for a same-day fire time on the peak path, or when all 24 following
        // hours are do-not-disturb; the delay is then used unchanged.
        Utils.LogRed("Could not optimize notification fire time!!!");
        return _secondsFromNow;
    }

    void ScheduleNotifications()
    {
        // Cancelling first means repeated pause or quit calls replace the set rather than add to
        // it.
        NotificationsWrapper.CancelAllNotifications();

        int genericId = Utils.RandInt(0, 2);

        // C# evaluates arguments left to right, so the name and the text in each call use the same
        // genericId before the post-increment advances it. The six messages rotate through the
        // three pairs from a random start, and the modulo keeps the index in range.
        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[0]),
                                                  Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                                                  Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                                                  NotificationId.Retention1);

        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[1]),
                                                  Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                                                  Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                                                  NotificationId.Retention3);

        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[2]),
                                                  Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                                                  Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                                                  NotificationId.Retention7);

        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[3]),
                                                  Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                                                  Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                                                  NotificationId.Retention14);

        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[4]),
                              Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                              Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                              NotificationId.Retention28);

        NotificationsWrapper.ScheduleNotification(OptimizeShowTime(genericNotificationTimings[5]),
                                                  Strings.Instance.GetString(npcNamesIds[genericId % npcNamesIds.Length]),
                                                  Strings.Instance.GetString(genericNotificationsIds[genericId++ % genericNotificationsIds.Length]),
                                                  NotificationId.Retention365);
        
        //Don't show this if we are not in game.
        if (Save.Active.TimerSpawned())
        {
            // timerId indexes both tables, so the speaker's name and the line shown come from the
            // same position.
            int timerId = Utils.RandInt(0, 2);
            int timerRemainingTime = (int)Save.Active.GetTimerRemainingTime() + 10; // Give it 10 extra seconds to be sure.

            // false here means the end-of-timer message keeps its delay and only skips
            // do-not-disturb hours.
            NotificationsWrapper.ScheduleNotification(OptimizeShowTime(timerRemainingTime, false),
                                                      Strings.Instance.GetString(npcNamesIds[timerId]),
                                                      Strings.Instance.GetString(npcNotificationsIds[timerId]),
                                                      NotificationId.Timer);
        }
    }

    /// <summary>
    /// Update does not advance the counters while the app is paused, so each counter grows by about
    /// one per minute the app runs in that hour.
    /// </summary>
    public void Update()
    {
        if (learnTimer.Fired())
        {
            learnTimer.Reset(learnInterval);

            NotificationsOptimalTime.Instance.IncrementAppUseTime();
        }
    }

    private const float learnInterval = 60f;    // How often do we add session time for 24 hour date.
    private Timer learnTimer = Timer.NewTimer();

    /// <summary>
    /// These are string-table keys for Strings.Instance.GetString; each of the three arrays has
    /// three entries, which the modulo and timerId indexing rely on.
    /// </summary>
    private string[] genericNotificationsIds = { "notifgeneric0", "notifgeneric1", "notifgeneric2" };
    private string[] npcNotificationsIds = { "notifnpc0", "notifnpc1", "notifnpc2" };
    private string[] npcNamesIds = { "notifnpcsavvy", "notifnpcbones", "notifnpcchase" };

    /// <summary>
    /// Delays in seconds for the six retention messages, used in order with Retention1 through
    /// Retention365.
    /// </summary>
    private int[] genericNotificationTimings = { 1 * 24 * 60 * 60,    // Day 1
                                                 3 * 24 * 60 * 60,    // Day 3
                                                 7 * 24 * 60 * 60,    // Day 7
                                                 14 * 24 * 60 * 60,   // Day 14
                                                 28 * 24 * 60 * 60,   // Day 28
                                                 365 * 24 * 60 * 60};  // Day 365
}

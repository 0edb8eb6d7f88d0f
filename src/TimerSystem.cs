using System;

/// <summary>
/// The story's wall-clock timer: it fires at a date, so it keeps running while the game is closed,
/// and Save stores it as that date's ticks. It reads DateTime.Now when asked, as Save does.
/// </summary>
public class TimerSystem
{
    private DateTime fireDate;

    /// <summary>
    /// The id is a tag for the caller; every caller passes 0 and nothing reads it back.
    /// </summary>
    public static TimerSystem NewTimer(DateTime _fireDate, int _id)
    {
        TimerSystem timer = new TimerSystem();
        timer.fireDate = _fireDate;
        return timer;
    }

    public static TimerSystem NewTimer(float _seconds, int _id)
    {
        return NewTimer(DateTime.Now.AddSeconds(_seconds), _id);
    }

    /// <summary>
    /// Nothing to release: Save keeps its timer across scene loads, and it must go on counting.
    /// </summary>
    public static void ReleaseAllTimers()
    {

    }

    /// <summary>
    /// Nothing to tick: the clock is read when a timer is asked.
    /// </summary>
    public static void Update()
    {

    }

    public bool Fired()
    {
        return (DateTime.Now >= fireDate);
    }

    /// <summary>
    /// Seconds left until the fire date, down to 0.
    /// </summary>
    public float GetCurrentValue()
    {
        double seconds = (fireDate - DateTime.Now).TotalSeconds;
        return (float)Math.Max(seconds, 0.0);
    }

    public DateTime GetFireDate()
    {
        return fireDate;
    }
}

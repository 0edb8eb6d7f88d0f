using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Countdown in game time. Live timers are kept in one list that TimersManager ticks once a frame
/// through Update; a released timer leaves the list and stops counting until it is reset. A new
/// timer, or one reset to 0, has already fired.
/// </summary>
public class Timer
{
    private static List<Timer> liveTimers = new List<Timer>();
    /// <summary>
    /// Pausing belongs to the alias, so a timer that is made or reset while its alias is paused
    /// waits too; the story makes a new timer for every step.
    /// </summary>
    private static List<string> pausedAliases = new List<string>();

    private float duration = 0.0f;
    /// <summary>
    /// Scaled seconds since the last Reset; it keeps growing after the timer fires, which is what
    /// GetOverflowTimes counts.
    /// </summary>
    private float elapsed = 0.0f;
    /// <summary>
    /// GetOverflowTimes as the Reset found it, so that a caller that resets before reading still
    /// gets the overrun of the firing it answers.
    /// </summary>
    private float overflowTimesAtReset = 0.0f;
    private float scale = 1.0f;
    private string alias = string.Empty;
    private bool firedOnceTaken = false;
    private bool live = false;

    public static Timer NewTimer()
    {
        Timer timer = new Timer();
        timer.live = true;
        liveTimers.Add(timer);
        return timer;
    }

    public static void ReleaseTimer(Timer _timer)
    {
        if (_timer == null || !_timer.live)
        {
            return;
        }

        _timer.live = false;
        liveTimers.Remove(_timer);
    }

    /// <summary>
    /// Called before a scene load: every timer stops and every pause is forgotten.
    /// </summary>
    public static void ReleaseAllTimers()
    {
        for (int i = 0; i < liveTimers.Count; i++)
        {
            liveTimers[i].live = false;
        }
        liveTimers.Clear();
        pausedAliases.Clear();
    }

    public static void PauseAll(string _alias)
    {
        if (!pausedAliases.Contains(_alias))
        {
            pausedAliases.Add(_alias);
        }
    }

    public static void ResumeAll()
    {
        pausedAliases.Clear();
    }

    public static void Update()
    {
        float deltaTime = Time.deltaTime;

        for (int i = 0; i < liveTimers.Count; i++)
        {
            Timer timer = liveTimers[i];
            if (!pausedAliases.Contains(timer.alias))
            {
                timer.elapsed += deltaTime * timer.scale;
            }
        }
    }

    /// <summary>
    /// Stays true from the frame the countdown reaches zero until the next Reset.
    /// </summary>
    public bool Fired()
    {
        return (elapsed >= duration);
    }

    /// <summary>
    /// True only on the first call after the timer fires, so a caller polling every frame acts
    /// once per Reset.
    /// </summary>
    public bool FiredOnce()
    {
        if (!Fired() || firedOnceTaken)
        {
            return false;
        }

        firedOnceTaken = true;
        return true;
    }

    /// <summary>
    /// Starts a new countdown of the given length, keeping the last firing's overrun for
    /// GetOverflowTimes. The scale and alias are kept, and a released timer starts ticking again.
    /// </summary>
    public void Reset(float _seconds)
    {
        overflowTimesAtReset = GetOverflowTimes();
        duration = _seconds;
        elapsed = 0.0f;
        firedOnceTaken = false;

        if (!live)
        {
            live = true;
            liveTimers.Add(this);
        }
    }

    /// <summary>
    /// How fast the countdown runs: at 2 it covers two of its seconds in one second of game time.
    /// </summary>
    public void SetScale(float _scale)
    {
        scale = _scale;
    }

    public void SetAlias(string _alias)
    {
        alias = _alias;
    }

    /// <summary>
    /// What is left of the countdown, down to 0.
    /// </summary>
    public float GetCurrentValue()
    {
        return System.Math.Max(duration - elapsed, 0.0f);
    }

    /// <summary>
    /// How much of the countdown has run, from 0 up to its length.
    /// </summary>
    public float GetCurrentValueInverse()
    {
        return duration - GetCurrentValue();
    }

    /// <summary>
    /// The share of the countdown that has run, 0 to 1; a zero-length countdown gives 1.
    /// </summary>
    public float GetLerp()
    {
        if (duration <= 0.0f)
        {
            return 1.0f;
        }

        return Mathf.Clamp01(elapsed / duration);
    }

    /// <summary>
    /// How many whole lengths the last firing ran past its firing point, the same before and after
    /// the Reset that follows it; 0 before the first firing and for a zero length. A typing timer
    /// of 0.02 s that fires on a 0.07 s frame has overrun by 0.05 s, so this gives 2: with the
    /// firing step itself, 3 steps are due.
    /// </summary>
    public float GetOverflowTimes()
    {
        if (duration <= 0.0f)
        {
            return 0.0f;
        }

        if (elapsed < duration)
        {
            return overflowTimesAtReset;
        }

        return Mathf.Floor((elapsed - duration) / duration);
    }
}

/*
 * Blinks a notification on and off while enabled. Each time the timer fires, Update flips between
 * a shown state (full alpha, a dim black fade and a sound effect) and a hidden state, then rearms
 * the timer. OnEnable restarts the cycle in the hidden state. OnDestroy releases the timer
 * obtained from Timer.NewTimer.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericNotificationManager : MonoBehaviour
{
    public CanvasGroup notificationCanvasGroup;
    public Image fade;

    public float timeToShow = 0.5f;
    public float timeToHide = 0.5f;

    private Timer blinkTimer = Timer.NewTimer();
    private int blinkTimerMode = 0;       // 0 Hide, 1 Show

    public void OnEnable()
    {
        notificationCanvasGroup.alpha = 0.0f;
        blinkTimerMode = 0;
        // The first hidden phase lasts timeToShow, and later hidden phases last timeToHide.
        blinkTimer.Reset(timeToShow);
    }

    public void Update()
    {
        if(blinkTimer.Fired())
        {
            // Mode 0 means a hidden phase just ended. The code switches to shown and holds it for
            // timeToShow, so the sound plays once per shown phase.
            if(blinkTimerMode==0)
            {
                blinkTimerMode = 1;
                blinkTimer.Reset(timeToShow);
                AudioManager.Instance.PlaySfx("generic_notification", true);
                notificationCanvasGroup.alpha = 1.0f;
                fade.color = new Color(0, 0, 0, 0.3f);
            }
            else
            {
                blinkTimerMode = 0;
                blinkTimer.Reset(timeToHide);
                notificationCanvasGroup.alpha = 0.0f;
                fade.color = new Color(0, 0, 0, 0.0f);
            }
        }
    }

    void OnDestroy()
    {
        Timer.ReleaseTimer(blinkTimer);
    }
}

/*
 * Blinks a time-hack notification: it stays hidden for 0.5 seconds, then shows for 0.75 seconds,
 * and repeats. Each shown phase alternates its content, so the rewind text and the rewind icon
 * take turns appearing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TimeHackNotification : MonoBehaviour
{
    public CanvasGroup notificationCanvasGroup;
    public Image fade;

    public Image rewindIcon;
    public TextMeshProUGUI rewindText;

    private int textImageCounter;

    private Timer blinkTimer = Timer.NewTimer();
    private int blinkTimerMode = 0;       // 0 Hide, 1 Show

    public void OnEnable()
    {
        notificationCanvasGroup.alpha = 0.0f;
        blinkTimerMode = 0;
        blinkTimer.Reset(0.5f);

        rewindIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        textImageCounter = 0;
    }

    public void Update()
    {
        if (blinkTimer.Fired())
        {
            if (blinkTimerMode == 0)
            {
                blinkTimerMode = 1;
                blinkTimer.Reset(0.75f);
                notificationCanvasGroup.alpha = 1.0f;
                fade.color = new Color(0, 0, 0, 0.3f);
                // The counter is 1 on the first show, so the text appears first, then the icon,
                // then the text again.
                textImageCounter++;
                if (textImageCounter % 2 == 0)
                {
                    rewindText.alpha = 0.0f;
                    rewindIcon.color = new Color(1.0f, 1.0f, 1.0f, 1.00f);
                }
                else
                {
                    rewindText.alpha = 1.0f;
                    rewindIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
            }
            else
            {
                // The hide phase leaves the text and icon untouched; only the group alpha and the
                // fade hide them.
                blinkTimerMode = 0;
                blinkTimer.Reset(0.5f);
                notificationCanvasGroup.alpha = 0.0f;
                fade.color = new Color(0, 0, 0, 0.0f);
            }
        }
    }
}

/*
 * Blinks four cross objects together while they are in the showing state. Show turns them on and
 * restarts the cycle in its shown phase. Hide turns them off and clears the flag, and enabling the
 * component calls Hide. Update keeps cycling the timer in both states, but a shown phase switches
 * the crosses on only while isShowing is true, so after Hide they stay off.
 */
using UnityEngine;

public class TransmissionCrossesManager : MonoBehaviour
{
    public GameObject cross1;
    public GameObject cross2;
    public GameObject cross3;
    public GameObject cross4;

    private bool isShowing;
    private Timer blinkTimer = Timer.NewTimer();

    public float timeToShow = 0.5f;
    public float timeToHide = 0.5f;

    private int blinkTimerMode = 0;       // 0 Hide, 1 Show

    public void Show()
    {
        isShowing = true;
        cross1.SetActive(true);
        cross2.SetActive(true);
        cross3.SetActive(true);
        cross4.SetActive(true);
        blinkTimerMode = 1;
        // Rearming here keeps the crosses up for a full timeToShow before the first blink off,
        // whatever phase the timer was in.
        blinkTimer.Reset(timeToShow);
    }

    public void Hide()
    {
        isShowing = false;
        cross1.SetActive(false);
        cross2.SetActive(false);
        cross3.SetActive(false);
        cross4.SetActive(false);
    }

    public void OnEnable()
    {
        Hide();
    }
    
    public void Update()
    {
        if (blinkTimer.Fired())
        {
            if (blinkTimerMode == 0)
            {
                blinkTimerMode = 1;
                blinkTimer.Reset(timeToShow);
                // isShowing decides whether a new shown phase actually shows anything.
                if (isShowing)
                {
                    cross1.SetActive(true);
                    cross2.SetActive(true);
                    cross3.SetActive(true);
                    cross4.SetActive(true);
                }
                else
                {
                    cross1.SetActive(false);
                    cross2.SetActive(false);
                    cross3.SetActive(false);
                    cross4.SetActive(false);
                }
            }
            else
            {
                blinkTimerMode = 0;
                blinkTimer.Reset(timeToHide);
                cross1.SetActive(false);
                cross2.SetActive(false);
                cross3.SetActive(false);
                cross4.SetActive(false);
            }
        }
    }
}

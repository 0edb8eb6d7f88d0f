/*
 * Blinks an alarm notification: OnEnable starts it hidden, and Update then alternates a 0.75 s
 * visible phase, which plays the notification sound and adds a 30% black fade, with a 0.5 s hidden
 * phase, giving one cycle every 1.25 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlarmNotificationManager : MonoBehaviour
{
	//
	// Designer
	//

	public CanvasGroup notificationCanvasGroup;
	public Image fade;
	

	// State	
	Timer proceedTimer = Timer.NewTimer();
	Timer blinkTimer = Timer.NewTimer();
	int blinkTimerMode;

    //
    // Implementation
    //
		
	public void OnEnable()
	{
		proceedTimer.Reset(0.5f);
		notificationCanvasGroup.alpha = 0.0f;
		blinkTimerMode = 0;
		blinkTimer.Reset(0.5f);
	}
	
	public void ProceedClick()
	{
		// OnEnable resets proceedTimer to 0.5, so a click that comes before the timer fires
		// broadcasts nothing.
		if (proceedTimer.Fired())
		{
			EventManager.Instance.BroadcastEvent("OnSampleImageViewShow");	
		}
	}
	
	public void Update()
	{
		if(blinkTimer.Fired())
		{
			if (0 == blinkTimerMode)
			{
				blinkTimerMode = 1;
				blinkTimer.Reset(0.75f);
				AudioManager.Instance.PlaySfx("generic_notification", true);
				notificationCanvasGroup.alpha = 1.0f;
				fade.color = new Color(0.0f, 0.0f, 0.0f, 0.3f);					
			}
			else
			{
				blinkTimerMode = 0;
				blinkTimer.Reset(0.5f);
				notificationCanvasGroup.alpha = 0.0f;
				fade.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);						
			}			
		}
	}
}

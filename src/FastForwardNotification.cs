/*
 * Shows a fast-forward overlay. InitTimer loads fastForwardTimer with the amount to count through
 * and a scale. Update prints the timer's current value as hh:mm:ss every frame. It also blinks the
 * overlay with a sound and a dim fade until the timer fires, after which both are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FastForwardNotification : MonoBehaviour {
    public CanvasGroup notificationCanvasGroup;
	public Image fade;
	public TextMeshProUGUI fastForwardText;

    private int blinkTimerMode = 0;
    private Timer blinkTimer = Timer.NewTimer();
    private Timer fastForwardTimer = Timer.NewTimer();

    public void OnEnable () {
		this.notificationCanvasGroup.alpha = 0.0f;
        this.blinkTimerMode = 0;
        this.blinkTimer.Reset(0.25f);
    }

    public void InitTimer(float _amount, float _timeToReachZero) {
		fastForwardTimer.Reset (_amount);
		// The scale is the amount divided by the duration, e.g. 3600 over 4 seconds gives 900.
		fastForwardTimer.SetScale (_amount / _timeToReachZero);
    }

	private void UpdateETA(int _remainingTime) {
		if (_remainingTime < 0) {
			_remainingTime = 0;
		}

		int hours = ( _remainingTime / 3600 );
		_remainingTime %= 3600;

		int minutes = ( _remainingTime / 60 );
		int seconds = ( _remainingTime % 60 );

		string hoursDisplay = hours.ToString ();

		if (hours < 10)
			hoursDisplay = "0" + hoursDisplay;

		string minutesDisplay = minutes.ToString ();
		if (minutes < 10)
			minutesDisplay = "0" + minutesDisplay;

		string secondsDisplay = seconds.ToString ();
		if (seconds < 10)
			secondsDisplay = "0" + secondsDisplay;

		fastForwardText.SetText ( hoursDisplay + ":" + minutesDisplay + ":" + secondsDisplay );
	}

    public void Update() {
		// The value is truncated to whole seconds, and a negative value shows as 00:00:00.
		UpdateETA((int)fastForwardTimer.GetCurrentValue());
        
		if (fastForwardTimer.Fired()) {
			notificationCanvasGroup.alpha = 0.0f;
            fade.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            return;
        }
        
        if (!this.blinkTimer.Fired()) {
            return;
        }

        if (this.blinkTimerMode == 0) {
            this.blinkTimerMode = 1;
            // The overlay is visible for 0.6 with a 30% black fade, then hidden for 0.4 while the
            // sound is stopped with 0.4 passed to KillSfx.
            this.blinkTimer.Reset(0.6f);

            AudioManager.Instance.PlaySfx("transmission_fastforward", true);

			notificationCanvasGroup.alpha = 1.0f;
            fade.color = new Color(0.0f, 0.0f, 0.0f, 0.3f);
        } else {
            AudioManager.Instance.KillSfx("transmission_fastforward", 0.4f);

            this.blinkTimerMode = 0;
            this.blinkTimer.Reset(0.4f);

            notificationCanvasGroup.alpha = 0.0f;
			fade.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }
}

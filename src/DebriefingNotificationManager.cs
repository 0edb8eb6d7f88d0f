/*
 * Plays the debriefing hand-off. On enable, a coroutine waits three seconds, then fades the screen
 * to black over two, broadcasting before and after the fade. It can then fade in the final image,
 * and finally arms proceedTimer for five more seconds. Until that timer fires, clicks are ignored
 * and no notification shows. After it fires, Update blinks the notification with a sound unless
 * the final image is used, and a click broadcasts the open event and hides the notification.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class DebriefingNotificationManager : MonoBehaviour {
    public CanvasGroup notificationCanvasGroup;
	public Image fade;
	public Image finalImage;
	/// <summary>
	/// Static, so this setting is shared by every instance.
	/// </summary>
	public static bool showFinalImage = false;

    private int blinkTimerMode = 0;
	private bool proceedClicked;

	private Timer proceedTimer = Timer.NewTimer();
    private Timer blinkTimer = Timer.NewTimer();

    public void OnEnable () {
        finalImage.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		proceedClicked = false;
		notificationCanvasGroup.alpha = 0.0f;
        // The long delay blocks proceeding until AnimationStart sets the real wait. Proceeding
        // then opens 10 seconds after enable, or 11 with the final image.
        proceedTimer.Reset(1000.0f);

        this.blinkTimerMode = 0;
        this.blinkTimer.Reset(0.5f);
		fade.color = new Color(0.0f,0.0f,0.0f,0.0f);

		StartCoroutine (AnimationStart());
    }

	private void OnDisable() {
		finalImage.DOKill (false);
	}

	private IEnumerator AnimationStart() {
		yield return new WaitForSeconds (3.0f);

		EventManager.Instance.BroadcastEvent ("OnDebriefingNotiticationFadeIn");

		fade.DOFade (1.0f, 2.0f);

		yield return new WaitForSeconds (2.0f);

		EventManager.Instance.BroadcastEvent ("OnDebriefingNotiticationFadeInDone");

		if (showFinalImage) {
			yield return new WaitForSeconds (1.0f);
		}

		if (showFinalImage) {
			finalImage.DOFade (1.0f, 4.0f);
		}
		
		this.proceedTimer.Reset(5.0f);
	}

	public void ProceedClick() {
		if (this.proceedTimer.Fired ()) {
			proceedClicked = true;
			EventManager.Instance.BroadcastEvent ("OnDebriefingOpenIntentWithBlock");
		}
    }

    public void Update() {
		if (proceedClicked) {
			notificationCanvasGroup.alpha = 0.0f;
			return;
		}

		if (showFinalImage) {
			return;
		}

        if (!proceedTimer.Fired()) {
            return;
        }

        if (!this.blinkTimer.Fired()) {
            return;
        }

        if (this.blinkTimerMode == 0) {
            this.blinkTimerMode = 1;
            this.blinkTimer.Reset(0.75f);

            AudioManager.Instance.PlaySfx("generic_notification", true);

			notificationCanvasGroup.alpha = 1.0f;
        } else {
            this.blinkTimerMode = 0;
            this.blinkTimer.Reset(0.5f);

            notificationCanvasGroup.alpha = 0.0f;
        }
    }

	private void OnDestroy() {
		finalImage.DOKill (false);
	}
}

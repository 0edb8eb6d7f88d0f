/*
 * Runs the timed descent view. On enable it fades the fader out, starts the descent audio and the
 * camera path, and sets 24 fps. It also schedules the hull-damage event, an alarm blink sequence,
 * a closing fade and, after viewLifeTime, the switch to the transmission view. Update places the
 * target marker on screen from the camera's position relative to targetPos.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class DescentViewManager : MonoBehaviour {

    public GameObject transmissionView;

    public GameObject masterAlarm;

    public FaderManager fader;

    public Image target;

    public Camera landscapeCamera;

    Coroutine coroutineMasterAlarmEffect;

    const float viewLifeTime = 20f;

    const float hullDamageDelay = 15f;

    Vector3 targetPos = new Vector3(13926f, 700f, 30109f);
    Vector2 targetFluctuation = new Vector2(150f, 200f);

    Timer hullDamageTimer = Timer.NewTimer();

    private void OnApplicationQuit() {
        AppManager.isQuitting = true;
    }

    private void OnDisable() {

        if (AppManager.isQuitting)
            return;

        StopCoroutineMasterAlarmEffect();

        if(AudioManager.IsAvailable()) {
        }
    } 

    private void OnEnable() {

        fader.SetFadeInDuration(0.33f);
		fader.SetFadeOutDuration(1.2f);
		fader.FadeOut();

		hullDamageTimer.Reset(hullDamageDelay);

		AudioManager.Instance.PlayEvent("descent", false);

        Invoke ("OnDescentViewLeave", viewLifeTime);

		FpsManager.Instance.SetFps(24, 0f);

		StopCoroutineMasterAlarmEffect();
		coroutineMasterAlarmEffect = StartCoroutine(MasterAlarmEffect());
		StartCoroutine(FaderEffect());

		//Restart camera descent animation
		landscapeCamera.GetComponent<DOTweenPath>().DORestart();
	}

	void StopCoroutineMasterAlarmEffect() {
		if(null != coroutineMasterAlarmEffect) {
			StopCoroutine(coroutineMasterAlarmEffect);
			coroutineMasterAlarmEffect = null;
		}
	}

	/// <summary>
	/// Fades in 0.5 s before the view leaves at viewLifeTime. With the 0.33 s fade-in set in
	/// OnEnable, the fade completes before the switch.
	/// </summary>
	IEnumerator FaderEffect() {
		yield return new WaitForSeconds(viewLifeTime - 0.5f);

		fader.FadeIn();
	}

    /// <summary>
    /// Starts 14.3 s after enable, then blinks the alarm four times, 1 s on and 0.5 s off, with the
    /// failure sound on the first three blinks.
    /// </summary>
    IEnumerator MasterAlarmEffect() {

		masterAlarm.SetActive(false);
		yield return new WaitForSeconds(15.2f - 0.9f);

		AudioManager.Instance.PlaySfxOneInstance("signal_failure");

		masterAlarm.SetActive(true);
		yield return new WaitForSeconds(1f);

		masterAlarm.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		AudioManager.Instance.PlaySfxOneInstance("signal_failure");

		masterAlarm.SetActive(true);
		yield return new WaitForSeconds(1f);

		masterAlarm.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		AudioManager.Instance.PlaySfxOneInstance("signal_failure");

		masterAlarm.SetActive(true);
		yield return new WaitForSeconds(1f);
        
		masterAlarm.SetActive(false);
		yield return new WaitForSeconds(0.5f);
         
        masterAlarm.SetActive(true);
        yield return new WaitForSeconds(1f);

		masterAlarm.SetActive(false);
		yield return new WaitForSeconds(0.5f);

    }

	void Update() {

		if(hullDamageTimer.FiredOnce()) {
			EventManager.Instance.BroadcastEvent("OnHullDamaged");
		}

		// p is the remaining z distance to targetPos as a fraction of 34000, and each offset is
		// raised to 1 - p. At p = 1 both factors are 1, so the marker sits at (150, 200). Example:
		// at 17000 units away, p = 0.5. With targetPos.x 500 above the camera's x, (500/2000)^0.5
		// = 0.5, so the marker's x is 75.
		float p = (targetPos.z - landscapeCamera.transform.position.z) / 34000f;

		float fluctuationX = Mathf.Pow((targetPos.x - landscapeCamera.transform.position.x) / 2000f, 1-p);
		float fluctuationY = Mathf.Pow((landscapeCamera.transform.position.y - targetPos.y) / 2000f, 1-p);

		target.rectTransform.anchoredPosition = new Vector2(targetFluctuation.x * fluctuationX, targetFluctuation.y * fluctuationY);
	}
	
	void OnDescentViewLeave() {
		ShowTransmissionView();
	}

	void ShowTransmissionView() {

		FpsManager.Instance.ResetFps();

		// Deactivating the parent also deactivates this object, which runs OnDisable and stops its
		// coroutines.
		transform.parent.gameObject.SetActive(false);
        transmissionView.SetActive(true);
		
		EventManager.Instance.BroadcastEvent("OnDescentViewLeft");
	}
}

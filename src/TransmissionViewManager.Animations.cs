using System.Collections;
using UnityEngine;
using DG.Tweening;

public partial class TransmissionViewManager : MonoBehaviour {

	/// <summary>
	/// The transmission camera announces a relay change 1.1 s before it jumps to the other relay.
	/// The hand-over shows as a signal drop that covers the jump; like the other drops it is shown
	/// only at High or Ultra quality.
	/// </summary>
	void OnAnimateLROCChange() {
		if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra) {
			StartCoroutine(AnimateConnecting(1.2f));
		}
	}

	/// <summary>
	/// A short signal drop of _duration seconds: the transmission flickers and the common camera
	/// glitches. It runs beside the story and does not hold it. It restarts the count of nodes
	/// without transmission issues, so the periodic drop of UpdateStory comes again only after
	/// that many more nodes. While an alarm, rewind or fast forward runs, those own the camera
	/// effects, so only the flicker is shown. OnEnable undoes both if the view is left mid-drop.
	/// </summary>
	IEnumerator AnimateConnecting(float _duration) {
		nodesWithoutTransmissionIssues = 0;

		bool withEffects = !masterEffectInProgress;
		if (withEffects) {
			imageEffectsCommonViewCameraVFX.ShowDigitalGlitchEffect();
			imageEffectsCommonViewCameraVFX.ShowVideoGlitchShiftEffect();
			imageEffectsCommonViewCameraVFX.GetDigitalGlitchEffect().intensity = Utils.RandFloat(0.2f, 0.4f);
			imageEffectsCommonViewCameraVFX.GetVideoGlitchShiftEffect().amount = Utils.RandFloat(0.3f, 0.6f);
		}

		for (float elapsed = 0f; elapsed < _duration; elapsed += Time.deltaTime) {
			if (null != transmissionCanvasGroup) {
				transmissionCanvasGroup.alpha = Utils.RandFloat(0.3f, 0.8f);
			}
			yield return null;
		}

		if (null != transmissionCanvasGroup) {
			transmissionCanvasGroup.alpha = 1.0f;
		}

		if (withEffects) {
			imageEffectsCommonViewCameraVFX.GetDigitalGlitchEffect().intensity = 0f;
			imageEffectsCommonViewCameraVFX.GetVideoGlitchShiftEffect().amount = 0f;
			imageEffectsCommonViewCameraVFX.HideDigitalGlitchEffect();
			imageEffectsCommonViewCameraVFX.HideVideoGlitchShiftEffect();
		}
	}

	/// <summary>
	/// Switches on the alarm interference at full strength. AnimateMasterAlarm then tweens these
	/// very values down to zero and HideRewindEffects switches the effects off; at the start of a
	/// new story OnEnable calls it alone, so the transmission opens in interference.
	/// </summary>
	void ActivateMasterAlarmEffects() {
		imageEffectsCommonViewCameraVFX.ShowNoiseAndGrainEffect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchNoiseDigitalEffect();
		imageEffectsCommonViewCameraVFX.ShowAnalogGlitchEffect();
		imageEffectsCommonViewCameraVFX.ShowAnalogGlitch20Effect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchOldTVEffect();

		imageEffectsCommonViewCameraVFX.GetNoiseAndGrainEffect().intensityMultiplier = 2.0f;
		imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = 0.5f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = 0.15f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = 0.25f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = 0.15f;
	}

	/// <summary>
	/// After a bio (death) message the screen darkens through deathMood for as long as the message
	/// holds the story (timingBioInfoOnScreen), then clears. The tweens target deathMood, so
	/// OnEnable and OnDisable kill them with it.
	/// </summary>
	IEnumerator AnimateDeathMood() {
		deathMoodAnimationInProgress = true;

		DOTween.Kill(deathMood);
		Color color = deathMood.color;
		color.a = 0f;
		deathMood.color = color;
		deathMood.gameObject.SetActive(true);

		deathMood.DOFade(0.6f, 0.5f).SetEase(Ease.OutQuad);
		yield return new WaitForSeconds(timingBioInfoOnScreen - 1.5f);

		deathMood.DOFade(0f, 1.0f).SetEase(Ease.InQuad);
		yield return new WaitForSeconds(1.0f);

		deathMood.gameObject.SetActive(false);
		deathMoodAnimationInProgress = false;
		coroutineAnimateDeathMood = null;
	}

	/// <summary>
	/// Back from the descent the post-descent view runs its three operations, and the story waits
	/// meanwhile: the semaphore is red until the view has faded out again. OnDescentViewLeft has
	/// already set the step forward, which follows once the semaphore is green.
	/// </summary>
	IEnumerator AnimatePostDescent() {
		TransmissionSemaphore.TurnRed();

		postDescentViewCanvasGroup.alpha = 0f;
		postDescentView.SetActive(true);
		DOTween.To(() => postDescentViewCanvasGroup.alpha, x => postDescentViewCanvasGroup.alpha = x, 1f, 0.5f).SetEase(Ease.OutQuad);

		postDescentViewManager.StartOperation1();
		yield return new WaitForSeconds(2f);

		postDescentViewManager.StartOperation2();
		yield return new WaitForSeconds(2f);

		postDescentViewManager.StartOperation3();
		yield return new WaitForSeconds(2f);

		DOTween.To(() => postDescentViewCanvasGroup.alpha, x => postDescentViewCanvasGroup.alpha = x, 0f, 0.5f).SetEase(Ease.InQuad);
		yield return new WaitForSeconds(0.5f);

		postDescentView.SetActive(false);
		TransmissionSemaphore.Resume();
	}
}

/*
 * Runs the timed, coroutine-driven screen sequences for the transmission view and the handlers
 * that move the story step machine forward. The sequences are the master alarm, rewind, fast
 * forward and scroll back. The alarm, rewind and fast-forward sequences share a common frame:
 * lower the frame rate with FpsManager, switch the common view camera on, and set
 * masterEffectInProgress. They then zero and tween glitch values on
 * imageEffectsCommonViewCameraVFX, and finally undo the setup, mostly through HideRewindEffects.
 * The UI handlers call storyManager.NewStep first and only then touch storyManager.Step, so
 * anything they read or reset belongs to the step just entered. Tutorial popups pause "story"
 * timers, wait timingIdleBeforeTutorial, then show once and set a tutorial bit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Purchasing;
using Stores;

public partial class TransmissionViewManager : MonoBehaviour {

	/// <summary>
	/// Hides the alarm text for timingMinTime, then reveals it, plays the alarm and tweens the
	/// master alarm effects to zero. The panel closes after 5s, but most tweens last 7s.
	/// HideRewindEffects therefore disables them before they finish, after 5s, or 6.8s when _master
	/// adds the alarmProblemDone step.
	/// </summary>
	IEnumerator AnimateMasterAlarm(bool _master) {
		FpsManager.Instance.SetFps(24, 0);
		ActivateCommonViewCamera(true);
		masterAlarmInProgress = true;
		masterEffectInProgress = true;

		alarmProblem.SetActive(true);

		// The text is hidden first and only refreshed once it becomes visible again after the
		// minimum timing delay.
		alarmProblemManager.alarmText.gameObject.SetActive(false);
		yield return new WaitForSeconds (timingMinTime);
		alarmProblemManager.alarmText.gameObject.SetActive(true);
		alarmProblemManager.Refresh ();
		AudioManager.Instance.PlaySfxOneInstance("interference_alarm");
		ActivateMasterAlarmEffects();

		// These tweens start from whatever values ActivateMasterAlarmEffects has just left. They
		// go through the getters every frame instead of caching the effect components. Only the
		// first analog glitch's colorDrift fades over 3s; the rest take 7s.
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetNoiseAndGrainEffect().intensityMultiplier, x=> imageEffectsCommonViewCameraVFX.GetNoiseAndGrainEffect().intensityMultiplier = x, 0f, 7f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0f, 7f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, 0f, 3f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = x, 0f, 7f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = x, 0f, 7f).SetEase(Ease.Linear);

		yield return new WaitForSeconds(5f);

		alarmProblem.SetActive(false);

		// firstMasterAlarmInProgress is true only during the extra 1.8s in which alarmProblemDone
		// is shown.
		if (_master) {
			firstMasterAlarmInProgress = true;

			yield return new WaitForSeconds(1f);

			alarmProblemDone.SetActive(true);

			yield return new WaitForSeconds(0.8f);

			alarmProblemDone.SetActive(false);
			firstMasterAlarmInProgress = false;
		}

		// HideRewindEffects already turns the common view camera off, so the final
		// ActivateCommonViewCamera(false) repeats it after the flags are cleared.
		FpsManager.Instance.ResetFps();
		HideRewindEffects ();
		masterEffectInProgress = false;
		masterAlarmInProgress = false;

		ActivateCommonViewCamera(false);
	}

	/// <summary>
	/// Posts the "hacktime" system message, then plays the rewind: audio swap, moon rewind, glitch
	/// ramp, a transmission move and a fade. It then ends the effects and timers and loads a
	/// loading scene chosen by RewindAdapter.resetProfileRewind. Nothing after the LoadScene call
	/// runs in this view, so all cleanup sits before it.
	/// </summary>
	IEnumerator AnimateRewind () {
		FpsManager.Instance.SetFps(24, 0);
		ActivateCommonViewCamera(true);
		masterEffectInProgress = true;

		yield return new WaitForSeconds (delayBeforeStartRewindAnimation);

		crosses.Show ();

		// lastSystemComm is reused when set; otherwise a prefab matching scaleIndex is created
		// under commParentTransformOurs.
		if (lastSystemComm == null) {
			tempCommInstance = Instantiate (commSystemPrefab [scaleIndex]);
			tempCommInstance.transform.SetParent (commParentTransformOurs, false);
		} else
			tempCommInstance = lastSystemComm;

		tempCommSystemManager = tempCommInstance.GetComponent<CommSystemManager> ();
		tempCommSystemManager.Initialize (Strings.Instance.GetString ("hacktime"), systemTypeSpeed, 0);
		AudioManager.Instance.PlaySfx ("transmission_sysmessage_appear", true);

		// Only a newly created message is saved to the list and pushes it down by
		// systemCommOffset[scaleIndex]. A reused lastSystemComm skips both steps.
		if (lastSystemComm == null) {
			SaveCommToList (tempCommInstance, true, false, false);
			MoveCommListDown (systemCommOffset[scaleIndex]);
		}

		yield return new WaitForSeconds (2f);

		previousReplyWasSystem = true;

		AudioManager.Instance.KillScore (string.Empty);
		AudioManager.Instance.KillEvent (string.Empty);

		AudioManager.Instance.PlaySfxLooped ("transmission_rewind", false);
		rewindNotification.SetActive (true);
		moonRotation.StartRewindEffect (15f);

		imageEffectsCommonViewCameraVFX.ShowAnalogGlitchEffect();
		imageEffectsCommonViewCameraVFX.ShowAnalogGlitch20Effect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchNoiseDigitalEffect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchOldTapeEffect();

		// Values are zeroed before the tweens are created, so each ramp starts from 0 whatever an
		// earlier sequence left behind.
		imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = 0f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = 0f;

		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = 0f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = 0f;

		imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = 0f;
		imageEffectsCommonViewCameraVFX.GetVideoGlitchOldTapeEffect().amount = 0f;

		// Ramp targets: digital noise reaches 0.8 and the jitter and drift values reach 0.25 and
		// 0.15, all over 5s. Old tape reaches 0.5 after only 3s.
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0.8f, 5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchOldTapeEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchOldTapeEffect().amount = x, 0.5f, 3f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = x, 0.25f, 5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, 0.15f, 5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = x, 0.25f, 5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = x, 0.15f, 5f).SetEase(Ease.Linear);

		// The transmission moves up by the negated amountToMoveTransmissionOnRewind over the same
		// 5s, with InCubic easing so it speeds up toward the end.
		MoveTransmission (-amountToMoveTransmissionOnRewind, 5f, Ease.InCubic);

		// At 3s the old tape effect has peaked and fades out over 1.5s. The fader and the rewind
		// sound run 2s transitions meanwhile. The 2.25s wait ends at 5.25s, after every 5s ramp
		// has also finished.
		yield return new WaitForSeconds (3f);

		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchOldTapeEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchOldTapeEffect().amount = x, 0f, 1.5f).SetEase(Ease.Linear);
		fader.Reset ();
		fader.SetFadeInDuration (2f);
		fader.SetFadeOutDuration (2f);
		fader.FadeIn ();

		AudioManager.Instance.KillSfx ("transmission_rewind", 2f);

		yield return new WaitForSeconds (2.25f);

		HideRewindEffects ();
		// KillAll stops every running DOTween tween, not only those started here; false means they
		// are dropped without jumping to their end values.
		DOTween.KillAll (false);

		masterEffectInProgress = false;
		ActivateCommonViewCamera(false);
		FpsManager.Instance.ResetFps();

		if (FeatureSet.CanSkipDialogue ())
			Save.Active.MarkToShowSkipDialoguesTutorial ();

		moonRotation.StopRewindEffect ();

		// Two end-of-frame waits let the hidden effects and the camera switch show for a frame or
		// so before the save is changed and the scene replaced.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		// A profile reset clears both history lists and the save, writes it and goes to
		// "SceneLoading". Otherwise the history is restored from the full list when FeatureSet
		// allows. If not, it is cleared and seeded with a "rewindnotice" node, and the scene goes
		// to "SceneLoadingSatlink".
		if (RewindAdapter.resetProfileRewind) {
			Save.Active.ResetHistoryList ();
			Save.Active.ResetHistoryListFull ();
			Save.Active.Reset ();
			SaveManager.Instance.Save ();

			// Tweens and both timer systems are released right before the scene change in either
			// branch.
			DOTween.KillAll (false);
			Timer.ReleaseAllTimers ();
			TimerSystem.ReleaseAllTimers ();

			SceneManager.LoadScene ("SceneLoading");
		} else {
			if (FeatureSet.FullHistoryAvailable ())
				Save.Active.ResetHistoryListFromFull ();
			else {
				Save.Active.ResetHistoryList ();
				AddNodeToHistory ("rewindnotice", rewindNoticeOffset[scaleIndex], -1);
			}

			DOTween.KillAll (false);
			Timer.ReleaseAllTimers ();
			TimerSystem.ReleaseAllTimers ();

			SceneManager.LoadScene ("SceneLoadingSatlink");
		}
	}

	/// <summary>
	/// Shows the fast-forward notice and counter, spins the moon, and ramps glitch effects up for
	/// 3.5s and down for 1.5s. It then stops the fast-forward sound, hides the effects, stops the
	/// moon and swaps to the second notice with the completion sound. The whole run lasts about 7s,
	/// and timeRemainingBeforeZerofying must already be set by OnFastForwardConfirm.
	/// </summary>
	IEnumerator AnimateFastForward () {
		FpsManager.Instance.SetFps (24, 0);
		ActivateCommonViewCamera (true);
		crosses.Show ();
		masterEffectInProgress = true;

		fastForwardNotificationManager.InitTimer (timeRemainingBeforeZerofying, 5f);
		fastForwardNotification.SetActive (true);
		// The moon duration is the remaining time divided by 100, clamped to 3–12. For example,
		// 600 gives 6, 100 gives 1 and is raised to 3, and 2000 gives 20 and is cut to 12.
		moonRotation.StartFastForwardEffect (Mathf.Clamp (timeRemainingBeforeZerofying / 100f, 3f, 12f));

		imageEffectsCommonViewCameraVFX.ShowAnalogGlitchEffect();
		imageEffectsCommonViewCameraVFX.ShowAnalogGlitch20Effect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchNoiseDigitalEffect();
		imageEffectsCommonViewCameraVFX.ShowVideoGlitchSpectrumOffsetEffect();

		imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = 0f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = 0f;

		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = 0f;
		imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = 0f;

		imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = 0f;
		imageEffectsCommonViewCameraVFX.GetVideoGlitchSpectrumOffsetEffect().amount = 0f;

		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0.25f, 3.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchSpectrumOffsetEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchSpectrumOffsetEffect().amount = x, 0.5f, 3.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = x, 0.2f, 3.5f).SetEase(Ease.Linear);
		// Both colorDrift ramps use timingMinTime as their target value rather than a literal.
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, timingMinTime, 3.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = x, 0.2f, 3.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = x, timingMinTime, 3.5f).SetEase(Ease.Linear);

		yield return new WaitForSeconds (3.5f);

		// Every ramp from the first phase returns to 0 over 1.5s, matching the following wait, so
		// the values are at rest before the effects are hidden.
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchNoiseDigitalEffect().amount = x, 0f, 1.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetVideoGlitchSpectrumOffsetEffect().amount, x=> imageEffectsCommonViewCameraVFX.GetVideoGlitchSpectrumOffsetEffect().amount = x, 0f, 1.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().scanLineJitter = x, 0f, 1.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitchEffect().colorDrift = x, 0f, 1.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().scanLineJitter = x, 0f, 1.5f).SetEase(Ease.Linear);
		DOTween.To(()=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift, x=> imageEffectsCommonViewCameraVFX.GetAnalogGlitch20Effect().colorDrift = x, 0f, 1.5f).SetEase(Ease.Linear);

		yield return new WaitForSeconds (1.5f);

		AudioManager.Instance.KillSfx ("transmission_fastforward", 0.5f);

		yield return new WaitForSeconds (0.5f);

		FpsManager.Instance.ResetFps();
		HideRewindEffects();

		yield return new WaitForSeconds (0.25f);

		// The short 0.25s waits stagger the effect hiding, moon stop and notice swap so they
		// happen one after another.
		moonRotation.StopFastForwardEffect ();

		yield return new WaitForSeconds (0.25f);

		fastForwardNotification.SetActive (false);
		fastForwardNotification2.SetActive (true);

		AudioManager.Instance.PlaySfx ("decoding_complete", true);

		crosses.Hide ();

		yield return new WaitForSeconds (1f);

		fastForwardNotification2.SetActive (false);
		masterEffectInProgress = false;

		ActivateCommonViewCamera (false);

		AudioManager.Instance.KillEvent ("waiting");
	}

	/// <summary>
	/// Disables nine camera effects and the common view camera. These include each effect that
	/// AnimateRewind and AnimateFastForward show, so either sequence can end through this call.
	/// </summary>
	void HideRewindEffects () {
		imageEffectsCommonViewCameraVFX.HideAnalogGlitchEffect();
		imageEffectsCommonViewCameraVFX.HideAnalogGlitch20Effect();
		imageEffectsCommonViewCameraVFX.HideVideoGlitchNoiseDigitalEffect();
		imageEffectsCommonViewCameraVFX.HideVideoGlitchOldTapeEffect();
		imageEffectsCommonViewCameraVFX.HideDigitalGlitchEffect();
		imageEffectsCommonViewCameraVFX.HideVideoGlitchSpectrumOffsetEffect();
		imageEffectsCommonViewCameraVFX.HideNoiseAndGrainEffect();
		imageEffectsCommonViewCameraVFX.HideVideoGlitchOldTVEffect();
		imageEffectsCommonViewCameraVFX.HideVideoGlitchShiftEffect();
		ActivateCommonViewCamera (false);
	}

	/// <summary>
	/// Blocks fullscreen and tweens the scroll to just below 0, the bottom edge of a ScrollRect's
	/// vertical range, over 1s with InOutExpo. It then resumes GenericSemaphore and unblocks
	/// fullscreen once the tween has had time to finish.
	/// </summary>
	IEnumerator AnimateScrollBack () {
		AudioManager.Instance.PlaySfx ("transmission_scroll_back", true);
		EventManager.Instance.BroadcastEvent ("BlockFullscreen");

		DOTween.To(()=> scroll.verticalNormalizedPosition, x=> scroll.verticalNormalizedPosition = x, -0.0001f, 1f).SetEase(Ease.InOutExpo);

		yield return new WaitForSeconds (1f);

		GenericSemaphore.Resume ();
		EventManager.Instance.BroadcastEvent ("UnblockFullscreen");
	}

	#region FAST_FORWARD_VIEW

	/// <summary>
	/// Clicks are ignored unless the story is waiting on a timer choice.
	/// </summary>
	void OnFastForwardClick () {
		if (storyManager.Step.type != StoryStepType.TimerChoiceWaitForInput)
			return;

		OnFastForwardConfirm ();
	}

	void OnFastForwardConfirm () {
		// The first timer notice's remaining time is captured before the timer is zeroed, for
		// AnimateFastForward to display. This needs timerNoticeList to hold at least one entry.
		timeRemainingBeforeZerofying = timerNoticeList [0].GetComponent<CommTimerNoticeManager> ().GetRemainingTime ();
		Save.Active.ZerofyTimer ();
	}

	/// <summary>
	/// The current timer is removed before a new one of FastForwardAdapter.timerResetValueSeconds
	/// is spawned.
	/// </summary>
	void OnFastForwardAddTime () {
		Save.Active.RemoveTimer ();
		Save.Active.SpawnTimer (FastForwardAdapter.timerResetValueSeconds);
	}

	void OnTimerOptionClick () {
		if (storyManager.Step.type == StoryStepType.TimerChoiceWaitForInput)
			storyManager.NewStep (StoryStepType.TimerChoiceOptionClick);
	}

	#endregion

	#region CHOICE_VIEW

	void PlayChoiceSfx () {
		AudioManager.Instance.PlaySfx ("transmission_make_choice", true);
	}

	/// <summary>
	/// Stores the current node id combined with the index. The handlers call this after NewStep, so
	/// the id comes from the step that NewStep leaves current.
	/// </summary>
	void RememberExecutedChoice (int _choiceIndex) {
		Save.Active.RememberExecutedChoice (storyManager.Step.node.id + _choiceIndex);
	}

	/// <summary>
	/// Each choice handler sets selectedChoiceIndex before NewStep, so the index is already in
	/// place when the step changes. It then plays the choice sound and records the choice.
	/// </summary>
	void OnChoice0Click () {
		selectedChoiceIndex = 0;
		storyManager.NewStep (StoryStepType.ChoiceExecuted0);
		PlayChoiceSfx ();
		RememberExecutedChoice (selectedChoiceIndex);
	}

	void OnChoice1Click () {
		selectedChoiceIndex = 1;
		storyManager.NewStep (StoryStepType.ChoiceExecuted1);
		PlayChoiceSfx ();
		RememberExecutedChoice (selectedChoiceIndex);
	}

	void OnChoice2Click () {
		selectedChoiceIndex = 2;
		storyManager.NewStep (StoryStepType.ChoiceExecuted2);
		PlayChoiceSfx ();
		RememberExecutedChoice (selectedChoiceIndex);
	}

	void OnChoice3Click () {
		selectedChoiceIndex = 3;
		storyManager.NewStep (StoryStepType.ChoiceExecuted3);
		PlayChoiceSfx ();
		RememberExecutedChoice (selectedChoiceIndex);
	}

	#endregion

	#region TRANSMISSION_VIEWS

	/// <summary>
	/// The idle timer is reset on the step that NewStep just created, then the post-descent
	/// animation starts.
	/// </summary>
	void OnDescentViewLeft () {
		storyManager.NewStep (StoryStepType.StepForward);
		storyManager.Step.timer.Reset (timingIdleAfterDescentViewLeft);
		StartCoroutine (AnimatePostDescent ());
	}

	void OnSampleImageViewLeft () {
		storyManager.NewStep (StoryStepType.StepForward);
		storyManager.Step.timer.Reset (timingIdleAfterSampleViewLeft);
		TransmissionSemaphore.Resume ();

		// Tutorial bit 0 marks the archive tutorial as shown, so the popup appears only once per
		// save.
		if (!Save.Active.IsTutBitSet (0)) {
			StartCoroutine (OnTutorialArchiveShowDelayed ());
		}
	}

	/// <summary>
	/// Each tutorial bit is set only after the wait and the popup, so stopping the coroutine early
	/// leaves the tutorial unmarked.
	/// </summary>
	IEnumerator OnTutorialArchiveShowDelayed () {
		Timer.PauseAll ("story");
		yield return new WaitForSeconds (timingIdleBeforeTutorial);
		popupTutorialArchive.SetActive (true);
		Save.Active.SetTutBit (0);
	}

	IEnumerator OnTutorialSkipDialogueShowDelayed () {
		Timer.PauseAll ("story");
		yield return new WaitForSeconds (timingIdleBeforeTutorial);
		popupTutorialSkipDialogue.SetActive (true);
		Save.Active.SetTutBit (3);
	}

	IEnumerator OnTutorialTimersShowDelayed () {
		Timer.PauseAll ("story");
		yield return new WaitForSeconds (timingIdleBeforeTutorial);
		popupTutorialTimers.SetActive (true);
		Save.Active.SetTutBit (1);
	}

	void OnBaseViewLeft () {
		storyManager.NewStep (StoryStepType.StepForward);
		storyManager.Step.timer.Reset (timingIdleAfterBaseViewLeft);
	}

	/// <summary>
	/// Returns to waiting for input only when the ad view was left after a fast-forward timer
	/// choice.
	/// </summary>
	void OnAdViewLeft () {
		if (storyManager.Step.type == StoryStepType.TimerChoiceFastForwardExecuted)
			storyManager.NewStep (StoryStepType.TimerChoiceWaitForInput);
	}

	/// <summary>
	/// Setting the transmissionViewCameraNothing mask once the debriefing has faded in stops that
	/// camera from drawing its layers.
	/// </summary>
	void OnDebriefingNotiticationFadeInDone () {
		SetTransmissionViewCameraLayerMask(transmissionViewCameraNothing);
	}

	void OnDebriefingNotiticationFadeIn () {
		// The game-over message is moved under commParentTransformCenter2 only when no final image
		// is shown.
		if (!DebriefingNotificationManager.showFinalImage)
			commGameOverInstance.transform.SetParent (commParentTransformCenter2, false);
	}

	/// <summary>
	/// Undoes the debriefing setup: restores the camera mask, hides commParentTransform2, returns
	/// the game-over message to the center and shows the rewind button. The first time, the rewind
	/// tutorial runs (bit 2); after that, only the input re-enable sequence runs.
	/// </summary>
	void OnDebriefingViewLeft () {
		SetTransmissionViewCameraLayerMask (transmissionViewCameraDefault);

		commParentTransform2.SetActive (false);
		commGameOverInstance.transform.SetParent (commParentTransformCenter, false);

		commGameOverManagerInstance.ShowRewindButton ();

		if (!Save.Active.IsTutBitSet (2)) {
			StartCoroutine (OnTutorialRewindShowDelayed ());
		} else {
			StartCoroutine (OnRewindButtonBugFix ());
		}
	}

	/// <summary>
	/// After resuming the semaphore, the center canvas group is switched off for two frames and
	/// back on. The manual selector on the game-over message is then enabled.
	/// </summary>
	IEnumerator OnRewindButtonBugFix () {
		TransmissionSemaphore.Resume ();

		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		transmissionCenterCanvasGroup.interactable = false;
		transmissionCenterCanvasGroup.blocksRaycasts = false;

		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		transmissionCenterCanvasGroup.interactable = true;
		transmissionCenterCanvasGroup.blocksRaycasts = true;

		commGameOverManagerInstance.GetComponent<EventSystemObjectSelectorManual>().Enable();
	}

	/// <summary>
	/// Input and the selector are re-enabled before the popup appears. TransmissionSemaphore
	/// resumes only after the popup is shown and bit 2 is set.
	/// </summary>
	IEnumerator OnTutorialRewindShowDelayed () {
		Timer.PauseAll ("story");

		yield return new WaitForSeconds (timingIdleBeforeTutorial);
		transmissionCenterCanvasGroup.interactable = true;
		transmissionCenterCanvasGroup.blocksRaycasts = true;
		commGameOverManagerInstance.GetComponent<EventSystemObjectSelectorManual>().Enable();

		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		popupTutorialRewind.SetActive (true);
		Save.Active.SetTutBit (2);

		TransmissionSemaphore.Resume ();
	}

	/// <summary>
	/// Moves back to waiting for input only when the step is still TimerValidating.
	/// </summary>
	void OnTimerValidateViewLeft () {
		if (storyManager.Step.type == StoryStepType.TimerValidating)
			storyManager.NewStep (StoryStepType.TimerChoiceWaitForInput);
	}

	#endregion
}

/*
 * Drives the transmission screen's lifecycle and its hand-offs to other screens. OnEnable puts the
 * view back to a baseline and turns off heavier camera effects when the saved average frame rate
 * is low. It picks the fade-out timing by whether a saved story node exists, subscribes handlers
 * to named EventManager events and starts a navigation coroutine. OnDisable removes the same
 * EventManager subscriptions and hides the notifications, unless the app is quitting. The history
 * helpers append node records to the save's bounded history and to the optional full history. Most
 * screen changes fade in, wait, then hide this view's parent and activate the target.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class TransmissionViewManager : MonoBehaviour {

	// ################################## START ##################################
	void OnEnable() {
		// Per-visit flags and animations are reset, so a re-enabled view starts from the same
		// state however it was last left.
		firstMasterAlarmInProgress = false;

		//Force refresh
		FeatureSet.RecheckControllersSupport();

		//Silent save (cursors, player's data or analytics)
		SaveManager.Instance.Save(true);

		// Any DOTween tween keyed on deathMood is killed before the object is hidden, so a
		// leftover animation from an earlier visit stops driving it.
		deathMoodAnimationInProgress = false;
		DOTween.Kill(deathMood);
		deathMood.gameObject.SetActive(false);

		crosses.Hide();

		//ReinitAlpha
		delayAnimation.color = new Color(1f, 1f, 1f, 0f);

		//ReinitScroll
		scroll.movementType = ScrollRect.MovementType.Clamped;

		reconstructionCanvasGroup.gameObject.SetActive(false);

		// The continue button's blink restarts in mode 0 with a 0.5 s timer, and the button and
		// its divider stay hidden until other code shows them.
		buttonContinueBlinkTimerMode = 0;
		buttonContinueBlinkTimer.Reset(0.5f);
		buttonContinue.gameObject.SetActive(false);
		buttonContinueDivider.gameObject.SetActive(false);

		//
		// GRAPHIC QUALITY VFX PATCH
		//

		if (SaveManager.averageFps < 57)
        {
			//Hide contrast enhance
            imageEffectsTransmissionViewCameraSkyboxVFX.HideContrastEnhanceEffect();
            // Under 57 average fps only the skybox camera loses effects. For example, at 30 fps
            // these two are hidden and the main camera keeps all of its effects.
            imageEffectsTransmissionViewCameraSkyboxVFX.HideVideoGlitchSpectrumOffsetEffect();
        }

        // Under 20 fps the main camera also loses spectrum offset, noise and grain, and
        // color-correction curves. At 15 fps all five effects in this block are hidden.
        if (SaveManager.averageFps < 20)
        {
			imageEffectsTransmissionViewCameraVFX.HideVideoGlitchSpectrumOffsetEffect();
			imageEffectsTransmissionViewCameraVFX.HideNoiseAndGrainEffect();
        }

        if (SaveManager.averageFps < 20)
        {
            imageEffectsTransmissionViewCameraVFX.HideColorCorrectionCurvesEffect();
        }

		// Both canvas groups are forced fully opaque, and the null checks let enabling go on when
		// either reference is unassigned.
		if(null != this.transmissionCanvasGroup)
		{
			this.transmissionCanvasGroup.alpha = 1.0f;
		}

		if(null != this.panelCanvasGroup)
		{
			this.panelCanvasGroup.alpha = 1.0f;
		}
		HideRewindEffects();

		Timer.ResumeAll();

		// Fade-in is set to 0.5 s here. Every fading transition below waits GetFadeInDuration()
		// plus timingMinTime before it switches views, so changing this changes those waits.
		fader.Reset();
		fader.SetFadeInDuration(0.5f);
		// An empty saved nodeId means no story position yet: the start index is 0, the fade-out
		// takes 1 s, and master alarm effects play unless the quality index is Minimal or Low.
		// With a saved node the index is 100 and the fade-out takes 0.5 s.
		if (Save.Active.nodeId.Length == 0) {
			timingMultiplierAtStartIndex = 0;
			fader.SetFadeOutDuration(1f);
			if (QualityIndex.Instance.GetIndex() != QualityIndexType.Minimal &&
			    QualityIndex.Instance.GetIndex() != QualityIndexType.Low) {
				ActivateMasterAlarmEffects();
			}
		}
		else {
			timingMultiplierAtStartIndex = 100;
			fader.SetFadeOutDuration(0.5f);
		}
		fader.FadeOut();

		// Tutorial analytics : show screen transmission
		UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
			ParamName.stepName.ToString(), ParamValue.k_transmissionShow.ToString(), true);

		// The same onboarding step is logged to both analytics wrappers.
		GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(),
			ParamValue.k_transmissionShow.ToString(), true);

		PopupOffsetManager.SetOffset(new Vector2(0, 0));

		sideAndHeader.SetActive(false);
		sideFade.SetActive(false);
		panelLog.SetActive(false);

		imageEffectsCommonViewCameraVFX.HideVideoGlitchSpectrumOffsetMaskEffect();

		// The score name is built from the current step's track id, so a track id of 3 plays
		// "story3". storyManager.Step must already be set when the view enables.
		AudioManager.Instance.PlayScore("story" + storyManager.Step.node.trackId);

		OwnerChangeManager.StartListening();
		FocusTrigger.StartListening ();

		commonView.SetActive(true);

		// On animate LR or OC
		EventManager.Instance.StartListening("OnAnimateLROCChange", OnAnimateLROCChange);

		// On user intent
		EventManager.Instance.StartListening("OnUserAdViewIntent", OnUserAdViewIntent);
		// Every EventManager subscription made here is removed by the same name and handler in
		// OnDisable. Keep the two lists in step when adding or removing an event.
		EventManager.Instance.StartListening("OnUserPurchaseIntent", OnUserPurchaseIntent);
		EventManager.Instance.StartListening("OnUserPurchaseIntentWithBlock", OnUserPurchaseIntentWithBlock);
		EventManager.Instance.StartListening("OnUserSignInIntentWithBlock", OnUserSignInIntentWithBlock);

		// On view show
		EventManager.Instance.StartListening("OnBaseViewShow", OnBaseViewShow);
		EventManager.Instance.StartListening("OnDescentViewShow", OnDescentViewShow);
		EventManager.Instance.StartListening("OnSampleImageViewShow", OnSampleImageViewShow);

		// On choice click
		EventManager.Instance.StartListening("OnChoice0Click", OnChoice0Click);
		EventManager.Instance.StartListening("OnChoice1Click", OnChoice1Click);
		EventManager.Instance.StartListening("OnChoice2Click", OnChoice2Click);
		EventManager.Instance.StartListening("OnChoice3Click", OnChoice3Click);

		// On view left
		EventManager.Instance.StartListening("OnDescentViewLeft", OnDescentViewLeft);
		EventManager.Instance.StartListening("OnSampleImageViewLeft", OnSampleImageViewLeft);
		EventManager.Instance.StartListening("OnBaseViewLeft", OnBaseViewLeft);

		EventManager.Instance.StartListening("OnRewindConfirm", OnRewindConfirm);
		EventManager.Instance.StartListening("OnFastForwardConfirm", OnFastForwardConfirm);
		EventManager.Instance.StartListening("OnFastForwardAddTime", OnFastForwardAddTime);

		EventManager.Instance.StartListening("OnPurchaseViewLeft", OnPurchaseViewLeft);
		EventManager.Instance.StartListening("OnArchiveViewLeft", OnArchiveViewLeft);
		EventManager.Instance.StartListening("OnSignInViewLeft", OnSignInViewLeft);
		EventManager.Instance.StartListening("OnAdViewLeft", OnAdViewLeft);
		EventManager.Instance.StartListening("OnDebriefingViewLeft", OnDebriefingViewLeft);
		EventManager.Instance.StartListening("OnTimerValidateViewLeft", OnTimerValidateViewLeft);

		// Ads
		EventManager.Instance.StartListening("OnAdsProviderAdSuccess", OnAdsProviderAdSuccess);
		EventManager.Instance.StartListening("OnAdsProviderAdFailed", OnAdsProviderAdFailed);
		EventManager.Instance.StartListening("OnRemoveAdsOfferDismissed", OnRemoveAdsOfferDismissed);

		// Offering
		EventManager.Instance.StartListening("OnUnlockComboOfferDismissed", OnUnlockComboOfferDismissed);

		// OnlyArchive
		EventManager.Instance.StartListening("OnUnlockIapOfferDismissed", OnUnlockIapOfferDismissed);

		EventManager.Instance.StartListening("OnFastForwardClick", OnFastForwardClick);
		EventManager.Instance.StartListening("OnTimerOptionClick", OnTimerOptionClick);

		EventManager.Instance.StartListening("OnBackButtonClick", OnBackButtonClick);


		EventManager.Instance.StartListening("OnDebriefingOpenIntentWithBlock", OnDebriefingOpenIntentWithBlock);

		EventManager.Instance.StartListening("OnDebriefingNotiticationFadeIn", OnDebriefingNotiticationFadeIn);
		EventManager.Instance.StartListening("OnDebriefingNotiticationFadeInDone", OnDebriefingNotiticationFadeInDone);

		// Passing true lets the check hide the archive button as well as show it, since this runs
		// on enable.
		CheckArchiveButtonActivation (true);

		// The navigation refresh runs last, after the listeners and the archive button state are
		// set. OnDisable calls PrefabNavigationUpdate with all six arguments null.
		StartCoroutine (DelayedPrefabNavigationUpdate ());
	}


	/// <summary>
	/// The archive button and its divider are shown when at least one sample has been received and
	/// the button is inactive. They are hidden only during the enable check with zero samples, and
	/// each branch broadcasts its own navigation override. With 2 samples and the button already
	/// visible, nothing happens; with 0 samples and onEnableCheck false, nothing happens either.
	/// </summary>
	void CheckArchiveButtonActivation(bool onEnableCheck){
		if (Save.Active.GetReceivedSampleCount () > 0 && archiveButton.activeSelf == false) {
			EventManager.Instance.BroadcastEvent ("NavOverrideOnTransmissionViewEnabledAndArchiveEnabled");
			archiveButton.SetActive (true);
			archiveButtonDivider.SetActive (true);
		} else if (onEnableCheck == true && Save.Active.GetReceivedSampleCount () == 0) {
			EventManager.Instance.BroadcastEvent ("NavOverrideOnTransmissionViewEnabled");
			archiveButton.SetActive (false);
			archiveButtonDivider.SetActive (false);
		}
	}


	/// <summary>
	/// This flag makes OnDisable skip all of its teardown during application shutdown.
	/// </summary>
	void OnApplicationQuit(){
		AppManager.isQuitting = true;
	}

	/// <summary>
	/// The handle is nulled after stopping, so a second call does nothing.
	/// </summary>
	void StopCoroutineAnimateDeathMood(){

		if (null != coroutineAnimateDeathMood) {
			StopCoroutine (coroutineAnimateDeathMood);
			coroutineAnimateDeathMood = null;
		}
	}

	// ################################## PAUSE ##################################
	void OnDisable() {
		// When the quit flag is set, none of the cleanup below runs.
		if (AppManager.isQuitting == true) {
			return;
			
		}

		if (null != commonView) {
			fader.Reset();
		}

		if (null != deathMood) {
			DOTween.Kill(deathMood);
			deathMood.gameObject.SetActive(false);
		}

		StopCoroutineAnimateDeathMood ();

		FocusTrigger.StopListening ();

		// Each notification is null-checked before it is hidden.
		if (null != alarmNotification) {
			alarmNotification.SetActive (false);
		}
		if (null != fastForwardNotification) {
			fastForwardNotification.SetActive (false);
		}
		if (null != fastForwardNotification2) {
			fastForwardNotification2.SetActive (false);
		}
		if (null != debriefingNotification) {
			debriefingNotification.SetActive (false);
		}
		if (null != switchOverNotification) {
			switchOverNotification.SetActive (false);
		}
		if (null != rewindNotification) {
			rewindNotification.SetActive(false);
		}
		// On animate LR or OC
		EventManager.Instance.StopListening("OnAnimateLROCChange", OnAnimateLROCChange);

		// On user intent
		EventManager.Instance.StopListening("OnUserAdViewIntent", OnUserAdViewIntent);
		EventManager.Instance.StopListening("OnUserPurchaseIntent", OnUserPurchaseIntent);
		EventManager.Instance.StopListening("OnUserPurchaseIntentWithBlock", OnUserPurchaseIntentWithBlock);
		EventManager.Instance.StopListening("OnUserSignInIntentWithBlock", OnUserSignInIntentWithBlock);

		// On view show
		EventManager.Instance.StopListening("OnBaseViewShow", OnBaseViewShow);
		EventManager.Instance.StopListening("OnDescentViewShow", OnDescentViewShow);
		EventManager.Instance.StopListening("OnSampleImageViewShow", OnSampleImageViewShow);

		// On choice click
		EventManager.Instance.StopListening("OnChoice0Click", OnChoice0Click);
		EventManager.Instance.StopListening("OnChoice1Click", OnChoice1Click);
		EventManager.Instance.StopListening("OnChoice2Click", OnChoice2Click);
		EventManager.Instance.StopListening("OnChoice3Click", OnChoice3Click);

		// On view left
		EventManager.Instance.StopListening("OnDescentViewLeft", OnDescentViewLeft);
		EventManager.Instance.StopListening("OnSampleImageViewLeft", OnSampleImageViewLeft);
		EventManager.Instance.StopListening("OnBaseViewLeft", OnBaseViewLeft);

		EventManager.Instance.StopListening("OnRewindConfirm", OnRewindConfirm);
		EventManager.Instance.StopListening("OnFastForwardConfirm", OnFastForwardConfirm);
		EventManager.Instance.StopListening("OnFastForwardAddTime", OnFastForwardAddTime);

		EventManager.Instance.StopListening("OnPurchaseViewLeft", OnPurchaseViewLeft);
		EventManager.Instance.StopListening("OnArchiveViewLeft", OnArchiveViewLeft);
		EventManager.Instance.StopListening("OnSignInViewLeft", OnSignInViewLeft);
		EventManager.Instance.StopListening("OnAdViewLeft", OnAdViewLeft);
		EventManager.Instance.StopListening("OnDebriefingViewLeft", OnDebriefingViewLeft);
		EventManager.Instance.StopListening("OnTimerValidateViewLeft", OnTimerValidateViewLeft);

		// Ads
		EventManager.Instance.StopListening("OnAdsProviderAdSuccess", OnAdsProviderAdSuccess);
		EventManager.Instance.StopListening("OnAdsProviderAdFailed", OnAdsProviderAdFailed);
		EventManager.Instance.StopListening("OnRemoveAdsOfferDismissed", OnRemoveAdsOfferDismissed);

		// Offering
		EventManager.Instance.StopListening("OnUnlockComboOfferDismissed", OnUnlockComboOfferDismissed);

		// OnlyArchive
		EventManager.Instance.StopListening("OnUnlockIapOfferDismissed", OnUnlockIapOfferDismissed);

		EventManager.Instance.StopListening("OnFastForwardClick", OnFastForwardClick);
		EventManager.Instance.StopListening("OnTimerOptionClick", OnTimerOptionClick);

		EventManager.Instance.StopListening("OnBackButtonClick", OnBackButtonClick);


		EventManager.Instance.StopListening("OnDebriefingOpenIntentWithBlock", OnDebriefingOpenIntentWithBlock);

		EventManager.Instance.StopListening("OnDebriefingNotiticationFadeIn", OnDebriefingNotiticationFadeIn);
		EventManager.Instance.StopListening("OnDebriefingNotiticationFadeInDone", OnDebriefingNotiticationFadeInDone);

		// All-null arguments go through the same navigation update that OnEnable schedules.
		PrefabNavigationUpdate(null,null,null,null,null,null);

	}

	/// <summary>
	/// Non-communication nodes go only to the full history, and only when that feature is
	/// available; they never enter the bounded commListHistory. They are marked nonCommNode 1,
	/// height 0 and choiceIndex -1, and the field is overwritten on each call.
	/// </summary>
	void AddNonCommNodeToFullHistory (string _nodeId){
		nonCommStoryNodeHistory = new StoryNodeHistory();
		nonCommStoryNodeHistory.nodeId = _nodeId;
		nonCommStoryNodeHistory.nonCommNode = 1;
		nonCommStoryNodeHistory.height = 0;
		nonCommStoryNodeHistory.choiceIndex = -1;

		if (FeatureSet.FullHistoryAvailable ()) {
			Save.Active.commListHistoryFull.Add(nonCommStoryNodeHistory); 
		}
	}

	void AddDiscoveredNode(StoryNode _node) {
		lastDiscoveredNode = _node.nodeIndex;
	}

	// ### History
	void AddNodeToHistory(string _nodeId, float _height, int _choiceIndex, bool _isPending = false) {
		// With _isPending true, the record waits in pendingStoryNodeHistory until
		// AddPendingNodeToHistory supplies its height. A second pending call before then replaces
		// the first. Height is truncated to an int, so 123.9 is stored as 123.
		pendingStoryNodeHistory = new StoryNodeHistory();
		pendingStoryNodeHistory.nodeId = _nodeId;
		pendingStoryNodeHistory.choiceIndex = _choiceIndex;
		pendingStoryNodeHistory.height = (int)_height;
		if (false == _isPending) {
			Save.Active.commListHistory.Add(pendingStoryNodeHistory);
			//For Full History
			if (FeatureSet.FullHistoryAvailable ()) {
				Save.Active.commListHistoryFull.Add (pendingStoryNodeHistory); 
			}

			// The bounded history drops its oldest entry once it exceeds historySize. Entries are
			// added one at a time, so the count never stays above the limit. For example, if
			// historySize were 50, the 51st add removes index 0. The full history is never trimmed
			// here.
			if (Save.Active.commListHistory.Count > BalanceHardcoded.historySize) {
				Save.Active.commListHistory.RemoveAt(0);
			}
			// Clearing the pending slot stops AddPendingNodeToHistory from adding the same record
			// again.
			pendingStoryNodeHistory = null;
		}
	}

	/// <summary>
	/// This does nothing when no record is pending. Otherwise it sets the height and applies the
	/// same add and trim rules as the immediate path.
	/// </summary>
	void AddPendingNodeToHistory(float _height) {
		if (null != pendingStoryNodeHistory) {
			pendingStoryNodeHistory.height = (int)_height;
			Save.Active.commListHistory.Add(pendingStoryNodeHistory);
			if (FeatureSet.FullHistoryAvailable ()) {
				Save.Active.commListHistoryFull.Add (pendingStoryNodeHistory); 
			}

			if (Save.Active.commListHistory.Count > BalanceHardcoded.historySize) {
				Save.Active.commListHistory.RemoveAt(0);
			}
			pendingStoryNodeHistory = null;
		}
	}

	/// <summary>
	/// This rebuilds the cached story and the per-view lists. The three comm lists are pre-sized to
	/// historySize + 1.
	/// </summary>
	void Reset(string _nodeId) {

		// reset management cached from current saved data
		storyManager = new Story();

		// reset property
		commList = new List<GameObject>(BalanceHardcoded.historySize + 1);
		commListCanvasGroup = new List<CanvasGroup>(BalanceHardcoded.historySize + 1);
		commListRectTransformExt = new List<RectTransformAnchoredPosExt>(BalanceHardcoded.historySize + 1);
		choiceList = new List<GameObject>();
		choiceTextManagerList = new List<ChoiceTextManager>();
        choiceSide = null;

		// Clearing this flag marks that the one-time reset initialization has not run yet for the
		// new story.
		onResetInitializationPerformed = false;

		// reset history if required
		if (_nodeId.Length > 0 && false == storyManager.NodeExists(_nodeId)) {
			// A saved nodeId that the new story no longer contains makes both history lists refer
			// to nodes that are not there, so both are cleared. An empty nodeId keeps the history.
			Save.Active.ResetHistoryList();
			Save.Active.ResetHistoryListFull ();
		}

		// may step, it will process everything logically
		storyManager.StepForward(null, _nodeId);

	}

	/// <summary>
	/// This switches views at once, with no fade.
	/// </summary>
	void OnTimerValidationRequired() {
		ShowTimerValidationView();
	}

	void ShowTimerValidationView() {
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		timerValidationView.SetActive(true);
	}

	/// <summary>
	/// The semaphore turns red before the scroll-back coroutine starts, so further clicks while it
	/// is red are ignored.
	/// </summary>
	public void OnContinueClick() {
		if (true == GenericSemaphore.GreenLight()) {
			GenericSemaphore.TurnRed();
			StartCoroutine(AnimateScrollBack());
		}
	}

	/// <summary>
	/// Both semaphores must be green, and both are turned red before the fade to the archive
	/// starts.
	/// </summary>
	public void OnArchiveOpenIntentWithBlock() {
		if (TransmissionSemaphore.GreenLight() && GenericSemaphore.GreenLight()) {
			GenericSemaphore.TurnRed();
			TransmissionSemaphore.TurnRed();
			OnArchiveOpenIntent();
		}
	}

	void OnArchiveOpenIntent() {
		StartCoroutine(FaderEffectToArchiveView());
	}

	/// <summary>
	/// Deactivating the parent also deactivates this object, which runs OnDisable. The target view
	/// is activated on the next line of the same coroutine step.
	/// </summary>
	IEnumerator FaderEffectToArchiveView() {
		fader.FadeIn();
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		archiveView.SetActive(true);
	}


	// debriefing
	public void OnDebriefingOpenIntentWithBlock() {
		// Unlike the archive path, only TransmissionSemaphore gates the debriefing.
		if (TransmissionSemaphore.GreenLight()) {
			TransmissionSemaphore.TurnRed();
			OnDebriefingOpenIntent();
		}
	}

	void OnDebriefingOpenIntent() {
		StartCoroutine(FaderEffectToDebriefingView());
	}

	IEnumerator FaderEffectToDebriefingView() {
		// The debriefing message id is stored statically before the debriefing view is activated.
		DebriefingViewManager.debriefingMessageId = storyManager.Step.node.debriefingMessage;
		fader.FadeIn();
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		debriefingView.SetActive(true);
		// Of the transitions here, only this one resumes the system back button manager.
		SystemBackButtonManager.Resume();
	}

	/// <summary>
	/// This turns TransmissionSemaphore red without first checking that it is green.
	/// </summary>
	void OnUserPurchaseIntentWithBlock() {
		TransmissionSemaphore.TurnRed();
		OnUserPurchaseIntent();
	}

	void OnUserPurchaseIntent() {
		StartCoroutine(FaderEffectToPurchasingInView());
	}

	IEnumerator FaderEffectToPurchasingInView() {
		fader.FadeIn();
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		// The source screen is set before the purchasing view is activated.
		PurchasingViewManager.SetSourceScreen(ScreenName.ScreenTransmissionView);
		purchasingView.SetActive(true);
	}

	/// <summary>
	/// This is gated like the purchase intent: the semaphore turns red unconditionally before the
	/// fade.
	/// </summary>
	void OnUserSignInIntentWithBlock() {
		TransmissionSemaphore.TurnRed();
		StartCoroutine(FaderEffectToSignInView());
	}

	IEnumerator FaderEffectToSignInView() {
		fader.FadeIn();
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		SignInViewManager.SetSourceScreen(ScreenName.ScreenTransmissionView);
		signInView.SetActive(true);
	}

	void OnUserAdViewIntent() {
		StartCoroutine(FaderEffectToAdView());
	}

	IEnumerator FaderEffectToAdView() {
		fader.FadeIn();
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		AdsViewManager.SetSourceScreen(ScreenName.ScreenTransmissionView);
		adsView.SetActive(true);
	}

	/// <summary>
	/// The base and descent views are switched to at once, with no fader step.
	/// </summary>
	void OnBaseViewShow() {
		ShowBaseView();
	}

	void ShowBaseView() {
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		baseView.SetActive(true);
	}

	void OnDescentViewShow() {
		ShowDescentView();
	}

	void ShowDescentView() {
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		descentView.SetActive(true);
	}

	void OnSampleImageViewShow() {
		// The semaphore is turned red without a check, and the alarm notification is hidden as
		// soon as the fade starts.
		TransmissionSemaphore.TurnRed();
		StartCoroutine(FaderEffectToSampleImageView());
	}

	IEnumerator FaderEffectToSampleImageView() {
		fader.FadeIn();
		alarmNotification.SetActive(false);
		yield return new WaitForSeconds(fader.GetFadeInDuration() + timingMinTime);
		commonView.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		sampleImageView.SetActive(true);
	}
}

/*
 * Handles the return paths from overlay views, tutorial popups and ad or offer results on the
 * transmission screen. Most handlers read storyManager.Step.type and advance to a follow-up step
 * only when it matches, so an event arriving during any other step leaves the story unchanged.
 * Many of them then call TransmissionSemaphore.Resume so the transmission continues. The back
 * button instead turns the semaphore red and fades over to the main view.
 */
using UnityEngine;
using System.Collections;

public partial class TransmissionViewManager : MonoBehaviour {

    public static bool firstMasterAlarmInProgress = false;

	/// <summary>
	/// Each in-progress step maps to its own follow-up step, while Resume runs whatever the current
	/// step is.
	/// </summary>
	void OnPurchaseViewLeft(){

        if (storyManager.Step.type == StoryStepType.PurchaseInProgress) {
            storyManager.NewStep(StoryStepType.PurchaseCompleted);
        }
        else if (storyManager.Step.type == StoryStepType.ShowAdRemoveAds) {
            storyManager.NewStep(StoryStepType.ShowAdCompleted);
        }
        else if (storyManager.Step.type == StoryStepType.TimerChoiceFastForwardExecuted) {
            storyManager.NewStep(StoryStepType.TimerChoiceWaitForInput);
        }

		TransmissionSemaphore.Resume();
	}

	/// <summary>
	/// Leaving the archive resumes the generic semaphore as well as the transmission one.
	/// </summary>
	void OnArchiveViewLeft(){
		GenericSemaphore.Resume();
		TransmissionSemaphore.Resume();
	}

	public void OnTutorialArchiveClose(){
		popupTutorialArchive.SetActive(false);
		TransmissionSemaphore.Resume();
	}

	public void OnTutorialSkipDialogueClose(){
		popupTutorialSkipDialogue.SetActive(false);
		TransmissionSemaphore.Resume();
	}

	public void OnTutorialTimersClose(){
		popupTutorialTimers.SetActive(false);
		TransmissionSemaphore.Resume();
	}

	/// <summary>
	/// The popup hides at once, but the fast-forward click is broadcast only after the coroutine
	/// has resumed the semaphore and waited half a second.
	/// </summary>
	public void OnTutorialTimersCloseAndFastForward(){
		popupTutorialTimers.SetActive(false);
		StartCoroutine(FastForwardClickDelayed());
	}

	IEnumerator FastForwardClickDelayed(){
		TransmissionSemaphore.Resume();
		yield return new WaitForSeconds(0.5f);
		EventManager.Instance.BroadcastEvent("OnFastForwardClick");
	}

	public void OnTutorialRewindCloseAndShowRewindPopup(){
		popupTutorialRewind.SetActive(false);
		StartCoroutine(RewindButtonDelayedAppearance(true));
	}

	/// <summary>
	/// Unlike the rewind-popup variant, this path resumes the semaphore itself, and its coroutine
	/// only runs the layout step.
	/// </summary>
	public void OnTutorialRewindClose(){
		popupTutorialRewind.SetActive(false);
		TransmissionSemaphore.Resume();
		StartCoroutine(RewindButtonDelayedAppearance(false));
	}

	/// <summary>
	/// IgnoreLayout runs 0.25 s after the popup closes; when requested, the rewind click follows
	/// 0.25 s later, 0.5 s in total.
	/// </summary>
	IEnumerator RewindButtonDelayedAppearance(bool _showRewindPopup ){
		yield return new WaitForSeconds (0.25f);
        commGameOverManagerInstance.IgnoreLayout ();
        yield return new WaitForSeconds (0.25f);
        if(_showRewindPopup)
            EventManager.Instance.BroadcastEvent("OnRewindClick");
	}

    void OnSignInViewLeft(){
        TransmissionSemaphore.Resume ();
    }

    /// <summary>
    /// These three dismissal handlers only move the story step on and do not resume the semaphore.
    /// </summary>
    void OnRemoveAdsOfferDismissed(){
        if (storyManager.Step.type == StoryStepType.ShowAdRemoveAds) {
            storyManager.NewStep (StoryStepType.ShowAdCompleted);
        }
    }

    void OnUnlockIapOfferDismissed(){
        if (storyManager.Step.type == StoryStepType.TimerChoiceFastForwardExecuted) {
            storyManager.NewStep (StoryStepType.TimerChoiceWaitForInput);
        }
    }

    void OnUnlockComboOfferDismissed(){
        if (storyManager.Step.type == StoryStepType.TimerChoiceFastForwardExecuted) {
            storyManager.NewStep (StoryStepType.TimerChoiceWaitForInput);
        }
    }

    /// <summary>
    /// A successful ad leads to the remove-ads offer, and dismissing that offer later sets
    /// ShowAdCompleted; a failed ad goes straight to ShowAdCompleted.
    /// </summary>
    void OnAdsProviderAdSuccess(){
        if (storyManager.Step.type == StoryStepType.ShowAdInProgress) {
            storyManager.NewStep (StoryStepType.ShowAdRemoveAds);
            EventManager.Instance.BroadcastEvent ("OnTimeToShowRemoveAdsOffer");
        }
    }

    void OnAdsProviderAdFailed(){
        if (storyManager.Step.type == StoryStepType.ShowAdInProgress) {
            storyManager.NewStep (StoryStepType.ShowAdCompleted);
        }
    }

    void OnBackButtonClick(){
		// The semaphore turns red before the fade begins.
		TransmissionSemaphore.TurnRed();
		ShowMainView();
	}

	void ShowMainView(){
		StartCoroutine (FaderEffectToMainView());
	}

	IEnumerator FaderEffectToMainView() {
		fader.FadeIn (null);
		// Waiting the fade-in duration plus timingMinTime keeps the swap behind the fader, because
		// the parent object is deactivated and mainView shown only after that wait.
		yield return new WaitForSeconds (fader.GetFadeInDuration () + timingMinTime);
		transform.parent.gameObject.SetActive (false);
		mainView.SetActive (true);
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public partial class TransmissionViewManager : MonoBehaviour {

    private IEnumerator AnimateHistoryReconstruction() {
        historyReconstructionInProgress = true;

        reconstructionCanvasGroup.alpha = 1.0f;
        reconstructionCanvasGroup.gameObject.SetActive(true);
        reconstructionSliderCanvasGroup.alpha = 1.0f;

        Story storyHistory = new Story();

        for (int i = 0; i < Save.Active.commListHistory.Count; i++) {
            GameObject historyCommInstance;
            if (Save.Active.commListHistory[i].nodeId.Equals("rewindnotice")) {
                historyCommInstance = Instantiate(commRewindNoticePrefab);
                historyCommInstance.transform.SetParent(commParentTransformCenterRewindNotice, false);
                historyCommInstance.GetComponent<CommRewindNoticeManager>().Initialize();
                for (int j = 0; j < 2; j++) {
                    // Two frames pass before the comm is saved so its layout can settle;
                    // SaveCommToList and MoveCommListDown run after that wait, and the same
                    // two-frame wait precedes every saved comm below.
                    yield return new WaitForEndOfFrame();
                }
                SaveCommToList(historyCommInstance, false, false, false);
                // Each history entry moves the list down by its own saved height, so the rebuilt
                // list takes the recorded spacing rather than sizes measured now.
                MoveCommListDown(Save.Active.commListHistory[i].height);
            } else {
                // Rewind notices carry no story node, which is why they are handled above without
                // FindNode and do not advance the progress bar.
                storyHistory.FindNode(null, Save.Active.commListHistory[i].nodeId);
                // The bar fills only to 0.9355 of its range even on the last entry. With 10
                // entries, entry 4 (i = 3) sets 4 / 10 * 0.9355 = 0.3742.
                reconstructionSlider.value = ((float)i + 1) / Save.Active.commListHistory.Count * 0.9355f; 
                // A node id that no longer resolves is logged and skipped, so that entry is not
                // rebuilt and the list does not move for it.
                if (storyHistory.Step.node != null) {
                    if (storyHistory.Step.node.type == StoryNodeType.Chat) {
                        if (storyHistory.Step.node.bioType != BioType.NA) {
                            historyCommInstance = Instantiate(commBioPrefab[scaleIndex]);
                            historyCommInstance.transform.SetParent(commParentTransformTheirs, false);
                            historyCommInstance.GetComponent<CommBioManager>().Initialize(
                                storyHistory.Step.GetNpcNameBasedOnNpcType(storyHistory.Step.node.npcType), 
                                Strings.Instance.GetString(19), 
                                (int)storyHistory.Step.node.npcType, 1);
                            for (int j = 0; j < 2; j++) {
                                yield return new WaitForEndOfFrame();
                            }
                            SaveCommToList(historyCommInstance, false, false, false);
                            MoveCommListDown(Save.Active.commListHistory[i].height);
                        } else if (storyHistory.Step.node.choiceAvailable && Save.Active.commListHistory[i].choiceIndex >= 0) {
                            historyCommInstance = Instantiate(commChoicePrefab[scaleIndex]);
                            historyCommInstance.transform.SetParent(commParentTransformOurs, false);
                            historyCommInstance.GetComponent<CommChoiceManager>().Initialize(storyHistory.Step.GetChoiceTextLocalized(Save.Active.commListHistory[i].choiceIndex), 1);
                            for (int j = 0; j < 2; j++) {
                                yield return new WaitForEndOfFrame();
                            }
                            SaveCommToList(historyCommInstance, false, false, false);
                            MoveCommListDown(Save.Active.commListHistory[i].height);
                        } else {
                            // NPC types not listed here create no comm and do not move the list.
                            switch (storyHistory.Step.node.npcType) {
                                case NpcType.Savvy:
                                case NpcType.Chase:
                                case NpcType.Bones:
                                case NpcType.Sarge:
                                case NpcType.Unknown:
                                    historyCommInstance = Instantiate(commNpcPrefab[scaleIndex]);
                                    historyCommInstance.transform.SetParent(commParentTransformTheirs, false);
                                    historyCommInstance.GetComponent<CommNpcManager>().Initialize(
                                        storyHistory.Step.GetNpcNameLocalized(storyHistory.Step.node.npcType), 
                                        storyHistory.Step.GetNpcTextLocalized(true), 
                                        (int)storyHistory.Step.node.npcType, 1);
                                    for (int j = 0; j < 2; j++) {
                                        yield return new WaitForEndOfFrame();
                                    }
                                    SaveCommToList(historyCommInstance, false, false, false);
                                    MoveCommListDown(Save.Active.commListHistory[i].height);
                                    break;
                                case NpcType.System:
                                    historyCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                                    historyCommInstance.transform.SetParent(commParentTransformOurs, false);
                                    // System comms are created deactivated, so the history text is
                                    // placed without its typing effect.
                                    historyCommInstance.GetComponent<CommSystemManager>().InitializeDeactivated(storyHistory.Step.GetNpcTextLocalized(false), systemTypeSpeed, 1);
                                    for (int j = 0; j < 2; j++) {
                                        yield return new WaitForEndOfFrame();
                                    }
                                    // System comms and SystemLeft comms pass true as the second
                                    // flag to SaveCommToList; other comms pass false, including
                                    // MetaSample below, which uses the same sample prefab as
                                    // SystemLeft.
                                    SaveCommToList(historyCommInstance, true, false, false);
                                    MoveCommListDown(Save.Active.commListHistory[i].height);
                                    break;
                                case NpcType.SystemLeft:
                                    historyCommInstance = Instantiate(commSamplePrefab[scaleIndex]);
                                    historyCommInstance.transform.SetParent(commParentTransformTheirs, false);
                                    historyCommInstance.GetComponent<CommSystemManager>().InitializeDeactivated(storyHistory.Step.GetNpcTextLocalized(false), systemTypeSpeed, 1);
                                    for (int j = 0; j < 2; j++) {
                                        yield return new WaitForEndOfFrame();
                                    }
                                    SaveCommToList(historyCommInstance, true, false, false);
                                    MoveCommListDown(Save.Active.commListHistory[i].height);
                                    break;
                            }
                        }
                    } else if (storyHistory.Step.node.type == StoryNodeType.MetaSecretStart) {
                        historyCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                        historyCommInstance.transform.SetParent(commParentTransformOurs, false);
                        historyCommInstance.GetComponent<CommSystemManager>().InitializeDeactivated(Strings.Instance.GetString("privatechannelopen"), systemTypeSpeed, 1);
                        for (int j = 0; j < 2; j++) {
                            yield return new WaitForEndOfFrame();
                        }
                        SaveCommToList(historyCommInstance, true, false, false);
                        MoveCommListDown(Save.Active.commListHistory[i].height);
                    } else if (storyHistory.Step.node.type == StoryNodeType.MetaSecretEnd) {
                        historyCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                        historyCommInstance.transform.SetParent(commParentTransformOurs, false);
                        historyCommInstance.GetComponent<CommSystemManager>().InitializeDeactivated(Strings.Instance.GetString("privatechannelclose"), systemTypeSpeed, 1);
                        for (int j = 0; j < 2; j++) {
                            yield return new WaitForEndOfFrame();
                        }
                        SaveCommToList(historyCommInstance, true, false, false);
                        MoveCommListDown(Save.Active.commListHistory[i].height);
                    } else if (storyHistory.Step.node.type == StoryNodeType.MetaSample) {
                        historyCommInstance = Instantiate(commSamplePrefab[scaleIndex]);
                        historyCommInstance.transform.SetParent(commParentTransformTheirs, false);
                        historyCommInstance.GetComponent<CommSystemManager>().InitializeDeactivated(Strings.Instance.GetString(174), systemTypeSpeed, 1);
                        for (int j = 0; j < 2; j++) {
                            yield return new WaitForEndOfFrame();
                        }
                        SaveCommToList(historyCommInstance, false, false, false);
                        MoveCommListDown(Save.Active.commListHistory[i].height);
                    } else {
                        Utils.LogRed("Node TYPE not found when doing reconstruction.");
                    }	
                } else {
                    Utils.LogRed("Node is NULL when doing reconstruction.");
                }
            }
        }

        // Hold briefly on the finished list before the overlay fades out.
        yield return new WaitForSeconds(0.5f);

        UpdateCommAlpha();

        // The slider fades over 0.25 s and the overlay over 1.2 s. The wait below matches the
        // longer tween, so the overlay is deactivated only once its fade has finished.
        DOTween.To(() => reconstructionSliderCanvasGroup.alpha, x => reconstructionSliderCanvasGroup.alpha = x, 0.0f, 0.25f).SetEase(Ease.OutSine);
        DOTween.To(() => reconstructionCanvasGroup.alpha, x => reconstructionCanvasGroup.alpha = x, 0.0f, 1.2f).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(1.2f);

        reconstructionCanvasGroup.gameObject.SetActive(false);

        // Until this flag clears, Update only refreshes layout and returns early, so the story
        // does not advance during reconstruction.
        historyReconstructionInProgress = false;
    }

    void Update () {
        // This runs once, on the first Update. It is marked done even when the history is empty,
        // so an empty save never shows the overlay.
        if (!historyReconstructed) {
            if (Save.Active.commListHistory.Count > 0) {
                StartCoroutine(AnimateHistoryReconstruction());
            }
            historyReconstructed = true;
        }

        if (historyReconstructionInProgress) {
            UpdateCommListRectTransformExt();
            return;
        }

        if (FeatureSet.SupportsScrolling()) {
            UpdateScroll();

            // A normalized position above 0.001 means the player has scrolled back from the
            // bottom.
            if (scroll.verticalNormalizedPosition > 0.001f && scroll.gameObject.activeSelf) {
                // Fade factor from scroll distance: 1 at the bottom, 0 at scrollAlphaHeight or
                // beyond. At half of scrollAlphaHeight, value01 = 0.5, so the center alpha is
                // 0.125 and the panel alpha is 0.25.
                float value01 = 1.0f - Mathf.Clamp01(Mathf.Abs(scrollContentRect.anchoredPosition.y) / scrollAlphaHeight);
                transmissionCenterCanvasGroup.alpha = Mathf.Pow(value01, 3);
                // While scrolled back, the center and the panel take no input, even when they are
                // still partly visible.
                transmissionCenterCanvasGroup.interactable = false;
                transmissionCenterCanvasGroup.blocksRaycasts = false;
                panelCanvasGroup.alpha = Mathf.Pow(value01, 2);
                panelCanvasGroup.interactable = false;
                panelCanvasGroup.blocksRaycasts = false;
                preludeScrollAlpha = Mathf.Pow(value01, 3);
                // The continue button fades in as the prelude fades out, and its two alphas always
                // sum to 1.
                buttonContinueScrollAlpha = 1.0f - preludeScrollAlpha;
                buttonContinue.gameObject.SetActive(true);
                buttonContinueDivider.gameObject.SetActive(true);
            } else {
                buttonContinue.gameObject.SetActive(false);
                buttonContinueDivider.gameObject.SetActive(false);
                transmissionCenterCanvasGroup.alpha = 1.0f;
                transmissionCenterCanvasGroup.interactable = true;
                transmissionCenterCanvasGroup.blocksRaycasts = true;
                panelCanvasGroup.alpha = 1.0f;
                panelCanvasGroup.interactable = true;
                panelCanvasGroup.blocksRaycasts = true;
                preludeScrollAlpha = 1.0f;
                buttonContinueScrollAlpha = 0.0f;
            }

            if (buttonContinue.gameObject.activeSelf) {
                // The blink alternates two phases: full alpha for 0.75 s and 0.75 alpha for 0.5 s.
                if (buttonContinueBlinkTimer.Fired()) {
                    if (buttonContinueBlinkTimerMode == 0) {
                        buttonContinueBlinkTimerMode = 1;
                        buttonContinueBlinkTimer.Reset(0.75f);
                        buttonContinueBlinkAlpha = 1.0f;
                    } else {
                        buttonContinueBlinkTimerMode = 0;
                        buttonContinueBlinkTimer.Reset(0.5f);
                        buttonContinueBlinkAlpha = 0.75f;
                    } 
                }
                // The final button alpha is the scroll fade times the blink level, while the
                // divider follows only the scroll fade.
                buttonContinue.image.color = new Color(1.0f, 1.0f, 1.0f, buttonContinueScrollAlpha * buttonContinueBlinkAlpha);
                buttonContinueDivider.color = new Color(1.0f, 1.0f, 1.0f, buttonContinueScrollAlpha);
            }
        } else {
			preludeScrollAlpha = 1.0f;
		}

        if (TransmissionSemaphore.GreenLight()) {
            // While the player is scrolled back, story timers pause, so nothing advances unseen.
            if (scroll.verticalNormalizedPosition > 0.001f && scroll.gameObject.activeSelf && FeatureSet.SupportsScrolling()) {
                Timer.PauseAll("story");
            } else {
                // These effects update only at quality levels other than Ultra and Low, and only
                // when no master effect or semaphore is holding them.
                if (QualityIndex.Instance.GetIndex() != QualityIndexType.Ultra && QualityIndex.Instance.GetIndex() != QualityIndexType.Low && !masterEffectInProgress && ControllerRaycastSemaphore.GreenLight() && GenericSemaphore.GreenLight()) {
                    lroc02Manager.UpdateScaled(0.2f);    
                    lroc03Manager.UpdateScaled(0.2f);
                    lrocsManager.Update();
                }

                Timer.ResumeAll();
                UpdateStory();
                // A step on a new node starts as ScoreChangeCheck, and the story runs a fixed chain,
                // one step per frame: mood or score music, ownership check, cloud sync, purchase
                // check, ad, and then Birth.
                if (storyManager.Step.type == StoryStepType.ScoreChangeCheck) {
					if (storyManager.Step.node.moodTrackId >= 0) {
						// A mood track, if the node has one, takes priority over the node's score
						// track.
						AudioManager.Instance.PlayEvent("mood" + storyManager.Step.node.moodTrackId, false, -1.0f, "OnTimeToResumeScore");
					} else {
						AudioManager.Instance.PlayScore("story" + storyManager.Step.node.trackId);
					}
					storyManager.NewStep(StoryStepType.OwnershipChangeCheck);
                } else if (storyManager.Step.type == StoryStepType.OwnershipChangeCheck) {
                    // When the save is not valid, the chain stops in OwnershipChangeInProgress
                    // until another event moves it on.
                    if (!SaveManager.Instance.IsValid()) {
                        storyManager.NewStep(StoryStepType.OwnershipChangeInProgress);
                        EventManager.Instance.BroadcastEvent("OnOwnerChangeRequired");
                    } else {
                        storyManager.NewStep(StoryStepType.CloudSync);
                    }
                } else if (storyManager.Step.type == StoryStepType.CloudSync) {
                    if (FeatureSet.CloudAvailable() && FeatureSet.CrossPlatformSyncAvailable() && Save.Persistent.IsSignedIn()) {
                        // The counter counts down once per node; a sync runs only after it goes
                        // below zero and no purchase is pending.
                        curNodeToSync--;
                        if (!PurchasingViewManager.PurchaseProcessingRequired(PurchaseManager.Instance.GetState()) && curNodeToSync < 0) {
                            // A silent sync is skipped when a spawned timer has 60 s or less left.
                            // The counter is then not reset and stays negative, so each later node
                            // tries again.
                            if (!Save.Active.TimerSpawned() || (Save.Active.TimerSpawned() && Save.Active.GetTimerRemainingTime() > 60.0f)) {
                                curNodeToSync = BalanceHardcoded.BALANCE_PERFORM_SYNC_AT_EACH_X_NODE;
                                App42.Instance.RunCustomCode(App42RequestType.SyncSilent);
                            }
                        }
                    }
                    storyManager.NewStep(StoryStepType.PurchaseCheck);
                } else if (storyManager.Step.type == StoryStepType.PurchaseCheck) {
                    if (PurchasingViewManager.PurchaseProcessingRequired(PurchaseManager.Instance.GetState())) {
                        storyManager.NewStep(StoryStepType.PurchaseInProgress);
                        OnUserPurchaseIntent();
                    } else if (FeatureSet.CanSkipDialogue() && Save.Active.CanShowSkipDialoguesTutorial() && !Save.Active.IsTutBitSet(3)) {
                        // Birth is set here so the chain does not go on to the ad step while the
                        // tutorial shows.
                        storyManager.NewStep(StoryStepType.Birth); // Meant for ignoring the next step
                        StartCoroutine(OnTutorialSkipDialogueShowDelayed());
                    } else {
                        storyManager.NewStep(StoryStepType.ShowAd);
                    }
                } else if (storyManager.Step.type == StoryStepType.PurchaseCompleted) {
                    storyManager.NewStep(StoryStepType.ShowAd);
                } else if (storyManager.Step.type == StoryStepType.ShowAd) {
                    storyManager.NewStep(StoryStepType.Birth);
                } else if (storyManager.Step.type == StoryStepType.ShowAdCompleted) {
                    storyManager.NewStep(StoryStepType.Birth);
                }
            }
        } else {
            Timer.PauseAll("story"); // Meant for being able to freeze a node while transmission is not active.
        }

        UpdateCommAlpha();

        UpdateTransmissionOffset();

        if (null != preludeCanvasGroup) {
            preludeCanvasGroup.alpha = preludeFadeAlpha * preludeScrollAlpha;
        }

		if (TransmissionSemaphore.GreenLight() && FeatureSet.CanSkipDialogue() && ControllerRaycastSemaphore.GreenLight()) {
            // Skipping is allowed during a prelude, or on the step right after an NPC comm is
            // shown.
            if (storyManager.Step.type == StoryStepType.CommPreludeShow || (storyManager.PrevStep != null && storyManager.PrevStep.type == StoryStepType.CommNpcShow)) {
				if (Save.Active.CanSkipDialogue(storyManager.Step.node.nodeIndex)) {
	                bool skipRequested = false;
	                if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
						// Taps in the bottom 12% of the screen, by absolute position, do not count
						// as skips, which keeps that strip for the controls there.
						if (Utils.MousePositionAbsolute().y > 0.12f) {
							skipRequested = true;
						}
	                } else if (Utils.TouchRelease()) {
						if (Utils.TouchReleasePositionAbsolute().y > 0.12f) {
							skipRequested = true;
						}
	                } else if (FeatureSet.SupportsControllersCached() && Input.GetButtonUp("Skip")) {
						skipRequested = true;
	                }
	                // A skip needs more than 0.15 left on the step timer's inverse value. The
	                // timer is then zeroed, and ffCoefficient is set to 0.01.
	                if (skipRequested && storyManager.Step.timer.GetCurrentValueInverse() > 0.15f) {
	                    ffCoefficient = 0.01f;
	                    storyManager.Step.timer.Reset(0.0f);
	                    skipDialogue.DOKill();
	                    skipDialogue.gameObject.SetActive(true);
	                    skipDialogue.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	                    // The skip flash fades to 0.35 and back over two 0.25 s yoyo loops, then
	                    // hides itself.
	                    skipDialogue.DOFade(0.35f, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad).OnComplete(SkipDialogueAnimationComplete);
	                }
				}
            }
		}

        // Extended rect transforms are refreshed last, after all list and alpha changes of this
        // frame.
        UpdateCommListRectTransformExt();
    }

    private void UpdateCommListRectTransformExt() {
        for (int i = 0; i < commListRectTransformExt.Count; i++) {
            commListRectTransformExt[i].UpdateCustom();
        }
    }

    private void SkipDialogueAnimationComplete() {
        skipDialogue.gameObject.SetActive(false);
    }

}

/*
 * Runs the story playback one step at a time. Each call pulses the slider handle, lets
 * storyManager update, and then branches on the current step type. Birth steps build the screen
 * element for the current node: a timer notice, a game-over panel, a bio card, an NPC prelude, a
 * system message, an alarm, a sample image or a meta action. The other step types show choices,
 * show the player's reply, resolve timers, cycle the sample image view or leave for the loading
 * scene. Most branches call NewStep and then Reset that step's timer, so the duration chosen here
 * sets how long the new step lasts. Several fields carry state from one call to the next:
 * tempCommInstance, lastSystemComm, the previousReply flags, ffCoefficient,
 * timingMultiplierAtStartIndex and corruptionIssuesCooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using StoryGraph;

public partial class TransmissionViewManager : MonoBehaviour
{
void UpdateStory()
    {

        // Mathf.Sin returns a value from -1 to 1, so 0.3 * (sin + 1) runs from 0 to 0.6. The alpha
        // therefore pulses between timingMinTime and timingMinTime + 0.6. With a factor of 10 on
        // the time, one full pulse takes about 0.63 seconds (2π / 10).
        sliderHandleColor.a = 0.3f * (Mathf.Sin(Time.timeSinceLevelLoad * 10f) + 1f) + timingMinTime;
        // Color is a struct, so changing the field's alpha has no effect on the handle until the
        // whole color is assigned back.
        sliderHandle.color = sliderHandleColor;

        //Move forward in story

        storyManager.Update();

        // Birth is where a new node first reaches the screen. Every branch inside picks the
        // presentation for the node, then moves the step on so the node is not built a second
        // time.
        if (storyManager.Step.type == StoryStepType.Birth)
        {

            // A node recorded in lastDiscoveredNode by the previous pass is written into the
            // save's discovered table. This only happens when dialogue skipping is available.
            // InitDiscoveredNodes is called before the index write, and -1 means there is nothing
            // to record.
            if (FeatureSet.CanSkipDialogue() && lastDiscoveredNode >= 0)
            {
                Save.Active.InitDiscoveredNodes();
                Save.Active.discoveredNodes[lastDiscoveredNode] = true;
            }

            //Update discovered nodes
            lastDiscoveredNode = -1;

            // Both counters move on every Birth. The corruption effect sets the cooldown to 3 and
            // fires only when the cooldown is at or below 0. So after the effect, at least three
            // more Births must pass before it can play again (3 → 2 → 1 → 0).
            nodesWithoutTransmissionIssues++;
            corruptionIssuesCooldown--;

            // The connecting glitch plays only once the counter exceeds the threshold, and only on
            // High or Ultra quality. Each time it plays, its length is random, from 0.15 to 0.5.
            if (nodesWithoutTransmissionIssues > showConnectionIssuesAtEachXNodeWhenNoSystesMessages)
            {
                if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
                {
                    StartCoroutine(AnimateConnecting(Utils.RandFloat(0.15f, 0.5f)));
                }
            }

            //Update save manager node progress data
            Save.Active.nodeId = storyManager.Step.node.id;

            // The order of the checks matters. A chat node whose timer is needed and not yet
            // spawned takes the timer path. Otherwise a game status wins over a bio. Only when
            // neither applies is the NPC type used to pick the comm.
            if (storyManager.Step.node.type == StoryNodeType.Chat)
            {

                //Need timer and timer was not displayed before
                if (storyManager.Step.node.timerType != TimerType.NA && storyManager.TimerSpawned() == false)
                {
                    // This value is reset whenever a new timer notice appears.
                    // TimerShowAnimationOptional2 later compares it against 30 to choose between
                    // the fast-forward animation and simply stopping the waiting sound.
                    timeRemainingBeforeZerofying = 0.0f;

                    // The center group is made interactable and set to block raycasts, so the
                    // timer notice's buttons can take clicks.
                    transmissionCenterCanvasGroup.interactable = true;
                    transmissionCenterCanvasGroup.blocksRaycasts = true;
                    AudioManager.Instance.PlayEvent("waiting", true);
                    // The TimerSpawned step is recorded first. Then the save receives the fire
                    // time that the balance table gives for this node's timer type.
                    storyManager.NewStep(StoryStepType.TimerSpawned);
                    Save.Active.SpawnTimer(StoryTimersBalance.Instance.GetTimerFireTime(storyManager.Step.node.timerType));

                    // Passing false to SetParent keeps the prefab's local layout under the center
                    // parent instead of preserving its world position.
                    tempCommInstance = Instantiate(commTimerNoticePrefab);
                    tempCommInstance.transform.SetParent(commParentTransformCenter, false);
                    // The click handlers are passed as method-name strings. Renaming
                    // OnTimerOptionClick or OnFastForwardClick therefore needs these strings
                    // changed too, because the compiler does not check them.
                    tempCommInstance.GetComponent<CommTimerNoticeManager>().Initialize(storyManager.Step.GetTimerNoticeTextLocalized(), "OnTimerOptionClick", "OnFastForwardClick", footerBackButton, footerSettingsButton, storyManager.Step.node.timerLengthUnknown);

                    UpdateTimerVisualValue();

                    currentCommTimerNotice = tempCommInstance.GetComponent<CommTimerNoticeManager>();

                    // Only the timer notice takes part in navigation while it is shown. The choice
                    // slots are passed as null.
                    PrefabNavigationUpdate(currentCommTimerNotice, null, null, null, null, null);

                    // scaleIndex selects the entry matching the current UI scale in every
                    // per-scale array used in this method. The negative offset moves the
                    // transmission up to make room for the notice.
                    MoveTransmission(-transmissionOffsetOnTimerEvent[scaleIndex], -1, Ease.OutCubic, 0);

                    AudioManager.Instance.PlaySfx("transmission_timer_appear");

                    SaveCommToList(tempCommInstance, false, true, false);

                    // The notice starts fully transparent. Nothing in this branch raises the alpha
                    // again, so revealing it is left to TimerNoticeAppear, which gets the same
                    // offset as MoveTransmission.
                    var tempCommInstanceCg = tempCommInstance.GetComponent<CanvasGroup>();
                    if (null != tempCommInstanceCg)
                    {
                        tempCommInstanceCg.alpha = 0.0f;
                    }

                    StartCoroutine(TimerNoticeAppear(-transmissionOffsetOnTimerEvent[scaleIndex]));
                    // This replaces the TimerSpawned step set a few lines above. By the end of the
                    // call the active step is TimerChoiceShowDelay.
                    storyManager.NewStep(StoryStepType.TimerChoiceShowDelay);
                    
                    // Until tutorial bit 1 is set, the choice delay is cut to timingMinTime and
                    // the timer tutorial coroutine starts. After that, the usual delay
                    // timingChoiceAppearanceAfterTimerShowsUp applies.
                    if (Save.Active.IsTutBitSet(1) == false)
                    {
                        storyManager.Step.timer.Reset(timingMinTime);
                        StartCoroutine(OnTutorialTimersShowDelayed());
                    }
                    else
                    {
                        storyManager.Step.timer.Reset(timingChoiceAppearanceAfterTimerShowsUp);
                    }
                }
                else if (storyManager.Step.node.gameStatusType != GameStatusType.NA)
                {
                    // For a GameOver status, debriefing messages 1 and 4 play the all-alive
                    // ending. Every other value plays the all-dead ending, and the final image is
                    // hidden. Any other non-NA status plays the all-alive ending and shows the
                    // final image.
                    if (storyManager.Step.node.gameStatusType == GameStatusType.GameOver)
                    {
                        if (storyManager.Step.node.debriefingMessage == 1 || storyManager.Step.node.debriefingMessage == 4)
                        {
                            AudioManager.Instance.PlayEvent("allalive_ending", true);
                        }
                        else
                        {
                            AudioManager.Instance.PlayEvent("alldead_ending", true);
                        }
                        DebriefingNotificationManager.showFinalImage = false;
                    }
                    else
                    {
                        AudioManager.Instance.PlayEvent("allalive_ending", true);
                        DebriefingNotificationManager.showFinalImage = true;
                    }

                    // The analytics event is tagged with the node id before the back button is
                    // paused and the panel is built.
                    GoogleAnalyticsWrapper.LogEvent(EventName.gameOver.ToString(), storyManager.Step.node.id, false);
                    SystemBackButtonManager.Pause();

                    tempCommInstance = Instantiate(commGameOverPrefab);
                    tempCommInstance.transform.SetParent(commParentTransformCenter, false);
                    commGameOverInstance = tempCommInstance;
                    commGameOverManagerInstance = tempCommInstance.GetComponent<CommGameOverManager>();
                    // The NPC text is wrapped in square brackets, so "Signal lost" is shown as
                    // "[Signal lost]". The rewind click handler is again passed by name.
                    commGameOverManagerInstance.Initialize("[" + storyManager.Step.GetNpcTextLocalized() + "]", "OnRewindClick", footerSettingsButton);

                    commParentTransform2.SetActive(true);

                    currentCommGameOver = commGameOverManagerInstance;

                    PrefabNavigationUpdate(null, currentCommGameOver, null, null, null, null);

                    var tempCommInstanceCg = tempCommInstance.GetComponent<CanvasGroup>();
                    if (null != tempCommInstanceCg)
                    {
                        tempCommInstanceCg.alpha = 0.0f;
                        // The tween reads and writes the panel's alpha through the captured
                        // CanvasGroup. It fades the panel from 0 to 1 over one second.
                        DOTween.To(() => { return tempCommInstanceCg.alpha; }, x => tempCommInstanceCg.alpha = x, 1.0f, 1.0f).SetEase(Ease.OutQuad);
                    }

                    // The panel's own rewind button starts hidden. The rewind option comes later,
                    // when the RewindChoiceShow step builds it as a separate choice after
                    // timingChoiceAppearanceAfterGameOverShowsUp.
                    commGameOverManagerInstance.HideRewindButton();

                    debriefingNotification.SetActive(true);

                    MoveTransmission(-transmissionOffsetOnGameOverEvent[scaleIndex], -1, Ease.OutCubic, 0);

                    AudioManager.Instance.PlaySfx("transmission_gameover_appear");

                    // The last flag is set only for the game-over comm. The timer notice sets the
                    // middle flag and system messages the first.
                    SaveCommToList(tempCommInstance, false, false, true);

                    // RewindChoiceShowDelay is handled outside this method. Its timer holds the
                    // rewind choice back until the game-over panel has had time to appear.
                    storyManager.NewStep(StoryStepType.RewindChoiceShowDelay);
                    storyManager.Step.timer.Reset(timingChoiceAppearanceAfterGameOverShowsUp);
                }
                else if (storyManager.Step.node.bioType != BioType.NA) //Bio info
                {
                    // The bio card goes under the parent for the other side's comms. String 19
                    // fills its second field, and the NPC type is passed as an integer.
                    tempCommInstance = Instantiate(commBioPrefab[scaleIndex]);
                    tempCommInstance.transform.SetParent(commParentTransformTheirs, false);
                    tempCommInstance.GetComponent<CommBioManager>().Initialize(storyManager.Step.GetNpcNameBasedOnNpcType(storyManager.Step.node.npcType), Strings.Instance.GetString(19), (int)storyManager.Step.node.npcType, 0);

                    //Save comm instance to list
                    SaveCommToList(tempCommInstance, false, false, false);
                    // The list is moved down by the same offset that AddNodeToHistory records with
                    // the node. This keeps the history spacing in line with what is on screen.
                    MoveCommListDown(bioCommOffset[scaleIndex]);

                    AddNodeToHistory(storyManager.Step.node.id, bioCommOffset[scaleIndex], -1, false);
                    AddDiscoveredNode(storyManager.Step.node);

                    AudioManager.Instance.PlaySfx("transmission_bioinfo_appear");
                    // Any running death-mood coroutine is stopped before a new one starts. This
                    // way coroutineAnimateDeathMood always holds the only live instance.
                    StopCoroutineAnimateDeathMood();
                    coroutineAnimateDeathMood = StartCoroutine(AnimateDeathMood());
                    // The bio stays on screen for timingBioInfoOnScreen before the story steps
                    // forward.
                    storyManager.NewStep(StoryStepType.StepForward);
                    storyManager.Step.timer.Reset(timingBioInfoOnScreen);
                }
                else //Determine specific comm based on the npc
                {
                    // Only the listed NPC types are handled. A chat node with any other type
                    // leaves this switch without creating a comm or changing the step.
                    switch (storyManager.Step.node.npcType)
                    {
                    case NpcType.Savvy:
                    case NpcType.Chase:
                    case NpcType.Bones:
                    case NpcType.Sarge:
                    case NpcType.Unknown:

                        // The prelude lasts in proportion to the NPC text length. For example, 40
                        // characters × a speed multiplier of 0.05 × a prelude weight of 0.5 ×
                        // ffCoefficient 1 gives 1.0 before AdjustCommTiming. For the first entries
                        // of timingMultiplierCommNpcAtStart, one more factor from that array is
                        // applied.
                        storyManager.NewStep(StoryStepType.CommPreludeShow);
                        if (timingMultiplierAtStartIndex < timingMultiplierCommNpcAtStart.Length)
                        {
                            storyManager.Step.timer.Reset(AdjustCommTiming(storyManager.Step.GetNpcTextLocalized().Length * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightPrelude * timingMultiplierCommNpcAtStart[timingMultiplierAtStartIndex] * ffCoefficient));
                        }
                        else
                        {
                            storyManager.Step.timer.Reset(AdjustCommTiming(storyManager.Step.GetNpcTextLocalized().Length * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightPrelude * ffCoefficient));
                        }
                        // ffCoefficient scales only this one timing and is then restored to 1.
                        // timingMultiplierAtStartIndex advances once per prelude, so every prelude
                        // after the start array is used up takes the plain formula.
                        ffCoefficient = 1.0f;

                        timingMultiplierAtStartIndex++;

                        //Prelude slider
                        preludeSlider.value = 0.0f;

                        if (null != preludeCanvasGroup)
                        {
                            // The tween drives the preludeFadeAlpha field from its current value
                            // to 1 over 0.25 seconds. It starts only when preludeCanvasGroup is
                            // assigned.
                            DOTween.To(() => { return preludeFadeAlpha; }, x => preludeFadeAlpha = x, 1.0f, 0.25f).SetEase(Ease.Linear);
                        }

                        break;

                    case NpcType.System:

                        // An existing lastSystemComm is reused instead of creating a new one. Only
                        // a freshly created comm is added to the list, moves the list down and
                        // enters the history, so a reused message does not push the list down
                        // again.
                        if (null == lastSystemComm)
                        {
                            tempCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                            tempCommInstance.transform.SetParent(commParentTransformOurs, false);
                        }
                        else
                        {
                            tempCommInstance = lastSystemComm;
                        }

                        tempCommSystemManager = tempCommInstance.GetComponent<CommSystemManager>();
                        // The step timer is set from the comm's own lifetime. The disappear step
                        // that follows therefore waits exactly as long as the message is alive.
                        tempCommSystemManager.Initialize(storyManager.Step.GetNpcTextLocalized(), systemTypeSpeed, 0);

                        // SystemCommDisappearDelay comes first. The SystemCommDisappear branch
                        // further down then decides between a choice, a timer choice or stepping
                        // forward.
                        storyManager.NewStep(StoryStepType.SystemCommDisappearDelay);
                        storyManager.Step.timer.Reset(tempCommSystemManager.GetLifeTime());

                        if (null == lastSystemComm)
                        {
                            //Save comm instance to list
                            SaveCommToList(tempCommInstance, true, false, false);
                            MoveCommListDown(systemCommOffset[scaleIndex]);

                            AddNodeToHistory(storyManager.Step.node.id, systemCommOffset[scaleIndex], -1, false);
                            AddDiscoveredNode(storyManager.Step.node);
                        }

                        AudioManager.Instance.PlaySfx("transmission_sysmessage_appear");

                        // This uses the same cooldown rule as the NPC comm path. A corrupted
                        // system message resets the cooldown to 3, and the glitch animation plays
                        // only on High or Ultra quality.
                        if (storyManager.Step.NpcTextLocalizedHasCorruptionIssues() && corruptionIssuesCooldown <= 0)
                        {
                            corruptionIssuesCooldown = 3;
                            if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
                            {
                                StartCoroutine(AnimateConnecting(Utils.RandFloat(0.15f, 0.5f)));
                            }
                        }

                        // previousReplyWasSystem and previousReplyWasForTheirs are set after a
                        // system message.
                        previousReplyWasSystem = true;
                        previousReplyWasForTheirs = true;
                        break;

                    // SystemLeft uses the sample comm prefab on the other side's parent, with the
                    // sample offset. Unlike System, it does not check for corruption and does not
                    // set previousReplyWasForTheirs.
                    case NpcType.SystemLeft:

                        if (null == lastSystemComm)
                        {
                            //Prefab - left
                            tempCommInstance = Instantiate(commSamplePrefab[scaleIndex]);
                            tempCommInstance.transform.SetParent(commParentTransformTheirs, false);
                        }
                        else
                        {
                            tempCommInstance = lastSystemComm;
                        }

                        tempCommSystemManager = tempCommInstance.GetComponent<CommSystemManager>();
                        tempCommSystemManager.Initialize(storyManager.Step.GetNpcTextLocalized(), systemTypeSpeed, 0);

                        storyManager.NewStep(StoryStepType.SystemCommDisappearDelay);
                        storyManager.Step.timer.Reset(tempCommSystemManager.GetLifeTime());

                        if (null == lastSystemComm)
                        {
                            //Save comm instance to list
                            SaveCommToList(tempCommInstance, true, false, false);
                            MoveCommListDown(sampleCommOffset[scaleIndex]);

                            AddNodeToHistory(storyManager.Step.node.id, sampleCommOffset[scaleIndex], -1, false);
                            AddDiscoveredNode(storyManager.Step.node);
                        }

                        AudioManager.Instance.PlaySfx("transmission_sysmessage_appear");

                        previousReplyWasSystem = true;
                        break;
                    }
                }

            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaAlarm)
            {

                // The alarm stays up for timingAlarmOnScreen. The manager is fetched from
                // alarmProblem each time, and it gets the alarm text before the animation starts.
                storyManager.NewStep(StoryStepType.AlarmShow);
                storyManager.Step.timer.Reset(timingAlarmOnScreen);

                alarmProblemManager = alarmProblem.GetComponent<AlarmProblemManager>();
                alarmProblemManager.Initialize(storyManager.Step.GetAlarmTextLocalized());

                // For node indexes below 3, the master alarm animates with true, and only when
                // quality is neither Standard nor Low. From index 3 on, it always animates with
                // false, whatever the quality.
                if (storyManager.Step.node.nodeIndex < 3)
                {
                    if (QualityIndex.Instance.GetIndex() != QualityIndexType.Standard && QualityIndex.Instance.GetIndex() != QualityIndexType.Low)
                    {
                        StartCoroutine(AnimateMasterAlarm(true));
                    }
                }
                else
                {
                    StartCoroutine(AnimateMasterAlarm(false));
                }

            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaShowDescent)
            {
                // The descent view takes over from here. This branch sets no step timer.
                storyManager.NewStep(StoryStepType.DescentShow);
                OnDescentViewShow();
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaShowBase)
            {
                storyManager.NewStep(StoryStepType.BaseShow);
                // baseRegion is cast to a team position, and the first three alive entries are
                // passed. This node type therefore needs at least three alive values.
                BaseViewManager.SetTeamPosition((TeamPositionIdentifier)storyManager.Step.node.baseRegion, storyManager.Step.node.alive[0], storyManager.Step.node.alive[1], storyManager.Step.node.alive[2]);
                OnBaseViewShow();
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaFreeRewind)
            {
                // A free rewind node is not shown as a comm. It is recorded in the full history,
                // registered as a rewind point, and then the story steps forward after the minimum
                // time.
                AddNonCommNodeToFullHistory(storyManager.Step.node.id);
                Save.Active.AddRewindPoint(storyManager.Step.node.id);
                storyManager.NewStep(StoryStepType.StepForward);
                storyManager.Step.timer.Reset(timingMinTime);
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaRewind)
            {
                // This is handled the same way as MetaFreeRewind in this method: full history,
                // rewind point, then a step forward after the minimum time.
                AddNonCommNodeToFullHistory(storyManager.Step.node.id);
                Save.Active.AddRewindPoint(storyManager.Step.node.id);
                storyManager.NewStep(StoryStepType.StepForward);
                storyManager.Step.timer.Reset(timingMinTime);
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaDelay)
            {
                // The delay overlay fades to 0.8 opacity. The step then waits the node's
                // delayAmount. When that time is up, the DelayCompleted branch fades the overlay
                // out.
                delayAnimation.gameObject.SetActive(true);
                delayAnimation.DOFade(0.8f, timingToFadeInDelayAnimation);

                storyManager.NewStep(StoryStepType.DelayInProgress);
                storyManager.Step.timer.Reset(storyManager.Step.node.delayAmount);
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaPlayTrack)
            {
                // In this method, a play-track node only steps forward after the minimum time.
                storyManager.NewStep(StoryStepType.StepForward);
                storyManager.Step.timer.Reset(timingMinTime);
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaMoodTrack)
            {
                // A mood-track node is handled the same way: it only steps forward after the
                // minimum time.
                storyManager.NewStep(StoryStepType.StepForward);
                storyManager.Step.timer.Reset(timingMinTime);
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaSecretStart)
            {
                // This follows the System comm pattern: reuse lastSystemComm if present, otherwise
                // create one. The text is a fixed localized string instead of node text.
                if (null == lastSystemComm)
                {
                    tempCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                    tempCommInstance.transform.SetParent(commParentTransformOurs, false);
                }
                else
                {
                    tempCommInstance = lastSystemComm;
                }

                tempCommSystemManager = tempCommInstance.GetComponent<CommSystemManager>();
                tempCommSystemManager.Initialize(Strings.Instance.GetString("privatechannelopen"), systemTypeSpeed, 0);

                //Save comm instance to list
                if (null == lastSystemComm)
                {
                    SaveCommToList(tempCommInstance, true, false, false);
                    MoveCommListDown(systemCommOffset[scaleIndex]);
                    AddNodeToHistory(storyManager.Step.node.id, systemCommOffset[scaleIndex], -1, false);
                    AddDiscoveredNode(storyManager.Step.node);
                }

                AudioManager.Instance.PlaySfx("transmission_privatechan_open");

                // This step leads to SystemCommDisappearStepForward, which always steps forward.
                // So no choice or timer check follows a channel-open message.
                storyManager.NewStep(StoryStepType.SystemCommDisappearStepForwardDelay);
                storyManager.Step.timer.Reset(tempCommSystemManager.GetLifeTime());

                previousReplyWasForTheirs = true;
                previousReplyWasSystem = true;
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaSecretEnd)
            {
                // Closing the private channel mirrors the opening branch, with a different string
                // and sound.
                if (null == lastSystemComm)
                {
                    tempCommInstance = Instantiate(commSystemPrefab[scaleIndex]);
                    tempCommInstance.transform.SetParent(commParentTransformOurs, false);
                }
                else
                {
                    tempCommInstance = lastSystemComm;
                }

                tempCommSystemManager = tempCommInstance.GetComponent<CommSystemManager>();
                tempCommSystemManager.Initialize(Strings.Instance.GetString("privatechannelclose"), systemTypeSpeed, 0);

                //Save comm instance to list
                if (null == lastSystemComm)
                {
                    SaveCommToList(tempCommInstance, true, false, false);
                    MoveCommListDown(systemCommOffset[scaleIndex]);
                    AddNodeToHistory(storyManager.Step.node.id, systemCommOffset[scaleIndex], -1, false);
                    AddDiscoveredNode(storyManager.Step.node);
                }

                AudioManager.Instance.PlaySfx("transmission_privatechan_close");

                storyManager.NewStep(StoryStepType.SystemCommDisappearStepForwardDelay);
                storyManager.Step.timer.Reset(tempCommSystemManager.GetLifeTime());

                previousReplyWasForTheirs = true;
                previousReplyWasSystem = true;
            }
            else if (storyManager.Step.node.type == StoryNodeType.MetaSample && storyManager.Step.node.sampleType == SampleType.Image)
            {
                // The sample is recorded as received before its comm is shown.
                Save.Active.AddReceivedSample(storyManager.Step.node.sampleId);

                //Prefab - left
                tempCommInstance = Instantiate(commSamplePrefab[scaleIndex]);
                tempCommInstance.transform.SetParent(commParentTransformTheirs, false);
                // The manager is kept in a field so that SampleImageAlarmShow can later stop its
                // blinking and desaturate it.
                sampleCommSystemManager = tempCommInstance.GetComponent<CommSystemManager>();
                sampleCommSystemManager.Initialize(Strings.Instance.GetString(174), systemTypeSpeed, 2);

                AudioManager.Instance.PlaySfx("transmission_sending_file");

                //Save comm instance to list
                SaveCommToList(tempCommInstance, false, false, false);
                MoveCommListDown(sampleCommOffset[scaleIndex]);
                AddNodeToHistory(storyManager.Step.node.id, sampleCommOffset[scaleIndex], -1, false);
                AddDiscoveredNode(storyManager.Step.node);

                // The decode step lasts for the sample comm's lifetime.
                storyManager.NewStep(StoryStepType.SampleImageDecode);
                storyManager.Step.timer.Reset(sampleCommSystemManager.GetLifeTime());

                previousReplyWasSystem = true;
            }
        }

        else if (storyManager.Step.type == StoryStepType.DelayCompleted)
        {
            // The overlay fades from 0.8 to 0 over one second. DelayAnimationComplete runs when
            // the fade ends, while the story already steps forward.
            delayAnimation.DOFade(0, 1).OnComplete(DelayAnimationComplete);
            storyManager.NewStep(StoryStepType.StepForward);
            storyManager.Step.timer.Reset(timingMinTime);
        }

        else if (storyManager.Step.type == StoryStepType.SystemCommDisappear)
        {
            // A spawned timer takes precedence over a normal choice. All three outcomes wait the
            // same postSystemCommDisappearDelay.
            if (storyManager.Step.node.choiceAvailable || storyManager.TimerSpawned())
            {
                if (storyManager.TimerSpawned())
                {
                    storyManager.NewStep(StoryStepType.TimerChoiceShowDelay);
                    storyManager.Step.timer.Reset(postSystemCommDisappearDelay);
                }
                else
                {
                    storyManager.NewStep(StoryStepType.ChoiceShowDelay);
                    storyManager.Step.timer.Reset(postSystemCommDisappearDelay);
                }
            }
            else
            {
                storyManager.NewStep(StoryStepType.StepForward);
                storyManager.Step.timer.Reset(postSystemCommDisappearDelay);
            }
        }
        else if (storyManager.Step.type == StoryStepType.SystemCommDisappearAndRewind)
        {
            // A system message that ends in a rewind moves on to RewindHackTime after the usual
            // post-message delay.
            storyManager.NewStep(StoryStepType.RewindHackTime);
            storyManager.Step.timer.Reset(postSystemCommDisappearDelay);
        }
        else if (storyManager.Step.type == StoryStepType.SystemCommDisappearStepForward)
        {
            // After a channel message, the story always steps forward after
            // postSystemCommDisappearDelay.
            storyManager.NewStep(StoryStepType.StepForward);
            storyManager.Step.timer.Reset(postSystemCommDisappearDelay);
        }

        else if (storyManager.Step.type == StoryStepType.TimerChoiceWaitForInput)
        {

            // A timer that has fired in the save ends the wait. Otherwise, one silent key request
            // can be sent. This needs cloud and free-to-play support, remaining time strictly
            // between the MIN and MAX balance values, and no silent validation already run.
            if (Save.Active.TimerFired())
            {
                storyManager.NewStep(StoryStepType.TimerElapsed);
            }
            else if (FeatureSet.CloudAvailable() && FeatureSet.FreeToPlay() && Save.Active.GetTimerRemainingTime() > BalanceHardcoded.BALANCE_SILENT_KEY_REQUEST_ADVANCE_TIME_MIN && Save.Active.GetTimerRemainingTime() < BalanceHardcoded.BALANCE_SILENT_KEY_REQUEST_ADVANCE_TIME_MAX && storyManager.TimerSilentValidationExecuted() == false)
            {
                // The step is briefly switched to TimerValidatingSilent around the request. It is
                // then set straight back to TimerChoiceWaitForInput, so the wait for input goes
                // on. The node id is sent as the key name.
                storyManager.NewStep(StoryStepType.TimerValidatingSilent);
                App42_SimpleJSON.JSONClass silentRequest = new App42_SimpleJSON.JSONClass();
                silentRequest["keyName"] = storyManager.Step.node.id;
                App42.Instance.RunCustomCode(App42RequestType.TimeKeySilent, silentRequest);
                storyManager.NewStep(StoryStepType.TimerChoiceWaitForInput);
            }
        }

        else if (storyManager.Step.type == StoryStepType.TimerElapsed)
        {
            // This only moves the step on. The fetch itself happens when TimerFetchNextNode is
            // handled.
            storyManager.NewStep(StoryStepType.TimerFetchNextNode);
        }

        else if (storyManager.Step.type == StoryStepType.TimerFetchNextNode)
        {

            // The transmission returns to offset 0. currentCommTimerNotice is cleared before the
            // notice object is destroyed. Then the choices and the saved timer are removed.
            MoveTransmission(0, 2, Ease.OutCubic, 0);

            currentCommTimerNotice = null;

            DestroyTimerNotice();
            DestroyChoices();

            Save.Active.RemoveTimer();

            // TimerShowAnimationOptional1 is not handled in this method. It lasts
            // timingTimerFetchNextNode.
            storyManager.NewStep(StoryStepType.TimerShowAnimationOptional1);
            storyManager.Step.timer.Reset(timingTimerFetchNextNode);
        }

        else if (storyManager.Step.type == StoryStepType.TimerShowAnimationOptional2)
        {
            // For more than 30 units left, the fast-forward animation plays and the waiting event
            // is not stopped here. For 30 or less, the waiting sound is stopped directly.
            if (timeRemainingBeforeZerofying > 30.0f)
            {
                StartCoroutine(AnimateFastForward());
            }
            else
            {
                AudioManager.Instance.KillEvent("waiting");
            }
            storyManager.NewStep(StoryStepType.StepForward);
            storyManager.Step.timer.Reset(0.5f);
        }

        else if (storyManager.Step.type == StoryStepType.RewindChoiceShow)
        {
            // The choice lists are replaced rather than cleared. The rewind option is the only
            // entry in choiceList, and choiceTextManagerList stays empty.
            choiceList = new System.Collections.Generic.List<GameObject>();
            choiceTextManagerList = new System.Collections.Generic.List<ChoiceTextManager>();

            choiceSide = null;

            choiceParentHiddenTransform.gameObject.SetActive(true);

            GameObject tempChoice = null;
            tempChoice = Instantiate(choiceTrapezoidRewindPrefab[scaleIndex]);
            tempChoice.transform.SetParent(choiceParentHiddenTransform, false);
            tempChoice.GetComponent<ChoiceRewindManager>().Initialize("OnRewindClick");
            choiceList.Add(tempChoice);

            storyManager.NewStep(StoryStepType.RewindChoiceWaitForInput);
        }

        else if (storyManager.Step.type == StoryStepType.TimerChoiceShow)
        {

            // choiceList holds the fast-forward option at index 0 and the timer option text at
            // index 1. Neither is added to choiceTextManagerList.
            choiceList = new System.Collections.Generic.List<GameObject>();
            choiceTextManagerList = new System.Collections.Generic.List<ChoiceTextManager>();

            choiceSide = null;

            choiceParentHiddenTransform.gameObject.SetActive(true);

            GameObject tempChoice = null;
            tempChoice = Instantiate(choiceTrapezoidFastForwardPrefab[scaleIndex]);
            tempChoice.transform.SetParent(choiceParentHiddenTransform, false);
            tempChoice.GetComponent<ChoiceFastForwardManager>().Initialize("OnFastForwardClick");
            choiceList.Add(tempChoice);
            tempChoice = Instantiate(choiceSquaredTextPrefab[scaleIndex]);
            tempChoice.transform.SetParent(choiceParentHiddenTransform, false);
            tempChoice.GetComponent<ChoiceTextManager>().Initialize(storyManager.Step.GetTimerOptionTextLocalized(), "OnTimerOptionClick");
            choiceList.Add(tempChoice);

            storyManager.NewStep(StoryStepType.TimerChoiceWaitForInput);
        }

        else if (storyManager.Step.type == StoryStepType.ChoiceShow)
        {

            MoveTransmission(-transmissionOffsetOnChoiceEvents[scaleIndex], -1, Ease.OutCubic, 0);

            // CleanGC is invoked by name one second later, after the transmission has started
            // moving.
            Invoke("CleanGC", 1.0f);

            choiceList = new System.Collections.Generic.List<GameObject>();
            choiceTextManagerList = new System.Collections.Generic.List<ChoiceTextManager>();

            choiceParentTransform.gameObject.SetActive(true);

            GameObject tempChoice;

            CanvasGroup tempChoiceCg;

            bool executedFound = false;

            // A node with exactly one choice uses the large trapezoid prefabs.
            bool useLargeButton = storyManager.Step.node.choiceCount == 1;

            // The first choice uses a trapezoid prefab and the rest use squared ones. Each is
            // checked against the save with a key built from the node id and the choice index, and
            // a match picks the executed variant.
            for (int i = 0; i < storyManager.Step.node.choiceCount; i++)
            {
                tempChoice = null;

                if (i == 0)
                {
                    //Trapezoid
                    if (executedFound == false && Save.Active.ChoiceExecuted(storyManager.Step.node.id + i))
                    {
                        if (!useLargeButton)
                        {
                            tempChoice = Instantiate(choiceTrapezoidTextExecutedPrefab[scaleIndex]);
                        }
                        else
                        {
                            tempChoice = Instantiate(choiceTrapezoidLargeTextExecutedPrefab[scaleIndex]);
                        }
                    }
                    else
                    {
                        if (!useLargeButton)
                        {
                            tempChoice = Instantiate(choiceTrapezoidTextPrefab[scaleIndex]);
                        }
                        else
                        {
                            tempChoice = Instantiate(choiceTrapezoidLargeTextPrefab[scaleIndex]);
                        }
                    }
                }
                else
                {
                    //Squared
                    if (executedFound == false && Save.Active.ChoiceExecuted(storyManager.Step.node.id + i))
                    {
                        tempChoice = Instantiate(choiceSquaredTextExecutedPrefab[scaleIndex]);
                    }
                    else
                    {
                        tempChoice = Instantiate(choiceSquaredTextPrefab[scaleIndex]);
                    }
                }

                tempChoice.transform.SetParent(choiceParentTransform, false);
                // The handler name is built from the index, so choice 2 calls "OnChoice2Click".
                tempChoice.GetComponent<ChoiceTextManager>().Initialize(storyManager.Step.GetChoiceTextLocalized(i), "OnChoice" + i + "Click", footerSettingsButton);

                tempChoiceCg = tempChoice.GetComponent<CanvasGroup>();
                // Every choice prefab must carry a CanvasGroup, because the alpha is set without a
                // null check. Choices start invisible.
                tempChoiceCg.alpha = 0.0f;

                choiceList.Add(tempChoice);
                choiceTextManagerList.Add(tempChoice.GetComponent<ChoiceTextManager>());
            }

            //Prefab navigation (child->parent)
            if (choiceTextManagerList.Count == 1)
            {
                PrefabNavigationUpdate(null, null, choiceTextManagerList[0], null, null, null);
            }
            else if (choiceTextManagerList.Count == 2)
            {
                PrefabNavigationUpdate(null, null, choiceTextManagerList[0], choiceTextManagerList[1], null, null);
            }
            else if (choiceTextManagerList.Count == 3)
            {
                PrefabNavigationUpdate(null, null, choiceTextManagerList[0], choiceTextManagerList[1], choiceTextManagerList[2], null);
            }
            else
            {
                PrefabNavigationUpdate(null, null, choiceTextManagerList[0], choiceTextManagerList[1], choiceTextManagerList[2], choiceTextManagerList[3]);
            }

            // The first choice is made the object that EventSystemObjectSelectorManual selects
            // first. This needs at least one choice in choiceList.
            choiceList[0].AddComponent<EventSystemObjectSelectorManual>();
            choiceList[0].GetComponent<EventSystemObjectSelectorManual>().firstObjectToSelect = choiceList[0];
            choiceList[0].GetComponent<EventSystemObjectSelectorManual>().Enable();

            choiceSide = null;
            // A fresh side panel is created under the choice parent and starts transparent, like
            // the choices.
            choiceSide = Instantiate(choiceSidePrefab);
            choiceSide.transform.SetParent(choiceParentTransform, false);
            choiceSide.GetComponent<ChoiceSideManager>().Initialize();
            tempChoiceCg = choiceSide.GetComponent<CanvasGroup>();
            tempChoiceCg.alpha = 0.0f;

            // ChoicesAppear gets the same offset as the transmission move above.
            StartCoroutine(ChoicesAppear(-transmissionOffsetOnChoiceEvents[scaleIndex]));

            AudioManager.Instance.PlaySfx("transmission_choice_appear");

            storyManager.NewStep(StoryStepType.ChoiceWaitForInput);

            // The game is saved once the choices are built and the step is waiting for input.
            SaveManager.Instance.Save(true);
        }

        else if (storyManager.Step.type == StoryStepType.ChoiceCommShowPrelude)
        {

            // The transmission goes back to offset 0 after timingChoicesBlinkInterval, and
            // DestroyChoices runs with true. The reply comm follows after 1.6 seconds.
            MoveTransmission(0, 2, Ease.OutCubic, timingChoicesBlinkInterval);
            
            DestroyChoices(true);

            storyManager.NewStep(StoryStepType.ChoiceCommShowDelay);
            storyManager.Step.timer.Reset(1.6f);
        }

        else if (storyManager.Step.type == StoryStepType.ChoiceCommShow)
        {
            previousReplyWasComm = true;
            previousReplyWasCommChoice = true;

            tempCommInstance = Instantiate(commChoicePrefab[scaleIndex]);
            tempCommInstance.transform.SetParent(commParentTransformOurs, false);
            // The comm shows the text of the choice that storyManager recorded as the last one
            // picked.
            tempCommInstance.GetComponent<CommChoiceManager>().Initialize(storyManager.Step.GetChoiceTextLocalized(storyManager.GetLastChoiceIndex()), 0);

            // SaveCommToList returns the comm's CanvasGroup. It is set transparent so
            // MoveCommListDownDelayed can bring it in with the player comm spacing.
            CanvasGroup tempCg = SaveCommToList(tempCommInstance, false, false, false);
            if (null != tempCg)
            {
                tempCg.alpha = 0.0f;
            }

            StartCoroutine(MoveCommListDownDelayed(tempCommInstance, playerCommNameHeight[scaleIndex], playerCommVerticalSpacing[scaleIndex]));

            // The history entry stores the chosen index with an offset of 0, since the list is
            // moved by the delayed coroutine.
            AddNodeToHistory(storyManager.Step.node.id, 0, storyManager.GetLastChoiceIndex(), true);
            AddDiscoveredNode(storyManager.Step.node);

            AudioManager.Instance.PlaySfx("transmission_playercomm_appear");

            previousReplyWasForTheirs = true;

            storyManager.NewStep(StoryStepType.StepForward);
            storyManager.Step.timer.Reset(timingChoiceCommShowOnScreen);
        }

        else if (storyManager.Step.type == StoryStepType.TimerChoiceCommShow)
        {
            // The player's timer option is shown as their own comm. Unlike ChoiceCommShow, it adds
            // no history or discovered-node entry here, and it leads to BirthRepeat instead of
            // StepForward.
            previousReplyWasComm = true;
            previousReplyWasCommChoice = true;

            tempCommInstance = Instantiate(commChoicePrefab[scaleIndex]);
            tempCommInstance.transform.SetParent(commParentTransformOurs, false);
            tempCommInstance.GetComponent<CommChoiceManager>().Initialize(storyManager.Step.GetTimerOptionTextLocalized(), 0);
            AudioManager.Instance.PlaySfx("transmission_playercomm_appear");

            CanvasGroup tempCg = SaveCommToList(tempCommInstance, false, false, false);
            if (null != tempCg)
            {
                tempCg.alpha = 0.0f;
            }
            StartCoroutine(MoveCommListDownDelayed(tempCommInstance, playerCommNameHeight[scaleIndex], playerCommVerticalSpacing[scaleIndex]));

            previousReplyWasForTheirs = true;

            storyManager.NewStep(StoryStepType.BirthRepeat);
            storyManager.Step.timer.Reset(timingChoiceCommShowOnScreen);

            // The choices are destroyed only after the reply comm and next step are in place.
            DestroyChoices();
        }

        else if (storyManager.Step.type == StoryStepType.SampleImageAlarmShow || storyManager.Step.type == StoryStepType.SampleImageFullscreenShow)
        {
            // These two steps alternate with each other. AlarmShow waits until the notification is
            // inactive, then opens it with the sample image and switches to FullscreenShow.
            // FullscreenShow switches back once the notification closes. Neither branch leaves
            // this pair of steps.
            if (storyManager.Step.type == StoryStepType.SampleImageAlarmShow)
            {
                if (!alarmNotification.activeSelf)
                {
                    // Unity's bool conversion on the manager is false both for null and for a
                    // destroyed object.
                    if (sampleCommSystemManager)
                    {
                        sampleCommSystemManager.StopBlinkAnimation();
                        sampleCommSystemManager.DesaturateColor();
                    }
                    SampleImageViewManager.SetSampleImageId(storyManager.Step.node.sampleId);
                    alarmNotification.SetActive(true);
                    storyManager.NewStep(StoryStepType.SampleImageFullscreenShow);
                }
            }

            else if (storyManager.Step.type == StoryStepType.SampleImageFullscreenShow)
            {
                if (!alarmNotification.activeSelf)
                {
                    storyManager.NewStep(StoryStepType.SampleImageAlarmShow);
                }
            }
        }

        else if (storyManager.Step.type == StoryStepType.AlarmHide)
        {
            // Once the alarm is hidden, the story steps forward after the minimum time.
            storyManager.NewStep(StoryStepType.StepForward);
            storyManager.Step.timer.Reset(timingMinTime);
        }

        else if (storyManager.Step.type == StoryStepType.CommPreludeShow)
        {
            // The prelude fill follows the step timer's progress but is capped at 0.98, so the
            // slider never quite reaches full.
            preludeSlider.value = storyManager.Step.timer.GetLerp() * 0.98f;
        }

        else if (storyManager.Step.type == StoryStepType.CommNpcShow)
        {
            if (null != preludeCanvasGroup)
            {
                // The prelude fade is reversed to 0 over 0.25 seconds as the NPC comm replaces it.
                DOTween.To(() => { return preludeFadeAlpha; }, x => preludeFadeAlpha = x, 0.0f, 0.25f).SetEase(Ease.Linear);
            }

            previousReplyWasComm = true;

            //Prefab - left
            tempCommInstance = Instantiate(commNpcPrefab[scaleIndex]);
            tempCommInstance.transform.SetParent(commParentTransformTheirs, false);
            // The NPC comm is filled with the localized name and the text fetched with true, while
            // the timings below use the plain text length.
            tempCommInstance.GetComponent<CommNpcManager>().Initialize(storyManager.Step.GetNpcNameLocalized(storyManager.Step.node.npcType), storyManager.Step.GetNpcTextLocalized(true), (int)storyManager.Step.node.npcType, 0);

            // This is the same corruption rule as for system messages: cooldown reset to 3, and
            // the glitch only on High or Ultra quality.
            if (storyManager.Step.NpcTextLocalizedHasCorruptionIssues() && corruptionIssuesCooldown <= 0)
            {
                corruptionIssuesCooldown = 3;
                if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
                {
                    StartCoroutine(AnimateConnecting(Utils.RandFloat(0.15f, 0.5f)));
                }
            }

            //Save comm instance to list
            CanvasGroup tempCg = SaveCommToList(tempCommInstance, false, false, false);
            if (null != tempCg)
            {
                tempCg.alpha = 0.0f;
            }

            // The comm starts transparent and moves in through the delayed list move, using the
            // NPC name height and spacing.
            StartCoroutine(MoveCommListDownDelayed(tempCommInstance, npcCommNameHeight[scaleIndex], npcCommVerticalSpacing[scaleIndex]));

            AddNodeToHistory(storyManager.Step.node.id, 0, -1, true);
            AddDiscoveredNode(storyManager.Step.node);

            // The NPC arrival sound is skipped while the master alarm animation is running.
            if (masterAlarmInProgress == false)
            {
                AudioManager.Instance.PlaySfx("transmission_npccomm_appear");
            }

            if (storyManager.Step.node.choiceAvailable || storyManager.TimerSpawned())
            {
                // Before a choice, the delay uses the text length plus 5 and a 0.75 factor. For
                // example, 40 characters give 45 × speed multiplier × weight × 0.75 ×
                // ffCoefficient, passed through AdjustCommTiming.
                previousNpcCommLength = storyManager.Step.GetNpcTextLocalized().Length + 5;

                if (storyManager.TimerSpawned())
                {
                    storyManager.NewStep(StoryStepType.TimerChoiceShowDelay);
                    storyManager.Step.timer.Reset(AdjustCommTiming(previousNpcCommLength * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightCommShow * 0.75f * ffCoefficient));
                }
                else
                {
                    storyManager.NewStep(StoryStepType.ChoiceShowDelay);
                    storyManager.Step.timer.Reset(AdjustCommTiming(previousNpcCommLength * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightCommShow * 0.75f * ffCoefficient));
                }
            }
            else
            {
                // Without a choice, the delay uses the plain length, plus the start multiplier
                // while one is left. This branch reads timingMultiplierAtStartIndex but does not
                // advance it.
                storyManager.NewStep(StoryStepType.StepForward);

                if (timingMultiplierAtStartIndex < timingMultiplierCommNpcAtStart.Length)
                {
                    storyManager.Step.timer.Reset(AdjustCommTiming(storyManager.Step.GetNpcTextLocalized().Length * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightCommShow * timingMultiplierCommNpcAtStart[timingMultiplierAtStartIndex] * ffCoefficient));
                }
                else
                {
                    storyManager.Step.timer.Reset(AdjustCommTiming(storyManager.Step.GetNpcTextLocalized().Length * timingMultiplierCommNpc[SaveManager.textSpeedIndex] * timingWeightCommShow * ffCoefficient));
                }

                // Here previousNpcCommLength stores the length without the +5 used in the choice
                // case.
                previousNpcCommLength = storyManager.Step.GetNpcTextLocalized().Length;
            }
            // As in the prelude, any fast-forward factor applies to only this one delay.
            ffCoefficient = 1.0f;
        }

        else if (storyManager.Step.type == StoryStepType.RewindLoadSceneLoadingSatlink)
        {
            //Load loading_satlink

            storyManager.NewStep(StoryStepType.SignOff);

            //Other stuff
            DG.Tweening.DOTween.KillAll();
            // The step is set to SignOff and all tweens are killed above. Both timer systems are
            // then released before the loading scene replaces the current one.
            Timer.ReleaseAllTimers();
            TimerSystem.ReleaseAllTimers();
            UnityEngine.SceneManagement.SceneManager.LoadScene("SceneLoadingSatlink");
        }

        // The timer display is refreshed on every call, whatever step was handled.
        UpdateTimerVisualValue();

        // OnResetInitialization is called on any pass where onResetInitializationPerformed is
        // still false.
        if (false == onResetInitializationPerformed)
        {
            OnResetInitialization();
        }
    }
}

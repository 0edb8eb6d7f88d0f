/*
 * Runs the scrolling history of transmitted messages ("comms") and the choice buttons, timer
 * notices and game win/over notices around it, animating them with DOTween. A new comm object goes
 * through SaveCommToList, which resets commListMoveDownTimer and appends the object to commList,
 * commListRectTransformExt and, when it has one, commListCanvasGroup. MoveCommListDownDelayed then
 * waits for its laid-out height and calls MoveCommListDown, which shifts the older comms and
 * slides or fades in the newest one. UpdateScroll, UpdateCommAlpha and UpdateTransmissionOffset
 * read the shared transmissionOffsetOnStorylineEvents and the scroll content position to resize
 * the scroll area, fade or hide comms by height, and publish static offsets.
 * historyReconstructionInProgress and the previousReplyWas* flags choose between animated and
 * immediate changes, and MoveCommListDown clears the previousReplyWas* flags when it finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using E7.Introloop;
using System.Collections;
using BalanceStructures;

public partial class TransmissionViewManager : MonoBehaviour {
    // CLASS FUNCTIONS
    private void UpdateTimerVisualValue() {
        // Only the first timer notice is refreshed. Its value is the saved remaining time scaled
        // by the real-time coefficient for the current node's timer type, and the int cast
        // truncates toward zero. For example, 45.9 remaining with a coefficient of 2 gives 91.8,
        // which displays as 91.
        if (timerNoticeList.Count > 0) {
            timerNoticeList[0].GetComponent<CommTimerNoticeManager>().UpdateETA((int)(Save.Active.GetTimerRemainingTime() * StoryTimersBalance.Instance.GetTimerRealTimeCoefficient(storyManager.Step.node.timerType)));
        }
    }

    private void DelayAnimationComplete() {
        delayAnimation.gameObject.SetActive(false);
    }

    private void OnResetInitialization() {
        onResetInitializationPerformed = true;
    }

    private void DestroyChoices(bool _blinkAnimation = false) {
        // The offset comes from a per-scale array indexed by scaleIndex. The coroutine runs on, so
        // the choices still exist when this method returns. They are destroyed about one second
        // later, plus the blink pause when one is requested.
        StartCoroutine(ChoiceDisappear(transmissionOffsetOnChoiceEvents[scaleIndex], _blinkAnimation));
    }

    private void DestroyTimerNotice() {
        // Starts the slide-and-fade of the timer notices. They are destroyed only after the
        // coroutine's 1.25 s wait.
        StartCoroutine(TimerNoticeDisappear(transmissionOffsetOnTimerEvent[scaleIndex]));
    }

    private void DestroyGameWinOverNotice() {
        // Same pattern as DestroyTimerNotice, using the game-over offset array and the game
        // win/over notice list.
        StartCoroutine(GameWinOverNoticeDisappear(transmissionOffsetOnGameOverEvent[scaleIndex]));
    }

    private void UpdateScroll() {
        // With no comms there is no oldest comm to measure, so the scroll state and the content
        // size are left unchanged.
        if (commListRectTransformExt.Count == 0) { return; }
        // Picks the oldest comm that still counts as history. If historySize were 20 and 23 comms
        // were held, index 23 - 20 = 3 would be used; otherwise index 0 is used.
        if (commListRectTransformExt.Count > BalanceHardcoded.historySize) {
            rectTransformOfOldestComm = commListRectTransformExt[commListRectTransformExt.Count - BalanceHardcoded.historySize];
        }
        else {
            rectTransformOfOldestComm = commListRectTransformExt[0];
        }

        // The scroll view is shown only once the oldest comm's Initial.y + Offset1.y is at least
        // 0. Below that it is hidden.
        if (rectTransformOfOldestComm.Offset1.y + rectTransformOfOldestComm.Initial.y >= 0f) {
            scroll.gameObject.SetActive(true);
        }
        else {
            scroll.gameObject.SetActive(false);
        }

        // WORKAROUND TO UPDATE THE SCROLL VIEW
        scroll.movementType = ScrollRect.MovementType.Elastic;

        // Content height is transmissionHeight plus the oldest comm's vertical position plus the
        // current storyline offset. For example, a height of 1000, a comm position of 300 and an
        // offset of 50 give 1350. The width stays at transmissionWidth.
        scrollContentRect.sizeDelta = new Vector2(transmissionWidth, transmissionHeight + rectTransformOfOldestComm.Offset1.y + rectTransformOfOldestComm.Initial.y + transmissionOffsetOnStorylineEvents);
    }

    /// <summary>
    /// Walks from the newest comm to the oldest, activating and fading each one by its on-screen
    /// height. The newest comm is skipped for alpha changes until commListMoveDownTimer fires,
    /// which happens 1.1 s after PreMoveCommListDown, so its fade-in tween in MoveCommListDown is
    /// not overwritten. A comm whose extension is not yet initialized is never given a new alpha.
    /// </summary>
    private void UpdateCommAlpha() {
        bool tempApplyAnimation = true;
        for (int i = commList.Count - 1; i >= 0; i--) {
            if (i == commList.Count - 1) {
                if (!commListMoveDownTimer.Fired()) {
                    tempApplyAnimation = false;
                }
                else {
                    tempApplyAnimation = true;
                }
                
            }
            else {
                tempApplyAnimation = true;
            }
            if (commListRectTransformExt[i].IsInitialized() == false) {
                tempApplyAnimation = false;
            }
            // The on-screen height sums the same parts that UpdateTransmissionOffset publishes as
            // Offset2 and Offset3, plus the comm's own Initial and Offset1.
            float tempSourceY = commListRectTransformExt[i].Initial.y + commListRectTransformExt[i].Offset1.y + transmissionOffsetOnStorylineEvents + scrollContentRect.anchoredPosition.y;
            // Comms outside the open range between -964 and 192 are deactivated. A comm is
            // reactivated whenever it comes back inside that range.
            if (tempSourceY < 192f && tempSourceY > -964f) {
                commList[i].SetActive(true);
                CanvasGroup tempCanvasGroup = commListCanvasGroup[i];

                if (tempCanvasGroup != null) {
                    if (tempApplyAnimation) {
                        // Starts from full opacity. The top and bottom bands below may lower it;
                        // heights between -570 and -148 stay at 1.
                        tempCanvasGroup.alpha = 1f;
                    }
                    if (tempSourceY >= -148f) {
                        // In the top band, alpha is |min(y + commAlphaTopFadeYAdd, 0)| /
                        // commAlphaFadeLengthTop, clamped to 0..1, plus 0.5 and capped at 1. It
                        // therefore never drops below 0.5. For example, y = 50, an add of -100 and
                        // a length of 200 give 50/200 = 0.25, and 0.25 + 0.5 = 0.75.
                        float tempAlphaY = tempSourceY + commAlphaTopFadeYAdd;
                        if (tempAlphaY > 0f) tempAlphaY = 0f;

                        if (tempApplyAnimation) {
                            tempCanvasGroup.alpha = Mathf.Pow(Mathf.Clamp01(Mathf.Abs(tempAlphaY) / commAlphaFadeLengthTop), 1f);
                            tempCanvasGroup.alpha += 0.5f;
                            if (tempCanvasGroup.alpha > 1f) tempCanvasGroup.alpha = 1f;
                        }
                    }
                    else if (tempSourceY <= -570f) {
                        // In the bottom band, the distance below -570 plus commAlphaBottomFadeYAdd
                        // is divided by commAlphaFadeLengthBottom, clamped, and inverted, then 0.4
                        // is added with a cap of 1, so the floor is 0.4. For example, y = -670, an
                        // add of 0 and a length of 200 give 1 - 0.5 + 0.4 = 0.9.
                        float tempAlphaY = (-570f - tempSourceY) + commAlphaBottomFadeYAdd;
                        if (tempApplyAnimation) {
                            tempCanvasGroup.alpha = Mathf.Pow(1f - Mathf.Clamp01(tempAlphaY / commAlphaFadeLengthBottom), 1f);
                            tempCanvasGroup.alpha += 0.4f;
                            if (tempCanvasGroup.alpha > 1f) tempCanvasGroup.alpha = 1f;
                        }
                    }
                }
            }
            else {
                commList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Records a newly spawned comm object and returns its CanvasGroup at alpha 0 so the caller can
    /// fade it in. Outside history reconstruction, timer and game win/over notices go into their
    /// own lists instead of the history, and null is returned for them. Null is also returned when
    /// the object has no CanvasGroup. During reconstruction the notice flags are ignored and every
    /// object joins the history.
    /// </summary>
    private CanvasGroup SaveCommToList(GameObject newCommObject, bool isSystemComm, bool isTimerComm, bool isGameWinOverComm) {
        // Restarts the 1.1 s timer that holds back UpdateCommAlpha's handling of the newest comm.
        PreMoveCommListDown();

        if (historyReconstructionInProgress == false) {
            // lastSystemComm points at a comm only while the most recently saved comm is a system
            // comm. Any other comm clears it.
            if (isSystemComm) {
                lastSystemComm = newCommObject;
            }
            else {
                lastSystemComm = null;
            }
        }

        if (historyReconstructionInProgress == false && isTimerComm) {
            timerNoticeList.Add(newCommObject);
            return null;
        }

        if (historyReconstructionInProgress == false && isGameWinOverComm) {
            gameWinOverNoticeList.Add(newCommObject);
            return null;
        }

        commList.Add(newCommObject);
        commListRectTransformExt.Add(newCommObject.GetComponent<RectTransformAnchoredPosExt>());

        CanvasGroup tempReturnObject = newCommObject.GetComponent<CanvasGroup>();
        if (tempReturnObject != null) {
            tempReturnObject.alpha = 0f;
            commListCanvasGroup.Add(tempReturnObject);
        }
        else {
            Utils.LogRed("tempCommCanvasGroupInstance is null!", true);
        }

        // At most one oldest entry is dropped per call. Its running tweens are killed before the
        // object is destroyed, and the entry is removed from every list so the indexes stay
        // matched.
        if (commList.Count > BalanceHardcoded.historySize) {
            commListCanvasGroup[0].DOKill(false);
            commListCanvasGroup.RemoveAt(0);
            commListRectTransformExt.RemoveAt(0);
            Destroy(commList[0]);
            commList.RemoveAt(0);
        }

        return tempReturnObject;
    }

    /// <summary>
    /// A freshly instantiated comm may not be laid out yet, so this waits frame by frame, for up to
    /// 1000 frames, for a positive height. The height is then the laid-out size plus the name
    /// height and the spacing; for example, 120 + 30 + 16 = 166. If no height ever appears, 0 is
    /// used. The negated value goes to MoveCommListDown, which negates it again, so older comms
    /// move up by 166 in Offset1.y. AddPendingNodeToHistory receives the same value.
    /// </summary>
    IEnumerator MoveCommListDownDelayed(GameObject _sourceRectTransformObject, float _nameHeight, float _verticalSpacing) {
        float commHeight = 0f;
        RectTransform tempRectTransform = _sourceRectTransformObject.GetComponent<RectTransform>();
        for (int i = 0; i < 1000; ++i) {
            if (tempRectTransform.sizeDelta.y > 0.01f) {
                commHeight = tempRectTransform.sizeDelta.y + _nameHeight + _verticalSpacing;
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        MoveCommListDown(-commHeight);
        AddPendingNodeToHistory(-commHeight);
    }

    /// <summary>
    /// Waits two end-of-frame points before animating. The loop starts at -1 so that choiceSide,
    /// when present, is animated alongside the choices. Each element jumps by -_offset and then
    /// tweens back to its place over 0.4 s with pixel snapping, while its alpha tweens to 1 over
    /// 0.8 s.
    /// </summary>
    IEnumerator ChoicesAppear(float _offset) {
        if (choiceList.Count > 0) {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            for (int i = -1; i < choiceList.Count; i++) {
                // RECT TRANSFORM TWEEN
                RectTransform tempRectTransform = null;
                CanvasGroup tempCanvasGroup = null;
                
                if (null != choiceSide && i == -1) {
                    tempRectTransform = choiceSide.GetComponent<RectTransform>();
                }
                else if (i >= 0) {
                    tempRectTransform = choiceList[i].GetComponent<RectTransform>();
                }

                if (null != tempRectTransform) {
                    tempRectTransform.anchoredPosition += new Vector2(0f, -_offset);
                    tempRectTransform.DOAnchorPos(tempRectTransform.anchoredPosition + new Vector2(0f, _offset), 0.4f, true).SetEase(Ease.OutCubic);
                }

                // CANVAS GROUP ALPHA TWEEN
                if (null != choiceSide && i == -1) {
                    tempCanvasGroup = choiceSide.GetComponent<CanvasGroup>();
                }
                else if (i >= 0) {
                    tempCanvasGroup = choiceList[i].GetComponent<CanvasGroup>();
                }

                if (null != tempCanvasGroup) {
                    DOTween.To(() => tempCanvasGroup.alpha, x => tempCanvasGroup.alpha = x, 1f, 0.8f)
                        .SetEase(Ease.OutCubic);
                }
            }
        }
    }

    /// <summary>
    /// Blocks panel input for the whole dismissal, including when there are no choices. Input is
    /// re-enabled only at the end, after the choice parents are hidden.
    /// </summary>
    IEnumerator ChoiceDisappear(float _offset, bool _blinkAnimation) {
        
        panelCanvasGroup.interactable = false;

        if (choiceList.Count > 0) {
            for (int i = 0; i < choiceList.Count; i++) {
                ChoiceTextManager tempTextManager = choiceList[i].GetComponent<ChoiceTextManager>();
                if (tempTextManager != null) {
                    tempTextManager.Deactivate();
                }
            }

            // Only the upper bound of selectedChoiceIndex is checked here. The two waits add up to
            // timingChoicesBlinkInterval, with the three-blink animation starting 0.09 s into it.
            if (_blinkAnimation == true && (selectedChoiceIndex <= (choiceList.Count - 1)) ) {
                yield return new WaitForSeconds(0.09f);

                ChoiceTextManager tempTextManager = choiceList[selectedChoiceIndex].GetComponent<ChoiceTextManager>();
                if (tempTextManager != null) {
                    tempTextManager.BlinkAnimation(3);
                }
                
                yield return new WaitForSeconds(timingChoicesBlinkInterval - 0.09f);
            }

            List<RectTransform> tempRectList = new List<RectTransform>();
            List<CanvasGroup> tempCanvasGroupList = new List<CanvasGroup>();
            
            for (int i = -1; i < choiceList.Count; i++) {
                // RECT TRANSFORM TWEEN
                RectTransform tempRectTransform = null;
                CanvasGroup tempCanvasGroup = null;

                if (null != choiceSide && i == -1) {
                    tempRectTransform = choiceSide.GetComponent<RectTransform>();
                }
                else if (i >= 0) {
                    tempRectTransform = choiceList[i].GetComponent<RectTransform>();
                }

                if (null != tempRectTransform) {
                    // Every element, including choiceSide, slides by +_offset over 0.7 s, and its
                    // alpha fades to 0 over timingChoicesBlinkInterval. The RectTransforms and
                    // CanvasGroups are collected so their tweens can be killed before the objects
                    // are destroyed.
                    tempRectTransform.DOAnchorPos(tempRectTransform.anchoredPosition + new Vector2(0f, _offset), 0.7f, true).SetEase(Ease.OutCubic);
                    tempRectList.Add(tempRectTransform);
                }

                // CANVAS GROUP ALPHA TWEEN
                if (null != choiceSide && i == -1) {
                    tempCanvasGroup = choiceSide.GetComponent<CanvasGroup>();
                }
                else if (i >= 0) {
                    tempCanvasGroup = choiceList[i].GetComponent<CanvasGroup>();
                }

                if (null != tempCanvasGroup) {
                    DOTween.To(() => tempCanvasGroup.alpha, x => tempCanvasGroup.alpha = x, 0f, timingChoicesBlinkInterval)
                        .SetEase(Ease.OutCubic);
                    tempCanvasGroupList.Add(tempCanvasGroup);
                }
            }

            // After one second the tweens are killed without completing. If the fade is longer
            // than that, the objects are destroyed at whatever alpha they have reached.
            yield return new WaitForSeconds(1f);

            for (int i = 0; i < tempRectList.Count; i++) {
                tempRectList[i].DOKill(false);
            }

            for (int i = 0; i < tempCanvasGroupList.Count; i++) {
                tempCanvasGroupList[i].DOKill(false);
            }

            // destroy
            for (int i = 0; i < choiceList.Count; i++) {
                Destroy(choiceList[i]);
            }

            if (null != choiceSide) {
                Destroy(choiceSide);
                choiceSide = null;
            }

            choiceList.Clear();
            // choiceTextManagerList is cleared together with choiceList so the two stay the same
            // length.
            choiceTextManagerList.Clear();

            tempCanvasGroupList.Clear();
            tempRectList.Clear();
        }

        choiceParentTransform.gameObject.SetActive(false);
        choiceParentHiddenTransform.gameObject.SetActive(false);
        
        panelCanvasGroup.interactable = true;
    }

    /// <summary>
    /// Animates only the first timer notice. It jumps by -_offset and tweens back over 1.25 s while
    /// fading to 1 over 0.8 s, after a two-frame wait.
    /// </summary>
    IEnumerator TimerNoticeAppear(float _offset) {
        if (timerNoticeList.Count > 0) {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            RectTransform tempRectTransform = timerNoticeList[0].GetComponent<RectTransform>();
            tempRectTransform.anchoredPosition += new Vector2(0f, -_offset);
            tempRectTransform.DOAnchorPos(tempRectTransform.anchoredPosition + new Vector2(0f, _offset), 1.25f, true).SetEase(Ease.OutCubic);

            CanvasGroup tempCanvasGroup = timerNoticeList[0].GetComponent<CanvasGroup>();
            DOTween.To(() => tempCanvasGroup.alpha, x => tempCanvasGroup.alpha = x, 1f, 0.8f)
                .SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// Only the first notice is animated, but after the 1.25 s wait every notice in the list is
    /// destroyed and the list is cleared.
    /// </summary>
    IEnumerator TimerNoticeDisappear(float _offset) {
        if (timerNoticeList.Count > 0) {
            RectTransform tempRectTransform = timerNoticeList[0].GetComponent<RectTransform>();
            tempRectTransform.DOAnchorPos(tempRectTransform.anchoredPosition + new Vector2(0f, _offset), 1.25f, true).SetEase(Ease.OutCubic);

            CanvasGroup tempCanvasGroup = timerNoticeList[0].GetComponent<CanvasGroup>();
            DOTween.To(() => tempCanvasGroup.alpha, x => tempCanvasGroup.alpha = x, 0f, 0.8f)
                .SetEase(Ease.OutCubic);

            yield return new WaitForSeconds(1.25f);

            tempRectTransform.DOKill(false);
            tempCanvasGroup.DOKill(false);

            for (int i = 0; i < timerNoticeList.Count; i++) {
                Destroy(timerNoticeList[i]);
            }
            timerNoticeList.Clear();
        }
    }

    /// <summary>
    /// Same sequence as TimerNoticeDisappear, applied to gameWinOverNoticeList.
    /// </summary>
    IEnumerator GameWinOverNoticeDisappear(float _offset) {
        if (gameWinOverNoticeList.Count > 0) {
            RectTransform tempRectTransform = gameWinOverNoticeList[0].GetComponent<RectTransform>();
            tempRectTransform.DOAnchorPos(tempRectTransform.anchoredPosition + new Vector2(0f, _offset), 1.25f, true).SetEase(Ease.OutCubic);

            CanvasGroup tempCanvasGroup = gameWinOverNoticeList[0].GetComponent<CanvasGroup>();
            DOTween.To(() => tempCanvasGroup.alpha, x => tempCanvasGroup.alpha = x, 0f, 0.8f)
                .SetEase(Ease.OutCubic);

            yield return new WaitForSeconds(1.25f);

            tempRectTransform.DOKill(false);
            tempCanvasGroup.DOKill(false);

            for (int i = 0; i < gameWinOverNoticeList.Count; i++) {
                Destroy(gameWinOverNoticeList[i]);
            }
            gameWinOverNoticeList.Clear();
        }
    }

    private void PreMoveCommListDown() {
        commListMoveDownTimer.Reset(1.1f);
    }

    /// <summary>
    /// Outside reconstruction, when the previous reply was a system comm, the second-newest comm is
    /// taken to be that system comm. Its blinking is stopped and its color desaturated.
    /// </summary>
    private void MoveCommListDown(float _offset) {
        if (historyReconstructionInProgress == false && previousReplyWasSystem == true) {
            tempCommSystemManager = commList[commList.Count - 2].GetComponent<CommSystemManager>();
            if (tempCommSystemManager) {
                tempCommSystemManager.StopBlinkAnimation();
                tempCommSystemManager.DesaturateColor();
            }
            else {
                Utils.LogRed("Critical - MoveCommListDown() - tempCommSystemManager - null!", true);
            }
        }

        for (int i = commList.Count - 1; i >= 0; --i) {
            CanvasGroup tempCanvasGroup = commListCanvasGroup[i];
            // Every comm's alpha and offset tweens are forced to their end values first. This
            // makes the offsets added below start from final positions rather than from mid-tween
            // positions.
            tempCanvasGroup.DOComplete(false);

            RectTransformAnchoredPosExt tempRectTransformExt = commListRectTransformExt[i];
            tempRectTransformExt.DOCompleteOffset1();

            if (i == (commList.Count - 1)) {
                if (historyReconstructionInProgress == false) {
                    if (previousReplyWasComm) {
                        if (null != tempCanvasGroup) {
                            // The newest live comm after a comm reply fades from 0 to 1 over 0.75
                            // s, starting after 1/6 s. Any other newest live comm simply tweens
                            // from its current alpha to 1 over 1 s.
                            tempCanvasGroup.alpha = 0f;
                            DOTween.To(
                                () => tempCanvasGroup.alpha,
                                x => tempCanvasGroup.alpha = x,
                                1f,
                                0.75f
                            )
                            .SetEase(Ease.OutQuad)
                            .SetDelay(0.16666667f);
                        }

                        if (previousReplyWasCommChoice) {
                            if (tempRectTransformExt.IsInitialized() == false) {
                                // The comm is reparented to the history container without keeping
                                // world position, and then initialized. This happens at most once,
                                // because later moves see IsInitialized true.
                                commList[i].transform.SetParent(commParentTransformHistory, false);
                                tempRectTransformExt.Initialize();
                            }

                            // A choice reply starts 32 units to the right and slides left into
                            // place. Other comm replies start shifted by commAlphaBottomFadeYAdd
                            // on x and slide back by the same amount. Both slides use the same
                            // delay as the fade.
                            tempRectTransformExt.Offset1 -= new Vector2(-32f, 0f);
                            tempRectTransformExt.SetOffset1Tween(
                                    DOTween.To(
                                            () => tempRectTransformExt.Offset1,
                                            x => tempRectTransformExt.Offset1 = x,
                                            tempRectTransformExt.Offset1 + new Vector2(-32f, 0f),
                                            0.75f
                                        )
                                        .SetEase(Ease.OutCubic)
                                        .SetDelay(0.16666667f)
                                );
                        }
                        else {
                            if (tempRectTransformExt.IsInitialized() == false) {
                                commList[i].transform.SetParent(commParentTransformHistory, false);
                                tempRectTransformExt.Initialize();
                            }

                            tempRectTransformExt.Offset1 -= new Vector2(commAlphaBottomFadeYAdd, 0f);
                            tempRectTransformExt.SetOffset1Tween(
                                    DOTween.To(
                                            () => tempRectTransformExt.Offset1,
                                            x => tempRectTransformExt.Offset1 = x,
                                            tempRectTransformExt.Offset1 + new Vector2(commAlphaBottomFadeYAdd, 0f),
                                            0.75f
                                        )
                                        .SetEase(Ease.OutCubic)
                                        .SetDelay(0.16666667f)
                                );
                        }
                    }
                    else {
                        if (null != tempCanvasGroup) {
                            DOTween.To(
                                () => tempCanvasGroup.alpha,
                                x => tempCanvasGroup.alpha = x,
                                1f,
                                1f
                            )
                            .SetEase(Ease.OutQuad);
                        }
                    }
                }
                else {
                    tempCanvasGroup.alpha = 1f;
                    if (tempRectTransformExt.IsInitialized() == false) {
                        commList[i].transform.SetParent(commParentTransformHistory, false);
                        tempRectTransformExt.Initialize();
                    }
                }
            }
            else {
                if (tempRectTransformExt.IsInitialized() == false) {
                    commList[i].transform.SetParent(commParentTransformHistory, false);
                    tempRectTransformExt.Initialize();
                }

                if (historyReconstructionInProgress == false) {
                    // Older comms whose height is still below commSystemHorizontalHideOffset tween
                    // upward over 1 s. Comms at or above it jump straight to their new position at
                    // full alpha, as all older comms do during reconstruction.
                    if ((tempRectTransformExt.Offset1.y + tempRectTransformExt.Initial.y) < commSystemHorizontalHideOffset) {
                        tempRectTransformExt.SetOffset1Tween(
                                DOTween.To(
                                        () => tempRectTransformExt.Offset1,
                                        x => tempRectTransformExt.Offset1 = x,
                                        tempRectTransformExt.Offset1 + new Vector2(0f, -_offset),
                                        1f
                                    )
                                    .SetEase(Ease.OutCubic)
                        );
                    }
                    else {
                        tempRectTransformExt.Offset1 += new Vector2(0f, -_offset);
                        tempCanvasGroup.alpha = 1f;
                    }
                }
                else {
                    tempRectTransformExt.Offset1 += new Vector2(0f, -_offset);
                    tempCanvasGroup.alpha = 1f;
                }
            }
        }
        // The reply flags are reset so that the next comm's animation depends only on flags set
        // after this call.
        previousReplyWasForTheirs = false;
        previousReplyWasSystem = false;
        previousReplyWasComm = false;
        previousReplyWasCommChoice = false;
    }

    /// <summary>
    /// Tweens the shared transmissionOffsetOnStorylineEvents to the absolute value _offset, not by
    /// it. The tween lasts 1 s unless _timeOverride is 0 or more. When the previous reply was a
    /// system comm, the newest comm is initialized and stops blinking. The flag and lastSystemComm
    /// are cleared only when the comm has a CommSystemManager.
    /// </summary>
    private void MoveTransmission(float _offset, float _timeOverride = -1f, Ease _ease = Ease.OutCubic, float _delay = 0f) {
        if (historyReconstructionInProgress == false && previousReplyWasSystem == true) {
            tempCommSystemManager = commList[commList.Count - 1].GetComponent<CommSystemManager>();

            RectTransformAnchoredPosExt tempRectTransformExt = commListRectTransformExt[commList.Count - 1];

            
            if (tempRectTransformExt.IsInitialized() == false) {
                commList[commList.Count - 1].transform.SetParent(commParentTransformHistory, false);
                tempRectTransformExt.Initialize();
            }

            if (tempCommSystemManager) {
                tempCommSystemManager.StopBlinkAnimation();
                tempCommSystemManager.DesaturateColor();
                previousReplyWasSystem = false;
                lastSystemComm = null;
            }
            else {
                Utils.LogRed("Critical - MoveTransmission() - tempCommSystemManager - null!", true);
            }
        }
        float tempDuration = 1f;
        if (_timeOverride >= 0f) tempDuration = _timeOverride;

        DOTween.To(
            () => transmissionOffsetOnStorylineEvents,
            x => transmissionOffsetOnStorylineEvents = x,
            _offset,
            tempDuration
        )
        .SetEase(_ease).SetDelay(_delay);
    }

    

    /// <summary>
    /// Places every transmission panel at the storyline offset plus the scroll content position.
    /// Both parts are then published as static offsets shared by all RectTransformAnchoredPosExt
    /// instances. When the two lists differ in length, the static offsets keep their previous
    /// values.
    /// </summary>
    private void UpdateTransmissionOffset() {
        for (int i = 0; i < transmissionPanels.Count; i++) {
            transmissionPanels[i].anchoredPosition = new Vector2(0f, transmissionOffsetOnStorylineEvents + scrollContentRect.anchoredPosition.y);
        }

        if (commListRectTransformExt.Count != commList.Count) {
            Utils.LogRed("Critical error - commListRectTransformExt.Count != commList.Count.", true);
        }
        else {
            RectTransformAnchoredPosExt.Offset2 = new Vector2(0f, transmissionOffsetOnStorylineEvents);
            RectTransformAnchoredPosExt.Offset3 = new Vector2(0f, scrollContentRect.anchoredPosition.y);
        }
    }

    // ON BUTTON CLICK FUNCTIONS
    public void OnStatusUpdateButtonClick() {
    }
    
    /// <summary>
    /// Tweens the storyline offset back to 0 over 2 s, dismisses the game win/over notice and
    /// clears its reference, removes the choices without the blink, and then starts AnimateRewind.
    /// </summary>
    private void OnRewindConfirm() {
        if (RewindAdapter.instantRewind == true) {
            MoveTransmission(0f, 2f);
        }
        else {
            MoveTransmission(0f, 2f);
        }

        DestroyGameWinOverNotice();
        currentCommGameOver = null;

        DestroyChoices(false);

        StartCoroutine(AnimateRewind());
    }

    private void ActivateCommonViewCamera(bool _value) {
    }

}

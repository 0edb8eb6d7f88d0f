/*
 * Tracks story progress as a list of StoryStep objects whose last entry is the current step.
 * StepForward and FindNode pick a node from a parent's siblings or the tree's head, clearing the
 * history and releasing its timers when asked to, while NewStep appends further steps on the same
 * node with a new type. Each Update call turns a timed step into its successor once that step's
 * timer fires, and the StepForward type moves on to the sibling picked by the latest executed
 * choice. The query methods scan this history, so their answers reset whenever it is cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Story
{
    /// <summary>
    /// Newest step is at the end; 100 is only a starting capacity and the list grows past it.
    /// </summary>
    private List<StoryStep> steps = new List<StoryStep>(100);

    /// <summary>
    /// Returns the newest step, or null before the first StepForward or FindNode; values assigned
    /// through the setter are ignored.
    /// </summary>
    public StoryStep Step
    {
        get
        {
            if (steps.Count > 0)
                return steps[steps.Count - 1];
            return null;
        }
        set { }
    }

    /// <summary>
    /// Null with fewer than two steps; after a StepForward that keeps history, this is the last
    /// step on the previous node.
    /// </summary>
    public StoryStep PrevStep
    {
        get
        {
            if (steps.Count <= 1)
                return null;
            return steps[steps.Count - 2];
        }
        set { }
    }

    /// <summary>
    /// Moves to next nod using a made choice. Final lock.
    /// </summary>
    /// <param name="_parent">Parent.</param>
    /// <param name="_siblingId">Sibling identifier.</param>
    /// <param name="_clearStepsHistory">If set to <c>true</c> _clear steps history.</param>
    public StoryStep StepForward(StoryNode _parent, string _siblingId, bool _clearStepsHistory = false)
    {
        StoryStep step = new StoryStep();

        if (_siblingId.Length == 0)
        {
            step.node = StoryTree.Instance.GetHeadNode();
        }
        else
        {
            if (_parent == null)
                step.node = StoryTree.Instance.FindNode(_parent, _siblingId);
            else
            {
                // The loop does not stop at a match, so if two siblings share an id the later slot
                // wins; ids are compared exactly, including case.
                for (int siblingIndex=0; siblingIndex<_parent.siblingsCount; siblingIndex++)
                {
                    if (_parent.siblings[siblingIndex].id.Equals(_siblingId))
                    {
                        step.node = _parent.siblings[siblingIndex];
                    }
                }
            }
        }

        // When nothing matched, the head node is used so the step never keeps a null node here.
        if (step.node == null)
        {
            Utils.LogRed ("StepForward() did not find the requested node. Choosing parent.", true);
            step.node = StoryTree.Instance.GetHeadNode();
        }

        // Each old step hands its timer to Timer.ReleaseTimer through CleanMem before the list is
        // emptied; with false, old steps stay reachable through PrevStep and the history scans.
        if (_clearStepsHistory == true)
        {
            for (int stepIndex = 0; stepIndex < steps.Count; stepIndex++)
                steps[stepIndex].CleanMem();

            steps.Clear();
        }

        // The step is appended before its node's conditions are checked; if they fail, the
        // recursive call into slot 0 of this node's siblings clears history, dropping this step,
        // and repeats until some node passes.
        steps.Add(step);

        // Check the if conditions of the node
        if (Save.Active.IfCondition(step.node.ifCondition) == true && Save.Active.NotIfCondition(step.node.notIfCondition) == true)
        {
            // Add the flags
            Save.Active.AddFlags(step.node.flags);

            // Flags are added only after both condition checks pass, and the step just appended is
            // returned.
            return this.Step;
        }
        else // If no, go to the next legit sibling
            return StepForward(step.node, step.node.siblings[0].id, true);
    }

    /// <summary>
    /// Only moves pointer to a new node, doesn't add new steps (used for reverting the story). Not final lock.
    /// </summary>
    /// <param name="_parent">Parent.</param>
    /// <param name="_siblingId">Sibling identifier.</param>
    public StoryStep FindNode(StoryNode _parent, string _siblingId)
    {
        // Same sibling lookup as StepForward, but with no head-node fallback, so an unmatched id
        // leaves the step's node null.
        StoryStep step = new StoryStep();

        if (_siblingId.Length == 0)
        {
            step.node = StoryTree.Instance.GetHeadNode();
        }
        else
        {
            if (_parent == null)
                step.node = StoryTree.Instance.FindNode(_parent, _siblingId);
            else
            {
                for (int siblingIndex = 0; siblingIndex < _parent.siblingsCount; siblingIndex++)
                {
                    if (_parent.siblings[siblingIndex].id.Equals(_siblingId))
                    {
                        step.node = _parent.siblings[siblingIndex];
                    }
                }
            }
        }

        // History is always cleared here, and no conditions are checked and no flags added, so
        // nothing is called on Save.Active.
        for (int stepIndex = 0; stepIndex < steps.Count; stepIndex++)
            steps[stepIndex].CleanMem();

        steps.Clear();

        steps.Add(step);

        return this.Step;
    }

    public bool NodeExists(string _siblingId)
    {
        return (StoryTree.Instance.FindNode(null, _siblingId) != null);
    }

    /// <summary>
    /// A current step must exist, since the new step copies Step.node; it gets a fresh timer and
    /// becomes the current step.
    /// </summary>
    public StoryStep NewStep(StoryStepType _type)
    {
        StoryStep step = new StoryStep();
        step.node = Step.node;
        step.type = _type;
        steps.Add(step);

        return step;
    }

    /// <summary>
    /// Story state machine.
    /// </summary>
    public void Update()
    {
        if (steps.Count == 0)
            return;

        // Each branch waits for the current step's timer to report Fired and then appends the
        // successor type; types with no branch here are never advanced by Update.
        if (Step.type == StoryStepType.StepForward)
        {
            if (Step.timer.Fired())
            {
                // Follows the sibling at the latest executed choice's index, 0 if none; e.g. after
                // ChoiceExecuted2 it takes siblings[2] and clears history.
                StepForward(Step.node, Step.node.siblings[GetLastChoiceIndex()].id, true);
            }
        }
        else if (Step.type == StoryStepType.ChoiceShowDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.ChoiceShow);
            }
        }
        else if (Step.type == StoryStepType.ChoiceExecuted0 || Step.type == StoryStepType.ChoiceExecuted1 || Step.type == StoryStepType.ChoiceExecuted2 || Step.type == StoryStepType.ChoiceExecuted3)
        {
            // All four executed-choice types lead to the same prelude step; the choice stays
            // readable through GetLastChoiceIndex because the executed step remains in history.
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.ChoiceCommShowPrelude);
            }
        }
        else if (Step.type == StoryStepType.ChoiceCommShowDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.ChoiceCommShow);
            }
        }
        else if (Step.type == StoryStepType.SampleImageDecode)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.SampleImageAlarmShow);
            }
        }
        else if (Step.type == StoryStepType.AlarmShow)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.AlarmHide);
            }
        }
        else if (Step.type == StoryStepType.CommPreludeShow)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.CommNpcShow);
            }
        }
        else if (Step.type == StoryStepType.RewindChoiceShowDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.RewindChoiceShow);
            }
        }
        else if (Step.type == StoryStepType.RewindHackTime)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.RewindLoadSceneLoadingSatlink);
            }
        }
        else if (Step.type == StoryStepType.TimerChoiceShowDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.TimerChoiceShow);
            }
        }
        else if (Step.type == StoryStepType.TimerChoiceOptionClick)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.TimerChoiceCommShow);
            }
        }
        else if (Step.type == StoryStepType.BirthRepeat)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.Birth);
            }
        }
        else if (Step.type == StoryStepType.SystemCommDisappearDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.SystemCommDisappear);
            }
        }
        else if (Step.type == StoryStepType.SystemCommDisappearAndRewindDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.SystemCommDisappearAndRewind);
            }
        }
        else if (Step.type == StoryStepType.SystemCommDisappearStepForwardDelay)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.SystemCommDisappearStepForward);
            }
        }
        else if (Step.type == StoryStepType.TimerShowAnimationOptional1)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.TimerShowAnimationOptional2);
            }
        }
        else if (Step.type == StoryStepType.DelayInProgress)
        {
            if (Step.timer.Fired())
            {
                NewStep(StoryStepType.DelayCompleted);
            }
        }
    }

    /// <summary>
    /// Checks whether waiting for a user choice.
    /// </summary>
    /// <returns><c>true</c>, if to make choice was waitinged, <c>false</c> otherwise.</returns>
    public bool WaitingToMakeChoice()
    {
        // Executed-choice types count as waiting too, so this stays true through the delay after a
        // choice until ChoiceCommShowPrelude is appended; a current step must exist.
        if (Step.type == StoryStepType.ChoiceShow || Step.type == StoryStepType.ChoiceWaitForInput || Step.type == StoryStepType.ChoiceExecuted0 || Step.type == StoryStepType.ChoiceExecuted1 
            || Step.type == StoryStepType.ChoiceExecuted2 || Step.type == StoryStepType.ChoiceExecuted3
            || Step.type == StoryStepType.RewindChoiceShow || Step.type == StoryStepType.RewindChoiceWaitForInput
            || Step.type == StoryStepType.TimerChoiceShow || Step.type == StoryStepType.TimerChoiceWaitForInput)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True if the timer has been spawned but not yet resolved.
    /// </summary>
    public bool TimerSpawned()
    {
        // Searches the whole history since the last clear, so once a TimerSpawned step is added
        // this stays true until history is cleared.
        for (int stepIndex = steps.Count - 1; stepIndex >= 0; stepIndex--)
        {
            if (steps[stepIndex].type == StoryStepType.TimerSpawned)
                return true;
        }

        return false;
    }

    public bool TimerSilentValidationExecuted()
    {
        for (int stepIndex = steps.Count - 1; stepIndex >= 0; stepIndex--)
        {
            if (steps[stepIndex].type == StoryStepType.TimerValidatingSilent)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Gets index of the last (aka current) choice made.
    /// </summary>
    public int GetLastChoiceIndex()
    {
        // Scans newest to oldest so the latest executed choice wins; e.g. ChoiceExecuted1 followed
        // later by ChoiceExecuted3 returns 3.
        for (int stepIndex = steps.Count - 1; stepIndex >= 0; stepIndex--)
        {
            switch (steps[stepIndex].type)
            {
                case StoryStepType.ChoiceExecuted0:
                    return 0;

                case StoryStepType.ChoiceExecuted1:
                    return 1;

                case StoryStepType.ChoiceExecuted2:
                    return 2;

                case StoryStepType.ChoiceExecuted3:
                    return 3;
            }
        }

        // With no executed choice since the last clear, 0 is returned, so callers fall back to the
        // first sibling.
        return 0;
    }
}

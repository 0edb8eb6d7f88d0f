/// <summary>
/// Stages of the story state machine (Story, TransmissionViewManager). Each StoryStep holds one.
/// </summary>
public enum StoryStepType
{
    // Moving to a node
    Birth,
    BirthRepeat,
    StepForward,

    // Character and system messages
    CommPreludeShow,
    CommNpcShow,
    SystemCommDisappear,
    SystemCommDisappearDelay,
    SystemCommDisappearStepForward,
    SystemCommDisappearStepForwardDelay,
    SystemCommDisappearAndRewind,
    SystemCommDisappearAndRewindDelay,

    // Choices
    ChoiceShowDelay,
    ChoiceShow,
    ChoiceWaitForInput,
    ChoiceExecuted0,
    ChoiceExecuted1,
    ChoiceExecuted2,
    ChoiceExecuted3,
    ChoiceCommShowPrelude,
    ChoiceCommShowDelay,
    ChoiceCommShow,

    // Timers
    TimerSpawned,
    TimerShowAnimationOptional1,
    TimerShowAnimationOptional2,
    TimerChoiceShowDelay,
    TimerChoiceShow,
    TimerChoiceWaitForInput,
    TimerChoiceOptionClick,
    TimerChoiceCommShow,
    TimerChoiceFastForwardExecuted,
    TimerValidating,
    TimerValidatingSilent,
    TimerElapsed,
    TimerFetchNextNode,

    // Rewinds
    RewindChoiceShowDelay,
    RewindChoiceShow,
    RewindChoiceWaitForInput,
    RewindHackTime,
    RewindLoadSceneLoadingSatlink,

    // Meta nodes
    AlarmShow,
    AlarmHide,
    DelayInProgress,
    DelayCompleted,
    BaseShow,
    DescentShow,
    SampleImageDecode,
    SampleImageAlarmShow,
    SampleImageFullscreenShow,
    SignOff,

    // The chain run after each message
    ScoreChangeCheck,
    OwnershipChangeCheck,
    OwnershipChangeInProgress,
    CloudSync,
    PurchaseCheck,
    PurchaseInProgress,
    PurchaseCompleted,
    ShowAd,
    ShowAdInProgress,
    ShowAdCompleted,
    ShowAdRemoveAds,
}

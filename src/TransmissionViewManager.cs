/*
 * Holds the scene references, prefabs, layout constants and running state that drive the
 * transmission screen, where comms, choices, timer notices and game-over notices are shown. Awake
 * caches a few values, picks a screen-size index and then calls Reset with the saved node id. Many
 * layout values come as two-entry arrays, and that index chooses between them. AdjustCommTiming
 * turns a raw display time into a curved, slightly randomised one. DelayedPrefabNavigationUpdate
 * waits a few frames and then passes the current timer notice, game-over notice and up to four
 * choices to PrefabNavigationUpdate, which wires gamepad and keyboard navigation between those
 * buttons and the footer buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class TransmissionViewManager : MonoBehaviour {
	
	public GameObject commonView;
	public GameObject mainView;
	public GameObject purchasingView;
	public GameObject signInView;
	public GameObject adsView;
	public GameObject baseView;
	public GameObject descentView;
	public GameObject sampleImageView;
	public GameObject timerValidationView;
	public GameObject archiveView;
	public GameObject debriefingView;

	public GameObject sideAndHeader;
	public GameObject sideFade;
	public GameObject panelLog;

	public FaderManager fader;

	public GameObject archiveButton;
	public GameObject archiveButtonDivider;

	public GameObject popupTutorialSkipDialogue;
	public GameObject popupTutorialArchive;
	public GameObject popupTutorialTimers;
	public GameObject popupTutorialRewind;

	public ImageEffectsSelector imageEffectsCommonViewCameraVFX;
	public ImageEffectsSelector imageEffectsTransmissionViewCameraVFX;
	public ImageEffectsSelector imageEffectsTransmissionViewCameraSkyboxVFX;

	public Camera commonViewCamera;
	
	public Camera transmissionViewCamera;
	
	/// <summary>
	/// Candidate culling masks; SetTransmissionViewCameraLayerMask copies one of these onto the
	/// transmission camera.
	/// </summary>
	public LayerMask commonViewCameraNothingMask;
	public LayerMask transmissionViewCameraAndUIMask;
	public LayerMask transmissionViewCameraNothing;
	public LayerMask transmissionViewCameraDefault;



	public Canvas commonViewCanvas;
	public Canvas transmissionViewCanvas;
	public CanvasGroup transmissionCanvasGroup;
	public CanvasGroup panelCanvasGroup;
	public CanvasGroup preludeCanvasGroup;
	public CanvasGroup transmissionCenterCanvasGroup;

	public Slider preludeSlider;
	public Image sliderHandle;


	public ScrollRect scroll;
		
   	public RectTransform scrollContentRect;

	public Button buttonContinue;
	public Image buttonContinueDivider;
	
	public CanvasGroup reconstructionCanvasGroup;
	public Slider reconstructionSlider;
	public CanvasGroup reconstructionSliderCanvasGroup;
	

	public GameObject postDescentView;
	public CanvasGroup postDescentViewCanvasGroup;
	public PostDescentViewManager postDescentViewManager;

	public Image delayAnimation;

	public Image skipDialogue;
	public LROCManager lroc02Manager;
	
	public LROCManager lroc03Manager;
	public LROCSManager lrocsManager;

	public TransmissionCrossesManager crosses;

	public Image deathMood;

	public Button footerBackButton;
	public Button footerArchiveButton;
	public Button footerExtrasButton;
	public Button footerProfilesButton;
	public Button footerSettingsButton;
	
	public MoonRotationTransmissionView moonRotation;

	public GameObject transmissionPanelTheirs;
	public GameObject transmissionPanelOurs;
	
	// prefabs
	public GameObject alarmProblem;
	public GameObject alarmProblemDone;
	public GameObject debriefingNotification;
	public GameObject rewindNotification;
	public GameObject switchOverNotification;
    public GameObject fastForwardNotification;
	public GameObject fastForwardNotification2;
	public GameObject alarmNotification;
	public GameObject commTimerNoticePrefab;
	public GameObject commGameOverPrefab;
	public GameObject commRewindNoticePrefab;
	public GameObject[] commBioPrefab;
	public GameObject[] commSamplePrefab;
	public GameObject[] commSystemPrefab;
	public GameObject[] commNpcPrefab;
	public GameObject[] commChoicePrefab;
	
	public Transform commParentTransformHistory;
	public Transform commParentTransformTheirs;
	public Transform commParentTransformCenter;
	public Transform commParentTransformCenterRewindNotice;
	public Transform commParentTransformOurs;
	public GameObject commParentTransform2;
	public Transform commParentTransformCenter2;

	public GameObject[]	choiceSquaredTextPrefab;
	public GameObject[] choiceTrapezoidTextPrefab;
	public GameObject[]	choiceTrapezoidLargeTextPrefab;
	public GameObject[]	choiceSquaredTextExecutedPrefab;
	public GameObject[] choiceTrapezoidTextExecutedPrefab;
	public GameObject[] choiceTrapezoidLargeTextExecutedPrefab;
	public GameObject[] choiceTrapezoidFastForwardPrefab;
	public GameObject[] choiceTrapezoidRewindPrefab;
	
	public GameObject choiceSidePrefab;
	public Transform choiceParentTransform;
	public Transform choiceParentHiddenTransform;
	private GameObject choiceSide;

	List<GameObject> commList = new List<GameObject>();
	List<RectTransformAnchoredPosExt> commListRectTransformExt = new List<RectTransformAnchoredPosExt>();
	List<CanvasGroup> commListCanvasGroup = new List<CanvasGroup>();
	
	List<GameObject> timerNoticeList = new List<GameObject>();
	List<GameObject> gameWinOverNoticeList = new List<GameObject>();

	List<GameObject> choiceList = new List<GameObject>();
	/// <summary>
	/// Parallel to choiceList by name, but navigation wiring only ever reads the first four entries
	/// of this list.
	/// </summary>
	List<ChoiceTextManager> choiceTextManagerList = new List<ChoiceTextManager>();
	
	int lastDiscoveredNode = -1;
	float ffCoefficient = 1f;
	bool onResetInitializationPerformed = false;

	// Keeps rewound description at appropriate height in center of transmission.
	float transmissionOffsetOnStorylineEvents = 0;
	
	/// <summary>
	/// Each two-entry array is indexed by scaleIndex: entry 0 is used normally and entry 1 when
	/// FeatureSet.LargeScreen() was true in Awake.
	/// </summary>
	readonly float[] rewindNoticeOffset = {-145f, -134f};
	readonly float[] delayAnimationScaleX = {1, 0.8f};
	readonly float[] delayAnimationScaleY = {0.8f, 0.65f};
	readonly float[] transmissionOffsetOnTimerEvent = {-130f, -110f};
	readonly float[] transmissionOffsetOnGameOverEvent = {-145f, -134f};
	readonly float[] transmissionOffsetOnChoiceEvents = {-185f, -180f};
	
	readonly float[] systemCommOffset = {-125f, -95f};
	readonly float[] npcCommNameHeight = {40f, 27f};
	readonly float[] npcCommVerticalSpacing = {20f, 14f};
	readonly float[] playerCommNameHeight = {40f, 27f};
	readonly float[] playerCommVerticalSpacing = {20f, 14f};
	readonly float[] bioCommOffset = {-227f, -187f};
	readonly float[] secretCommOffset = {-125f, -95f};
	readonly float[] sampleCommOffset = {-150f, -114f};

	bool previousReplyWasForTheirs = false;
	bool previousReplyWasSystem = false;
	bool previousReplyWasComm = false;
    bool previousReplyWasCommChoice = false;
	GameObject lastSystemComm = null;

	// Manager class instances
	Story storyManager = new Story();
	FastForwardNotification fastForwardNotificationManager;
	CommSystemManager tempCommSystemManager;
	CommSystemManager sampleCommSystemManager;
	AlarmProblemManager alarmProblemManager;
	GameObject tempCommInstance;
	CommGameOverManager commGameOverManagerInstance;
	GameObject commGameOverInstance;

	float timeRemainingBeforeZerofying;


	// timers
	const float timingWeightPrelude = 0.5f;
	const float timingWeightCommShow = 0.5f;
	const float timingChoiceAppearanceAfterTimerShowsUp = 1f;
	const float timingChoiceAppearanceAfterGameOverShowsUp = 1f;
	const float timingBioInfoOnScreen = 4.0f;
	const float timingChoicesBlinkInterval = 0.6f; 
	const float timingAlarmOnScreen = 0.5f;
	const float timingTimerFetchNextNode = 1.0f;
	const float timingChoiceCommShowDelay = 1.0f;
	const float timingChoiceCommShowOnScreen = 1.0f;
	const float timingChoiceShowDelay = 1.0f;
	const float timingIdleAfterDescentViewLeft = 1.0f;
	const float timingIdleAfterSampleViewLeft = 1.0f;
	const float timingIdleAfterBaseViewLeft = 1.0f;
	const float timingMinTime = 0.1f;
	const float timingIdleBeforeTutorial = 1f;
	const float timingBeforeShowingTimer = 1.0f;
	readonly float[] timingMultiplierCommNpc = { 0.1f, 0.18f, 0.03f };	// Character, Word and Phrase speeds
	readonly float[] timingMultiplierCommNpcAtStart = { 0.3f, 0.5f, 0.80f };
	const float timingToFadeInDelayAnimation = 1.0f;
    const float systemTypeSpeed = 0.02f;
	const float postSystemCommDisappearDelay = 0.05f;

    private Timer buttonContinueBlinkTimer = Timer.NewTimer();
	private int buttonContinueBlinkTimerMode = 0;
	private float preludeFadeAlpha = 0f;
	private float preludeScrollAlpha = 0f;	
	private float buttonContinueScrollAlpha = 0f;
	private float buttonContinueBlinkAlpha = 0f;
	
	const float commSystemHorizontalHideOffset = 512f;
	const float commMoveTime = 1.0f;
	const float delayBeforeStartRewindAnimation = 2.0f;
	const float amountToMoveTransmissionOnRewind = 4096f;

	bool historyReconstructed = false;
	bool historyReconstructionInProgress = false;
	
	int previousNpcCommLength = 0;
	
	int timingMultiplierAtStartIndex = 0;

	// flags to manage race condition between async tweens
	bool masterEffectInProgress = false;
	bool masterAlarmInProgress = false;

	Timer commListMoveDownTimer = Timer.NewTimer();

	int nodesWithoutTransmissionIssues = 0;
	int corruptionIssuesCooldown = 0;

	const int showConnectionIssuesAtEachXNodeWhenNoSystesMessages = 50;
	
	const float transmissionHeight = 698f;
	const float transmissionWidth = 982f;
	const float scrollAlphaHeight = 200f;
	const float commAlphaTopFadeYAdd = 16f;
	const float commAlphaBottomFadeYAdd = 32f;
	/// <summary>
	/// Worked value: 698/2 - 16 - 200/2 = 233. The bottom length below is 349 - 32 - 100 = 217.
	/// </summary>
	const float commAlphaFadeLengthTop = transmissionHeight/2f - commAlphaTopFadeYAdd - scrollAlphaHeight/2f;
	const float commAlphaFadeLengthBottom = transmissionHeight/2f - commAlphaBottomFadeYAdd - scrollAlphaHeight/2f;

	/// <summary>
	/// Filled in Awake with the theirs panel at index 0 and the ours panel at index 1, so the order
	/// of those two Add calls matters.
	/// </summary>
	List<RectTransform> transmissionPanels = new List<RectTransform>();
	
	StoryNodeHistory pendingStoryNodeHistory = null;
	StoryNodeHistory nonCommStoryNodeHistory = null;

	float prevCommHeight = 0f;
	float prevCommOffset = 0f;
	float prevMinHeightOverflow = 0f;

	int selectedChoiceIndex = -1;
	
	bool deathMoodAnimationInProgress = false;
	
	/// <summary>
	/// DelayedPrefabNavigationUpdate reads these two when it runs, not when it starts. Whichever is
	/// non-null decides where the footer buttons navigate up to.
	/// </summary>
	CommTimerNoticeManager currentCommTimerNotice = null;
	CommGameOverManager currentCommGameOver = null;

	// used to find which node of the current comms list is selected via scroll view
	bool commRectTransformListModifiedByScroll = false;
	RectTransformAnchoredPosExt rectTransformOfOldestComm = null;

	int curNodeToSync = 0;
	/// <summary>
	/// Stays 0 unless Awake detects a large screen; it selects the entry in every two-entry layout
	/// array.
	/// </summary>
	int scaleIndex = 0;

	/// <summary>
	/// Captured in Awake from the handle's scene colour before Reset runs.
	/// </summary>
	Color sliderHandleColor;
	
	Coroutine coroutineAnimateDeathMood;

	void Awake() {
		// Taken first, so the colour stored is the one set in the scene, before any later code
		// changes the handle.
		sliderHandleColor = sliderHandle.color;
		// Theirs is added before ours, which fixes their indices 0 and 1 in transmissionPanels.
		transmissionPanels.Add(transmissionPanelTheirs.GetComponent<RectTransform>());
		transmissionPanels.Add(transmissionPanelOurs.GetComponent<RectTransform>());

       	// Only the scroll GameObject is deactivated. The scroll fields stay assigned, so later
       	// code can still read them.
       	if( !FeatureSet.SupportsScrolling() ) {
			scroll.gameObject.SetActive(false);
			
		}
		fastForwardNotificationManager = fastForwardNotification.GetComponent<FastForwardNotification>();
		
		// Must run before the scale line below and before Reset, because both read scaleIndex.
		if( FeatureSet.LargeScreen() ) {
			scaleIndex = 1;
		}
		// For example, with scaleIndex 1 the delay animation becomes 0.8 by 0.65; otherwise it is
		// 1 by 0.8.
		delayAnimation.transform.localScale = new Vector3(delayAnimationScaleX[scaleIndex], delayAnimationScaleY[scaleIndex], 1f);

		// Called last, after the slider colour, the panels, the fast-forward manager and
		// scaleIndex are all set.
		Reset(Save.Active.nodeId);
	}

	/// <summary>
	/// Forces an immediate full garbage collection through System.GC.Collect. This can cause a
	/// noticeable frame hitch, so where it is called matters.
	/// </summary>
	void CleanGC() {
		System.GC.Collect();
	}

	/// <summary>
	/// Curves the time around a 3-second pivot. For example, 3 gives a factor of 1 and about 2.85
	/// to 3.15 seconds after jitter. 6 gives 2^0.4 ≈ 1.32, or about 3.96 seconds. 1.5 gives 0.5^2.1
	/// ≈ 0.233, or about 0.70 seconds.
	/// </summary>
	float AdjustCommTiming(float _inputTime) {
		
		// Dividing by 3 makes an input of exactly 3 seconds the point where the curve neither
		// stretches nor shrinks.
		float adjusteFactor = _inputTime / 3.0f;
		
		// An exponent below 1 compresses long inputs, so they grow slowly. An exponent above 1
		// shrinks short inputs further. For example, 0.6 seconds gives 0.2^2.1 ≈ 0.034.
		if( adjusteFactor >= 1 ) {
			adjusteFactor = Mathf.Pow(adjusteFactor, 0.4f);
		} else {
			adjusteFactor = Mathf.Pow(adjusteFactor, 2.1f);
		}
		
		// Adds up to ±0.05 to the factor, which is ±0.15 seconds after scaling, so the same input
		// can give a different time on each call.
		adjusteFactor += Utils.RandFloat(-0.05f, 0.05f);
			 
		
		// Keeps the jitter from pushing a near-zero factor below zero.
		if( adjusteFactor < 0 ) {
			adjusteFactor = 0;
		}
		
		float interpolatedTime = 3.0f * adjusteFactor;

		// Floor of half a second. In the 0.6-second example, 3 × 0.034 ≈ 0.10 is raised to 0.5
		// here.
		if( interpolatedTime < 0.5f ) {
			return 0.5f;
		}

		return interpolatedTime;
	}

    /// <summary>
    /// Coroutine that waits three frame ends and then half a second of scaled time before wiring
    /// navigation. It reads choiceTextManagerList and the current timer and game-over notices only
    /// after that wait.
    /// </summary>
    IEnumerator DelayedPrefabNavigationUpdate() {
    
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds(0.5f);

		// The branches pass the first N choice managers and pad the rest with null. With more than
		// four choices, only the first four get linked.
		if( choiceTextManagerList.Count == 0 ) {
		
			PrefabNavigationUpdate(currentCommTimerNotice, currentCommGameOver, null, null, null, null);
			
		} else if( choiceTextManagerList.Count == 1 ) {
			
			PrefabNavigationUpdate(currentCommTimerNotice, currentCommGameOver, choiceTextManagerList[0], null, null, null);
			
		} else if( choiceTextManagerList.Count == 2 ) {
			
			PrefabNavigationUpdate(
					currentCommTimerNotice, 
					currentCommGameOver, 
					choiceTextManagerList[0],
					choiceTextManagerList[1], 
					null, 
					null
				); 
			
		} else if( choiceTextManagerList.Count == 3 ) {
			
			PrefabNavigationUpdate(
					currentCommTimerNotice, 
					currentCommGameOver, 
					choiceTextManagerList[0],
					choiceTextManagerList[1], 
					choiceTextManagerList[2], 
					null
				); 
			
		} else {
			
			PrefabNavigationUpdate(
					currentCommTimerNotice, 
					currentCommGameOver, 
					choiceTextManagerList[0],
					choiceTextManagerList[1], 
					choiceTextManagerList[2], 
					choiceTextManagerList[3]
				); 
			
		}
		
		// Yields one more frame after the wiring and then ends; the navigation has already been
		// applied by that point.
		yield return null;
		
	}

	/// <summary>
	/// Only one case is applied, in this order: timer notice, then game-over notice, then choices.
	/// Navigation is a struct, so each change copies it, edits the copy and assigns it back;
	/// editing the property in place would not compile. Without the assignment, the change would be
	/// lost.
	/// </summary>
	void PrefabNavigationUpdate(
		CommTimerNoticeManager _commTimerNoticeManager,
		CommGameOverManager _commGameOverManager,
		ChoiceTextManager _choice0,
		ChoiceTextManager _choice1,
		ChoiceTextManager _choice2,
		ChoiceTextManager _choice3
		) {
		
		// Returns without changing anything when commonView is not assigned.
		if( null == commonView ) {
			return;
		}
		
		// Clears selectOnUp on every footer button that exists when there is no timer notice, no
		// game-over notice and no first choice. This stops up-navigation from pointing at buttons
		// of notices that are gone.
		if(
			null == _commTimerNoticeManager && 
			null == _commGameOverManager &&
			null == _choice0 ) {
		
			if( null != footerBackButton ) {
				var footerBackButtonNav = footerBackButton.navigation;
				footerBackButtonNav.selectOnUp = null;
				footerBackButton.navigation = footerBackButtonNav;
			}

			if( null != footerSettingsButton ) {
				var footerSettingsButtonNav = footerSettingsButton.navigation;
				footerSettingsButtonNav.selectOnUp = null;
				footerSettingsButton.navigation = footerSettingsButtonNav;
			}

			if( null != footerArchiveButton ) {
				var footerArchiveButtonNav = footerArchiveButton.navigation;
				footerArchiveButtonNav.selectOnUp = null;
				footerArchiveButton.navigation = footerArchiveButtonNav;
			}

			if( null != footerExtrasButton ) {
				var footerExtrasButtonNav = footerExtrasButton.navigation;
				footerExtrasButtonNav.selectOnUp = null;
				footerExtrasButton.navigation = footerExtrasButtonNav;
			}

			if( null != footerProfilesButton ) {
				var footerProfilesButtonNav = footerProfilesButton.navigation;
				footerProfilesButtonNav.selectOnUp = null;
				footerProfilesButton.navigation = footerProfilesButtonNav;
			}
			
		} else if( null != _commTimerNoticeManager ) {
			
			if( null != footerBackButton ) {
				var footerBackButtonNav = footerBackButton.navigation;
				footerBackButtonNav.selectOnUp = _commTimerNoticeManager.GetStatusUpdateButton();
				footerBackButton.navigation = footerBackButtonNav;
			}

			if( null != footerSettingsButton ) {
				var footerSettingsButtonNav = footerSettingsButton.navigation;
				footerSettingsButtonNav.selectOnUp = _commTimerNoticeManager.GetFastForwardButton();
				footerSettingsButton.navigation = footerSettingsButtonNav;
			}

			if( null != footerArchiveButton ) {
				var footerArchiveButtonNav = footerArchiveButton.navigation;
				footerArchiveButtonNav.selectOnUp = _commTimerNoticeManager.GetStatusUpdateButton();
				footerArchiveButton.navigation = footerArchiveButtonNav;
			}

			if( null != footerExtrasButton ) {
				var footerExtrasButtonNav = footerExtrasButton.navigation;
				footerExtrasButtonNav.selectOnUp = _commTimerNoticeManager.GetFastForwardButton();
				footerExtrasButton.navigation = footerExtrasButtonNav;
			}

			if( null != footerProfilesButton ) {
				var footerProfilesButtonNav = footerProfilesButton.navigation;
				footerProfilesButtonNav.selectOnUp = _commTimerNoticeManager.GetFastForwardButton();
				footerProfilesButton.navigation = footerProfilesButtonNav;
			}
		
		} else if( null != _commGameOverManager ) {
			
			if( null != footerBackButton ) {
				var footerBackButtonNav = footerBackButton.navigation;
				footerBackButtonNav.selectOnUp = _commGameOverManager.GetRewindButton();
				footerBackButton.navigation = footerBackButtonNav;
			}

			if( null != footerSettingsButton ) {
				var footerSettingsButtonNav = footerSettingsButton.navigation;
				footerSettingsButtonNav.selectOnUp = _commGameOverManager.GetRewindButton();
				footerSettingsButton.navigation = footerSettingsButtonNav;
			}

			if( null != footerArchiveButton ) {
				var footerArchiveButtonNav = footerArchiveButton.navigation;
				footerArchiveButtonNav.selectOnUp = _commGameOverManager.GetRewindButton();
				footerArchiveButton.navigation = footerArchiveButtonNav;
			}

			if( null != footerExtrasButton ) {
				var footerExtrasButtonNav = footerExtrasButton.navigation;
				footerExtrasButtonNav.selectOnUp = _commGameOverManager.GetRewindButton();
				footerExtrasButton.navigation = footerExtrasButtonNav;
			}

			if( null != footerProfilesButton ) {
				var footerProfilesButtonNav = footerProfilesButton.navigation;
				footerProfilesButtonNav.selectOnUp = _commGameOverManager.GetRewindButton();
				footerProfilesButton.navigation = footerProfilesButtonNav;
			}
			
		} else if( null != _choice0 ) {
			
			if( null != _choice1 ) {
				var choice0Nav = _choice0.GetChoiceButton().navigation;
				choice0Nav.selectOnRight = _choice1.GetChoiceButton();
				_choice0.GetChoiceButton().navigation = choice0Nav;
				
				var choice1Nav = _choice1.GetChoiceButton().navigation;
				choice1Nav.selectOnLeft = _choice0.GetChoiceButton();
				_choice1.GetChoiceButton().navigation = choice1Nav;
			}
			
			// Reads _choice1 without a null check, so callers must fill choices in order with no
			// gaps. DelayedPrefabNavigationUpdate always does this.
			if( null != _choice2 ) {
				var choice1Nav = _choice1.GetChoiceButton().navigation;
				choice1Nav.selectOnRight = _choice2.GetChoiceButton();
				_choice1.GetChoiceButton().navigation = choice1Nav;

				var choice2Nav = _choice2.GetChoiceButton().navigation;
				choice2Nav.selectOnLeft = _choice1.GetChoiceButton();
				_choice2.GetChoiceButton().navigation = choice2Nav;
			}

			// Same ordered-fill rule as above: _choice2 is read here without a null check.
			if( null != _choice3 ) {
				var choice2Nav = _choice2.GetChoiceButton().navigation;
				choice2Nav.selectOnRight = _choice3.GetChoiceButton();
				_choice2.GetChoiceButton().navigation = choice2Nav;
				
				var choice3Nav = _choice3.GetChoiceButton().navigation;
				choice3Nav.selectOnLeft = _choice2.GetChoiceButton();
				_choice3.GetChoiceButton().navigation = choice3Nav;
			}

			if( null != footerBackButton ) {
				var footerBackButtonNav = footerBackButton.navigation;
				footerBackButtonNav.selectOnUp = _choice0.GetChoiceButton();
				footerBackButton.navigation = footerBackButtonNav;
			}

			if( null != footerSettingsButton ) {
				var footerSettingsButtonNav = footerSettingsButton.navigation;
				footerSettingsButtonNav.selectOnUp = _choice0.GetChoiceButton();
				footerSettingsButton.navigation = footerSettingsButtonNav;
			}

			if( null != footerArchiveButton ) {
				var footerArchiveButtonNav = footerArchiveButton.navigation;
				footerArchiveButtonNav.selectOnUp = _choice0.GetChoiceButton();
				footerArchiveButton.navigation = footerArchiveButtonNav;
			}

			if( null != footerExtrasButton ) {
				var footerExtrasButtonNav = footerExtrasButton.navigation;
				footerExtrasButtonNav.selectOnUp = _choice0.GetChoiceButton();
				footerExtrasButton.navigation = footerExtrasButtonNav;
			}

			if( null != footerProfilesButton ) {
				var footerProfilesButtonNav = footerProfilesButton.navigation;
				footerProfilesButtonNav.selectOnUp = _choice0.GetChoiceButton();
				footerProfilesButton.navigation = footerProfilesButtonNav;
			}
			
		}
	}
		
    /// <summary>
    /// Copies the mask's integer value into cullingMask, so only layers in that mask are drawn by
    /// the transmission camera.
    /// </summary>
    void SetTransmissionViewCameraLayerMask(LayerMask _mask) {
		transmissionViewCamera.cullingMask = _mask.value;
	}
}

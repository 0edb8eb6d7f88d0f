/*
 * Shows a timed notice with an ETA readout and two buttons. Initialize takes the first two child
 * texts as notice and ETA, and the first two child buttons as status update and fast forward. Each
 * button is wired to broadcast its own event id. The caller drives the readout through UpdateETA,
 * which either formats the remaining seconds or, when the length is unknown, blinks a placeholder.
 * Update takes the element out of layout every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CommTimerNoticeManager : MonoBehaviour {
    private string fastForwardEventId = string.Empty;
    private string statusUpdateEventId = string.Empty;
    private string eventId = string.Empty;
    private TextMeshProUGUI[] texts;
	private LayoutElement layout;
	private int remainingTime;
	private Button statusUpdateButton;
	private Button fastForwardButton;

	public void Initialize (string _noticeText, string _statusUpdateButtonEventId, string _fastForwardButtonEventId, Button _onNavDownSelectableForStatusUpdate, Button _onNavDownSelectableForFastForward, bool _unknownLength) {
		unknownLength = _unknownLength;

		if (unknownLength) {
			unknownLengthBlinkTimer.Reset (0.5f);
		}

		texts = this.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
		texts[0].SetText(_noticeText);
		this.UpdateETA(0);
		this.fastForwardEventId = _fastForwardButtonEventId;
		this.statusUpdateEventId = _statusUpdateButtonEventId;

		Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
		// Child order decides the roles: buttons[0] is status update and buttons[1] is fast
		// forward. OnButton1Click serves the fast-forward button and OnButton2Click the status
		// button.
		this.statusUpdateButton = buttons[0];
		this.fastForwardButton = buttons[1];
		this.fastForwardButton.onClick.AddListener (this.OnButton1Click);
		this.statusUpdateButton.onClick.AddListener (this.OnButton2Click);

		if (null != _onNavDownSelectableForFastForward) {
			var nav = this.fastForwardButton.navigation;
			nav.selectOnDown = _onNavDownSelectableForFastForward;
			this.fastForwardButton.navigation = nav;
		}

		if (null != _onNavDownSelectableForStatusUpdate) {
			var nav = this.statusUpdateButton.navigation;
			nav.selectOnDown = _onNavDownSelectableForStatusUpdate;
			this.statusUpdateButton.navigation = nav;
		}

        this.layout = this.gameObject.GetComponent<LayoutElement>();
    }

    public Button GetFastForwardButton() {
        return this.fastForwardButton;
    }

	public Button GetStatusUpdateButton() {
		return this.statusUpdateButton;
	}

	public void OnButton1Click() {
		AudioManager.Instance.PlaySfx ("transmission_rewindbtn_click", true);
		EventManager.Instance.BroadcastEvent(this.fastForwardEventId);
	}

	public void OnButton2Click() {
		AudioManager.Instance.PlaySfx ("button_generic_positive", true);
		EventManager.Instance.BroadcastEvent(this.statusUpdateEventId);
	}

	public int GetRemainingTime() {
		return remainingTime;
	}

    public void UpdateETA(int _remainingTime) {
		// The raw value, negatives included, is kept for GetRemainingTime; only the displayed
		// value is clamped to zero.
		remainingTime = _remainingTime;

		if (_remainingTime < 0) {
			_remainingTime = 0;
		}

		// For 3725 seconds this gives 1 hour, and the remainder of 125 gives 2 minutes and 5
		// seconds, shown as ~01:02:05. Hours of 100 or more are shown in full.
		int hours = ( _remainingTime / 3600 );
		_remainingTime %= 3600;

		int minutes = ( _remainingTime / 60 );
		int seconds = ( _remainingTime % 60 );

		string hoursDisplay = hours.ToString ();

		if (hours < 10)
			hoursDisplay = "0" + hoursDisplay;

		string minutesDisplay = minutes.ToString ();
		if (minutes < 10)
			minutesDisplay = "0" + minutesDisplay;

		string secondsDisplay = seconds.ToString ();
		if (seconds < 10)
			secondsDisplay = "0" + secondsDisplay;

		if (unknownLength) {
			// The blink only advances when UpdateETA is called, so its pace depends on how often
			// the caller updates it. The placeholder shows for 0.6 and hides for 0.4 of timer
			// time.
			if (unknownLengthBlinkTimer.Fired ()) {
				unknownLengthShown = !unknownLengthShown;

				if (!unknownLengthShown) {
					unknownLengthBlinkTimer.Reset (0.4f);
				} else {
					unknownLengthBlinkTimer.Reset (0.6f);
				}
			}

			if (unknownLengthShown) {
				texts [1].SetText (" " + Strings.Instance.GetString ("eta") + " ??:??:??");
			} else {
				// The hidden state makes the placeholder fully transparent instead of removing it,
				// so the text keeps the same width.
				texts [1].SetText (" " + Strings.Instance.GetString ("eta") + " <color=#00000000>??:??:??");
			}
		} else {
			texts [1].SetText (" " + Strings.Instance.GetString ("eta") + " ~" + hoursDisplay + ":" + minutesDisplay + ":" + secondsDisplay);
		}
	}

	public void Update() {
		if (layout) {
			this.layout.ignoreLayout = true;
		}
    }

	private Timer unknownLengthBlinkTimer = Timer.NewTimer ();
	private bool unknownLength = false;
	private bool unknownLengthShown = true;

	void OnDestroy() {
		Timer.ReleaseTimer (unknownLengthBlinkTimer);
	}
}

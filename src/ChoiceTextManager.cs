/*
 * Drives one clickable choice entry. Initialize fills its label, hooks the button's click to
 * broadcast the stored event id, and can link downward navigation. BlinkAnimation captures the
 * button's normal and pressed sprites and starts a countdown. Update turns that countdown into
 * alternating sprite swaps, with a sound on each pressed swap. Once the countdown drops below
 * zero, Update keeps putting the normal sprite back. Update also takes the element out of layout
 * every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ChoiceTextManager : MonoBehaviour {
	private string eventId = string.Empty;
	private TextMeshProUGUI text;
	private LayoutElement layout;

	private int blinksLeft = -1;
	private int blinkTimerMode;
	private Sprite pressedSprite;
	private Sprite normalSprite;
	private Button button;

	public void Initialize (string _text, string _eventId, Button _onNavDownSelectable = null) {
		this.eventId = _eventId;
		this.text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.text.SetText(_text);
		this.layout = gameObject.GetComponent<LayoutElement>();
		this.button = GetComponent< Button >();
		button.onClick.AddListener (OnClick);

		if (null != _onNavDownSelectable) {
			// Navigation is a struct, so it is copied, changed and assigned back; changing
			// button.navigation.selectOnDown directly would not compile.
			var nav = button.navigation;
			nav.selectOnDown = _onNavDownSelectable;
			button.navigation = nav;
		}
	}

	public Button GetChoiceButton() {
		return button;
	}

	public void Deactivate() {
		button.interactable = false;
	}

	public void BlinkAnimation(int _times) {
		pressedSprite = button.spriteState.pressedSprite;
		normalSprite = button.image.sprite;

        // Each timer fire decrements blinksLeft, so _times of 2 gives three swaps (pressed,
        // normal, pressed). blinksLeft then reaches -1 and Update restores normalSprite.
        this.blinksLeft = _times;
		this.blinkTimerMode = 0;
		blinkTimer.Reset(0.0f);
	}

	public void OnClick() {
		EventManager.Instance.BroadcastEvent(this.eventId);
	}

	public void Update () {
		if (layout) {
			layout.ignoreLayout = true;
		}

		if (this.blinksLeft < 0) {
            if (null != normalSprite) {
                button.image.sprite = normalSprite;
            }
			return;
		}

        if (blinkTimer.Fired()) {
			this.blinksLeft--;
            if (this.blinkTimerMode == 0) {
                this.blinkTimerMode = 1;
                blinkTimer.Reset(blinkSpeed);

				button.image.sprite = pressedSprite;
				AudioManager.Instance.PlaySfx ("transmission_make_choice", true);
				// Every transition sprite is set to the current image, so highlight, press and
				// disable states show the blink frame rather than their own sprite.
				var transition = button.spriteState;
				transition.disabledSprite = button.image.sprite;
				transition.highlightedSprite = button.image.sprite;
				transition.pressedSprite = button.image.sprite;
				button.spriteState = transition;
            } else {
                this.blinkTimerMode = 0;
                blinkTimer.Reset(blinkSpeed);

				button.image.sprite = normalSprite;
				var transition = button.spriteState;
				transition.disabledSprite = button.image.sprite;
				transition.highlightedSprite = button.image.sprite;
				transition.pressedSprite = button.image.sprite;
				button.spriteState = transition;
            }
        }
	}

	private Timer blinkTimer = Timer.NewTimer ();

    private float blinkSpeed = 0.1f;

	void OnDestroy() {
		Timer.ReleaseTimer (blinkTimer);
	}
}

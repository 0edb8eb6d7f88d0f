/*
 * Types a system message one character at a time. Initialize uppercases the text and resets the
 * timers. Update appends characters as typeTimer fires, shows the post-type image once typing
 * ends, then takes the element out of layout after a frame countdown. A cursor image blinks
 * alongside until StopBlinkAnimation is called. InitializeDeactivated builds the same element
 * already finished and greyed, with no cursor and no post-type image.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CommSystemManager : MonoBehaviour {
    public float blinkSpeed = 0.1f;
	public Image cursor;
	[Header("Anim")]
	public float idleTypeTime = 0.15f;
    public float postTypeIdleTime = 0.1f;
	public Image postTypeAnimation;
	private SystemIconAnimationManager sysIconAnimationManager;
	[Header("Internal")]
	private string originalText;
	private string renderedText;
	private TextMeshProUGUI textObject;
	private LayoutElement layout;
	private int blinkTimerMode = 0;
    private float typeSpeed;
    private int typeCharacterIndex = 0;
	private int framesToWaitUntilLayoutIgnore;

	private Timer blinkTimer = Timer.NewTimer ();
    private Timer typeTimer = Timer.NewTimer();
	private bool postTypeAnimationVisible = false;
	private bool showPostTypeAnimationIfAvailable = true;

	public void InitializeDeactivated (string _text, float _typeSpeed, int _framesToWaitUntilLayoutIgnore = 0) {
		// The flag must be cleared before Initialize, because ResetAnimation reads it to decide
		// whether the post-type image is enabled.
		this.showPostTypeAnimationIfAvailable = false;
		this.Initialize (_text, _typeSpeed, _framesToWaitUntilLayoutIgnore);
		this.StopBlinkAnimation ();
		this.DesaturateColor ();
        // Moving the index to the end makes Update skip typing and go straight to the layout
        // countdown.
        this.typeCharacterIndex = this.originalText.Length;
        this.renderedText = this.originalText;
        this.textObject.SetText(this.renderedText);
	}

    public void Initialize (string _text, float _typeSpeed, int _framesToWaitUntilLayoutIgnore = 0) {
        this.framesToWaitUntilLayoutIgnore = _framesToWaitUntilLayoutIgnore;
		this.typeCharacterIndex = 0;
        this.renderedText = string.Empty;
        this.originalText = _text.ToUpper();
        this.textObject = gameObject.GetComponentInChildren<TextMeshProUGUI>();
        this.textObject.SetText(this.renderedText);
        this.layout = gameObject.GetComponent<LayoutElement>();
        this.typeSpeed = _typeSpeed;
        // The element stays in layout until typing has finished and the countdown in Update has
        // run out.
        this.layout.ignoreLayout = false;
		sysIconAnimationManager = gameObject.GetComponentInChildren<SystemIconAnimationManager> ();

		this.ResetAnimation ();
	}

	public float GetLifeTime() {
		// With the defaults and 20 characters at 0.05 each, this gives 0.15 + 1.0 + 0.1 = 1.25.
		// The first character waits typeSpeed plus idleTypeTime, so typing ends at idleTypeTime
		// plus length times typeSpeed.
		return this.idleTypeTime + ( this.originalText.Length * this.typeSpeed ) + this.postTypeIdleTime;
	}

	private void ResetAnimation() {
		if (postTypeAnimation && showPostTypeAnimationIfAvailable) {
			postTypeAnimation.gameObject.SetActive (true);
			postTypeAnimation.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		} else if (postTypeAnimation) {
			postTypeAnimation.gameObject.SetActive (false);
		}
		postTypeAnimationVisible = false;
		sysIconAnimationManager.Activate ();

        typeTimer.Reset((this.typeSpeed + this.idleTypeTime));

		// Starting in mode 1 makes the first blink fire hide the cursor. Later fires alternate
		// between showing and hiding it every blinkSpeed.
		blinkTimerMode = 1;
		blinkTimer.Reset (0f);
	}

	public void StopBlinkAnimation() {
		this.blinkTimerMode = -1;
	}

	public void DesaturateColor() {
		sysIconAnimationManager.Deactivate ();

		textObject.color = new Color (0.75f, 0.75f, 0.75f, 1.0f);

		if (postTypeAnimation && showPostTypeAnimationIfAvailable) {
			postTypeAnimation.DOFade (0.0f, 0.25f);
		}
	}

	private void Update() {
        if (this.typeTimer.Fired() && (this.typeCharacterIndex < this.originalText.Length)) {
			// Extra characters are appended according to GetOverflowTimes: a result of 2 appends
			// three characters. The inner check stops at the end of the text.
			int overflowTimes = (int) this.typeTimer.GetOverflowTimes () + 1;

			for (int i = 0; i < overflowTimes; i++) {
				
				if (this.typeCharacterIndex < this.originalText.Length) {
					this.renderedText += this.originalText [this.typeCharacterIndex];
					this.typeCharacterIndex++;
				}
        	}

			if (this.typeCharacterIndex >= this.originalText.Length
				&& postTypeAnimation && showPostTypeAnimationIfAvailable) {
				postTypeAnimation.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				postTypeAnimationVisible = true;
			}

			this.typeTimer.Reset (this.typeSpeed);
			this.textObject.SetText (this.renderedText);
        } else {
			// This branch also runs in frames that are waiting for the next character. The
			// countdown is therefore spent during typing too, and a short wait may already be used
			// up when the text finishes.
			if (this.typeCharacterIndex >= this.originalText.Length 
				&& (framesToWaitUntilLayoutIgnore <= 0)) {
				this.layout.ignoreLayout = true;
            }

			this.framesToWaitUntilLayoutIgnore--;
        }

        
        /* Cursor blinking */
        if (blinkTimerMode < 0) {
            this.cursor.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
        } else if (blinkTimer.Fired()) {
            if(blinkTimerMode == 0) {
                blinkTimerMode = 1;
                blinkTimer.Reset (blinkSpeed);
                this.cursor.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
            } else {
                blinkTimerMode = 0;
                blinkTimer.Reset (blinkSpeed);
                this.cursor.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
            }
        }
	}

	private void KillTweens() {
		if (postTypeAnimation) {
			postTypeAnimation.DOKill ();
		}
	}

	void OnDestroy() {
		this.KillTweens ();
        Timer.ReleaseTimer (blinkTimer);
        Timer.ReleaseTimer (typeTimer);
    }
}

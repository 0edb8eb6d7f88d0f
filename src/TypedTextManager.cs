/*
 * Types a text one uppercase character at a time into a child TextMeshPro label and blinks a
 * cursor image beside it. Awake passes the string at stringIndex to Initialize, which resets the
 * state that Update advances every frame through two timers. typeTimer appends characters, and
 * blinkTimer toggles the cursor's alpha.
 */
#pragma warning disable CS0618

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class TypedTextManager : MonoBehaviour {

	public Image cursor;

    private string originalText;
    private string renderedText;
	private TextMeshProUGUI textObject;

	private Timer blinkTimer = Timer.NewTimer();
	private int blinkTimerMode = 0;
	private const float blinkSpeed = 0.1f;

	private Timer typeTimer = Timer.NewTimer();
    private float typeSpeed;
	private const float idleTypeTime = 0.5f;
	private int typeCharacterIndex = 0;

	private const float postTypeIdleTime = 1.25f;

    public int stringIndex;
    private int framesToWaitUntilLayoutIgnore;

	public void Awake(){
		Initialize (Strings.Instance.GetString(stringIndex), 0.03f);
	}

	public void Initialize(string _text, float _typeSpeed){
		typeCharacterIndex = 0;
		renderedText = string.Empty;
		originalText = _text.ToUpper ();

		textObject = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		textObject.SetText (renderedText);

		typeSpeed = _typeSpeed;

		ResetAnimation();
	}

	public float GetLifeTime(){
		// With 20 characters at 0.03 s each, this gives 0.5 + 0.6 + 1.25 = 2.35 s.
		return idleTypeTime + (originalText.Length * typeSpeed) + postTypeIdleTime;
	}

	void ResetAnimation(){
		// The first character waits one type step plus the idle time, which is 0.53 s at the Awake
		// speed. Mode 1 makes the first blink hide the cursor.
		typeTimer.Reset (typeSpeed + idleTypeTime);
		blinkTimerMode = 1;
		blinkTimer.Reset (0.0f);
	}

    public void StopBlinkAnimation(){
		// A negative mode hides the cursor on every later Update until Initialize resets the
		// animation.
		blinkTimerMode = -1;
	}

	void Update(){
		if (typeTimer.Fired () && typeCharacterIndex < originalText.Length) {
			// One extra character is appended for each overflow the timer reports, so an overflow
			// of 2 adds three characters in one frame. The inner check stops at the end of the
			// text.
			int repetitions = (int)typeTimer.GetOverflowTimes () + 1;
			for (int r = 0; r < repetitions; r++) {
				if (typeCharacterIndex < originalText.Length) {
					renderedText += originalText [typeCharacterIndex];
					typeCharacterIndex++;
				}
			}
			typeTimer.Reset (typeSpeed);
			textObject.SetText (renderedText);
		}

		if (blinkTimerMode < 0) { // Ocultar completamente el cursor
			cursor.color = new Color (1f, 1f, 1f, 0f);
			return;
		}
        
		if (blinkTimer.Fired ()) {
			// Mode 0 shows the cursor and switches to 1, and mode 1 hides it and switches back to
			// 0, each for blinkSpeed seconds.
			if (blinkTimerMode == 0) {
				blinkTimerMode = 1;
				blinkTimer.Reset (blinkSpeed);
				cursor.color = new Color (1f, 1f, 1f, 1f);
			} else {
				blinkTimerMode = 0;
				blinkTimer.Reset (blinkSpeed);
				cursor.color = new Color (1f, 1f, 1f, 0f);
			}
		}
	}
}

/*
 * Types text into a child TextMeshPro label with the same timer catch-up as TypedTextManager, but
 * it has no cursor and no initial idle delay, and uppercasing is optional. Initialize must run
 * before typing starts.
 */
using UnityEngine;
using TMPro;

public class TypedTextManagerSimplified : MonoBehaviour {
	private TextMeshProUGUI textObject;
    /// <summary>
    /// Starting empty makes the length check in Update fail before Initialize, so the unset
    /// textObject and timer are never touched.
    /// </summary>
    private string originalText = string.Empty;
    private string renderedText = string.Empty;
	private Timer typeTimer = Timer.NewTimer();
	private float typeSpeed;
	private int typeCharacterIndex = 0;
	private int framesToWaitUntilLayoutIgnore;

    public void Initialize(string _text, float _typeSpeed, bool _capitalize = true){
		typeCharacterIndex = 0;
		renderedText = string.Empty;
        if (_capitalize)
            originalText = _text.ToUpper ();
        else
            originalText = _text;

		textObject = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		textObject.SetText(renderedText);

		typeSpeed = _typeSpeed;

		ResetAnimation();
	}

	void ResetAnimation(){
		typeTimer.Reset(typeSpeed);
	}

	void Update(){
        if (originalText.Length > 0 && typeTimer.Fired () && typeCharacterIndex < originalText.Length) {
			// Timer periods that overflowed are caught up within one frame. For example, an
			// overflow of 1 appends two characters.
			int repetitions = (int)typeTimer.GetOverflowTimes()+1;
			for (int r = 0; r < repetitions; r++) {
				if (typeCharacterIndex < originalText.Length) {
					renderedText += originalText [typeCharacterIndex];
					typeCharacterIndex++;
				}
			}
			typeTimer.Reset (typeSpeed);
			textObject.SetText(renderedText);
		}
    }
}

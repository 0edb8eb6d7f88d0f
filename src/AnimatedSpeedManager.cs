/*
 * Shows a timer's current value in a TextMeshPro label, truncated to an int and prefixed with "0",
 * so 93.6 reads "093".
 */
using UnityEngine;
using TMPro;

public class AnimatedSpeedManager : MonoBehaviour {

	private TextMeshProUGUI speedText;

	Timer speed = Timer.NewTimer();

	// Use this for initialization
	void Start () {
		speedText = GetComponent<TextMeshProUGUI>();
	
	}

	void OnEnable () {
		speed.Reset(Utils.RandInt(90, 99));
		speed.SetScale(2f);

		// On first enable this runs before Start, so speedText is still null and Update skips the
		// text.
		Update();
	}

	void Update() {

		int speedValue = (int)speed.GetCurrentValue();

		if(null != speedText) {
			speedText.SetText("0" + speedValue.ToString());
		}
	}


}

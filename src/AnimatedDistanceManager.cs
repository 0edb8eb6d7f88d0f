/*
 * Each frame, shows the truncated current value of a timer, reset on enable with
 * Utils.RandInt(5000, 5020) and scale 145, followed by the localized "descentm" suffix.
 */
using UnityEngine;

using TMPro;

public class AnimatedDistanceManager : MonoBehaviour {
	TextMeshProUGUI distanceText;

	Timer distance = Timer.NewTimer();

	string metersText = string.Empty;

	void Start() {
		distanceText = GetComponent<TextMeshProUGUI>();
		metersText = Strings.Instance.GetString("descentm");
	}

	void OnEnable() {
		distance.Reset(Utils.RandInt(5000, 5020));
		distance.SetScale(145);

		Update();
	}

	void Update() {
		int meters = (int) distance.GetCurrentValue();

		if (null != distanceText) {
			distanceText.SetText("" + meters + metersText);
		}
	}
}

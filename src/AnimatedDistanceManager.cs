using UnityEngine;

using TMPro;

public class AnimatedDistanceManager : MonoBehaviour {
	TextMeshProUGUI distanceText;

	/// <summary>
	/// Timer used as a counter that starts near 5000 and changes at scale 145; only its whole part
	/// is shown.
	/// </summary>
	Timer speed = Timer.NewTimer();

	string metersText = string.Empty;

	void Start() {
		distanceText = GetComponent<TextMeshProUGUI>();
		metersText = Strings.Instance.GetString("descentm");
	}

	void OnEnable() {
		speed.Reset(Utils.RandInt(5000, 5020));
		speed.SetScale(145);

		// Called at once so the text is right on the first frame.
		Update();
	}

	void Update() {
		int speedTmp = (int) speed.GetCurrentValue();

		if (null != distanceText) {
			distanceText.SetText("" + speedTmp + metersText);
		}
	}
}

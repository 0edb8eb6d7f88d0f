/*
 * Each frame, shows the truncated current value of a timer that OnEnable resets with
 * Utils.RandInt(55, 65) and scale 0.75, with no unit suffix.
 */
using UnityEngine;

using TMPro;

public class AnimatedFuelManager : MonoBehaviour {
	TextMeshProUGUI fuelText;

	Timer fuelAmount = Timer.NewTimer();

	void Start() {
		fuelText = GetComponent<TextMeshProUGUI>();
	}

	void OnEnable() {
		fuelAmount.Reset(Utils.RandInt(55, 65));
		fuelAmount.SetScale(0.75f);

		Update();
	}

	void Update() {
		int fuelAmountTmp = (int) fuelAmount.GetCurrentValue();

		if (null != fuelText) {
			fuelText.SetText("" + fuelAmountTmp);
		}
	}
}

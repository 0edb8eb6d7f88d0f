/*
 * Drives an altimeter drum and height readout from a descending camera. The drum's anchored
 * position moves against the camera's vertical movement, and the readout is derived from that
 * position. Each enable returns the drum to its start and restarts the camera's DOTweenPath.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;

using TMPro;

public class AnimatedDescentAltimeterManager : MonoBehaviour {
	public Camera descentCamera;

	private int currentAltimeterHeightStart = 820; // in meters
	private int lowestHeight = 100; // in meters
	private int heightIncrement = 100; // in meters

	private float animationScaleCoeff = 5.0f;

	// altimeter drum
	public List<TextMeshProUGUI> altimeterHeightsList;
	public TextMeshProUGUI currentAltimeterHeight;

	private float currentAltimeterScaleCoeff;

	private RectTransform rectTransform;
	private Vector3 prevCameraPos;
	private Vector2 initialAnchoredPosition;

	private void Awake() {
		// Meters shown per unit of drum offset: 100 / 85 ≈ 1.18, so an offset of 85 reads 100 m
		// below the start height.
		currentAltimeterScaleCoeff = heightIncrement / 85f;
		rectTransform = gameObject.GetComponent<RectTransform>();

		// Labels count down from lowestHeight at the last entry; with four labels, index 3 shows
		// 100, index 2 shows 0, and index 0 shows -200.
		for (int i = altimeterHeightsList.Count - 1; i >= 0; i--) {
			altimeterHeightsList[i].SetText((lowestHeight + (i + 1 - altimeterHeightsList.Count) * heightIncrement).ToString());
		}

		prevCameraPos = descentCamera.gameObject.transform.position;
		initialAnchoredPosition = rectTransform.anchoredPosition;
		
		UpdateAltimeter();
	}

	private void ResetAnimation() {
		rectTransform.anchoredPosition = initialAnchoredPosition;
		// The path restarts before the position is sampled, so the first update measures from the
		// path's starting point.
		descentCamera.GetComponent<DOTweenPath>().DORestart(false);

		prevCameraPos = descentCamera.gameObject.transform.position;
	}

	private void OnEnable() {
		ResetAnimation();
		UpdateAltimeter();
	}

	private void UpdateAltimeter() {
		if (rectTransform) {
			// Camera descent (negative y change) raises the drum, scaled by deltaTime and
			// animationScaleCoeff.
			rectTransform.anchoredPosition -= new Vector2(0.0f, Time.deltaTime * animationScaleCoeff * (descentCamera.gameObject.transform.position.y - prevCameraPos.y));
		}
		
		// Worked case: anchored y of 170 gives 820 - (int)(1.176 * 170) = 620.
		int currentHeight = currentAltimeterHeightStart - (int)(currentAltimeterScaleCoeff * rectTransform.anchoredPosition.y);

		currentAltimeterHeight.SetText(currentHeight.ToString());

		// Stored so the next frame moves the drum only by that frame's camera displacement.
		prevCameraPos = descentCamera.gameObject.transform.position;
	}

	private void Update() {
		UpdateAltimeter();
	}
}

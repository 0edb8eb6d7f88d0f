/*
 * Lerps the attached camera's near clip plane from nearClipPlaneStart to nearClipPlaneEnd by the
 * progress of a timer, which OnEnable resets with the 25 duration.
 */
using UnityEngine;

public class AnimatedCameraDescentClipPlan : MonoBehaviour {
	public int nearClipPlaneStart = 2700;
	public int nearClipPlaneEnd = 1500;
	const float animationDuration = 25f;

	private Camera camera;

	private Timer animationTimer = Timer.NewTimer();

	private void Awake() {
		camera = GetComponent<Camera>();
	}

	public void OnEnable() {
		if (camera) {
			camera.nearClipPlane = nearClipPlaneStart;
		}

		animationTimer.Reset(animationDuration);
	}

	public void Update() {
		if (camera) {
			camera.nearClipPlane = Mathf.Lerp(nearClipPlaneStart, nearClipPlaneEnd, animationTimer.GetLerp());
		}
	}
}

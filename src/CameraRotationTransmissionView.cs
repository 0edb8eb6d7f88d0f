/*
 * Spins its object slowly around the Y axis each frame, and adds a random jump of 20 to 40 degrees
 * whenever the OnNeedToAddAdditionalRotationToCamera event fires.
 */
using UnityEngine;
using DG.Tweening;

public class CameraRotationTransmissionView : MonoBehaviour 
{
	public float direction = 1.0f;

	private void Update () 
	{
		// The rate is direction / 5 degrees per second: with direction 1 the object turns 0.2
		// degrees each second, and a negative direction reverses it.
		transform.Rotate(0, direction * Time.deltaTime / 5, 0);
	}

	private void OnEnable()
	{
		EventManager.Instance.StartListening("OnNeedToAddAdditionalRotationToCamera", OnNeedToAddAdditionalRotationToCamera);
	}

	private void OnDisable()
	{
		if (AppManager.isQuitting)
		{
			return;
		}

		EventManager.Instance.StopListening("OnNeedToAddAdditionalRotationToCamera", OnNeedToAddAdditionalRotationToCamera);
	}

	private void OnNeedToAddAdditionalRotationToCamera()
	{
		transform.Rotate(0, Utils.RandFloat(20, 40), 0);
	}
}

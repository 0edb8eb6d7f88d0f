using UnityEngine;

/// <summary>
/// Turns the moon slowly around Y, in the same way as CameraRotationTransmissionView turns the
/// camera. A rewind spins it backwards and a fast forward spins it forwards, each faster by the
/// given factor, until the effect is stopped.
/// </summary>
public class MoonRotationTransmissionView : MonoBehaviour
{
	public float direction = 1.0f;

	private float speedFactor = 1.0f;

	private void Update()
	{
		// At the resting factor of 1 this is direction/5 degrees per second.
		transform.Rotate(0, speedFactor * direction * Time.deltaTime / 5, 0);
	}

	public void StartRewindEffect(float _speedFactor)
	{
		speedFactor = -_speedFactor;
	}

	public void StopRewindEffect()
	{
		speedFactor = 1.0f;
	}

	public void StartFastForwardEffect(float _speedFactor)
	{
		speedFactor = _speedFactor;
	}

	public void StopFastForwardEffect()
	{
		speedFactor = 1.0f;
	}
}

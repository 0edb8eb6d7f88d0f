/*
 * Shows or hides its GameObject once at start, depending on whether the aspect ratio reported by
 * QualityIndex reaches a configurable minimum.
 */
using UnityEngine;

public class AspectRatioVisibilityManager : MonoBehaviour
{
	public float minAspectRatioToBeVisible = 1.6f;

	private void Start()
	{
		if (QualityIndex.Instance.GetAspectRatio() < minAspectRatioToBeVisible)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}

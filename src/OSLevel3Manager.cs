/*
 * On each enable, fades its CanvasGroup's alpha from its current value to zero over 0.5s, then
 * deactivates its own object.
 */
using DG.Tweening;
using UnityEngine;

public class OSLevel3Manager : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0f, 0.5f).SetEase(Ease.InCubic).OnComplete(OnFadeComplete);
	}
	
	private void OnFadeComplete()
	{
		gameObject.SetActive(false);
	}
}

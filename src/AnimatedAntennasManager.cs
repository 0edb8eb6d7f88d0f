/*
 * Fades two antenna images in one after another, then hides both at once, in a loop; both start
 * transparent, and the sequence is killed on destroy.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedAntennasManager : MonoBehaviour
{
	public Image antenna0, antenna1;

	private Sequence animationSequence;

	private void Start()
	{
		antenna0.color = new Color(1f, 1f, 1f, 0f);
		antenna1.color = new Color(1f, 1f, 1f, 0f);
	}

	public void StartAnimation()
	{
		animationSequence = DOTween.Sequence();

		// Each cycle runs for 1s: antenna0 fades in (0.2s), pause (0.2s), antenna1 fades in
		// (0.2s), pause (0.2s), both snap to clear, pause (0.2s). 1000000 loops of 1s last about
		// 11.5 days.
		animationSequence.Append(antenna0.DOColor(new Color(1f, 1f, 1f, 1f), 0.2f).SetEase(Ease.OutExpo)).AppendInterval(0.2f).Append(antenna1.DOColor(new Color(1f, 1f, 1f, 1f), 0.2f).SetEase(Ease.OutExpo)).AppendInterval(0.2f).Append(antenna1.DOColor(new Color(1f, 1f, 1f, 0f), 0).SetEase(Ease.OutExpo)).AppendInterval(0f).Append(antenna0.DOColor(new Color(1f, 1f, 1f, 0f), 0f).SetEase(Ease.OutExpo)).AppendInterval(0.2f).SetLoops(1000000);
	}

	private void KillTweens()
	{
		animationSequence.Kill();
	}

	private void OnDestroy()
	{
		KillTweens();
	}
}

/*
 * Makes four engine images flicker independently by looping DOTween sequences on their colors.
 * Each sequence dips its image's alpha three times, each dip at its own depth and timing, and
 * returns it to full opacity after each dip. The sequences are rebuilt on every enable and killed
 * on disable, except while the application is quitting.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class AnimatedEngineManager : MonoBehaviour {
	public Image topLeftEngine;
	public Image topRightEngine;
	public Image bottomLeftEngine;
	public Image bottomRightEngine;

	/// <summary>
	/// Kept so OnDisable can kill the loops that OnEnable started.
	/// </summary>
	Sequence animationSequenceTopLeftEngine;
	Sequence animationSequenceTopRightEngine;
	Sequence animationSequenceBottomLeftEngine;
	Sequence animationSequenceBottomRightEngine;

	void OnEnable() {
		// Kill(false) in OnDisable leaves an image at whatever alpha it had reached, so each
		// enable resets all four to opaque white before the new sequences start.
		topLeftEngine.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		topRightEngine.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		bottomLeftEngine.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		bottomRightEngine.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		// New sequences are created on each enable, so killing the old ones in OnDisable keeps
		// loops from piling up on the same images.
		animationSequenceTopLeftEngine = DOTween.Sequence();
		animationSequenceTopRightEngine = DOTween.Sequence();
		animationSequenceBottomLeftEngine = DOTween.Sequence();
		animationSequenceBottomRightEngine = DOTween.Sequence();
		
		// Three dips to alpha 0.25, 0.3 and 0.35, each fading in 0.1 s after a delay, holding for
		// an interval, then returning to opaque in 0.1 s; OutExpo makes each change snap quickly
		// and settle.
		animationSequenceTopLeftEngine
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.25f), 0.1f).SetDelay(0.4f).SetEase(Ease.OutExpo))
			.AppendInterval(0.2f)
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.3f), 0.1f).SetDelay(0.8f).SetEase(Ease.OutExpo))
			.AppendInterval(0.3f)
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.35f), 0.1f).SetDelay(1.2f).SetEase(Ease.OutExpo))
			.AppendInterval(0.2f)
			.Append(topLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.SetLoops(1000000);

		// Starts with no delay, so this engine dims first; its dips are to 0.3, 0.25 and 0.35.
		animationSequenceTopRightEngine
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.3f), 0.1f).SetDelay(0.0f).SetEase(Ease.OutExpo))
			.AppendInterval(0.25f)
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.25f), 0.1f).SetDelay(0.3f).SetEase(Ease.OutExpo))
			.AppendInterval(0.3f)
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.35f), 0.1f).SetDelay(0.6f).SetEase(Ease.OutExpo))
			.AppendInterval(0.25f)
			.Append(topRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.SetLoops(1000000);

		// Shorter delays and holds than the top engines make this one flicker faster, dipping to
		// 0.2, 0.25 and 0.3.
		animationSequenceBottomLeftEngine
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.2f), 0.1f).SetDelay(0.2f).SetEase(Ease.OutExpo))
			.AppendInterval(0.15f)
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.25f), 0.1f).SetDelay(0.2f).SetEase(Ease.OutExpo))
			.AppendInterval(0.2f)
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.3f), 0.1f).SetDelay(0.4f).SetEase(Ease.OutExpo))
			.AppendInterval(0.15f)
			.Append(bottomLeftEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.SetLoops(1000000);

		// Deepest dips of the four (0.15, 0.1, 0.25), each after a 0.5 s delay.
		animationSequenceBottomRightEngine
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.15f), 0.1f).SetDelay(0.5f).SetEase(Ease.OutExpo))
			.AppendInterval(0.3f)
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.1f), 0.1f).SetDelay(0.5f).SetEase(Ease.OutExpo))
			.AppendInterval(0.2f)
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.25f), 0.1f).SetDelay(0.5f).SetEase(Ease.OutExpo))
			.AppendInterval(0.3f)
			.Append(bottomRightEngine.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.1f).SetEase(Ease.OutExpo))
			.SetLoops(1000000);
	}

	/// <summary>
	/// Sets the shared flag that makes OnDisable skip its cleanup during shutdown.
	/// </summary>
	void OnApplicationQuit() {
		AppManager.isQuitting = true;
	}

	void OnDisable() {
		if (AppManager.isQuitting) {
			return;
		}

		// Null checks cover a disable that happens before any OnEnable has built the sequences.
		if (null != animationSequenceTopLeftEngine) {
			animationSequenceTopLeftEngine.Kill(false);
		}
		
		if (null != animationSequenceTopRightEngine) {
			animationSequenceTopRightEngine.Kill(false);
		}
		
		if (null != animationSequenceBottomLeftEngine) {
			animationSequenceBottomLeftEngine.Kill(false);
		}
		
		if (null != animationSequenceBottomRightEngine) {
			animationSequenceBottomRightEngine.Kill(false);
		}
	}
}

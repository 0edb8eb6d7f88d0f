/*
 * Plays a scripted glitch sequence each time the object is enabled. A coroutine runs three bursts:
 * each lowers the frame rate, tweens the image-effect parameters up from zero, holds, tweens them
 * back down, then zeroes and hides the effects. The second burst is the strongest and the third
 * the weakest. A status event is broadcast as the second burst begins, and another just before the
 * third fades out. Every tween is kept in one list so that destruction can kill them all.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingSatlinkGlitchManager : MonoBehaviour
{
	private ImageEffectsSelector imageEffects;

	private const float fadeInTime = 0.1f;
	private const float fadeOutTime = 0.9f;

	/// <summary>
	/// Fade tweens from all bursts accumulate here and are removed only by KillTweens.
	/// </summary>
	private List<Tweener> tweens = new List<Tweener>();

	private void Start()
	{
		imageEffects = GetComponent<ImageEffectsSelector>();
	}

	private void OnEnable()
	{
		// OnEnable runs before Start, so the component is fetched here as well, because the
		// coroutine uses it at once. Disabling stops the coroutine, and re-enabling replays the
		// sequence from the top.
		imageEffects = GetComponent<ImageEffectsSelector>();

		StartCoroutine(GlitchEffects());
	}

	/// <summary>
	/// Zeroes every parameter the fades drive, plus horizontal shake, before hiding the effects.
	/// </summary>
	private void HideGlitches()
	{
		imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount = 0f;
		imageEffects.GetVideoGlitchShiftEffect().amount = 0f;
		imageEffects.GetBloomOptimizedEffect().intensity = 0f;
		imageEffects.GetNoiseAndScratchesEffect().grainSize = 0f;
		imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = 0f;
		imageEffects.GetAnalogGlitch20Effect()._colorDrift = 0f;
		imageEffects.GetAnalogGlitch20Effect()._horizontalShake = 0f;

		imageEffects.HideAllEffects();
	}

	/// <summary>
	/// Resets each parameter to zero and tweens it over fadeInTime to a base value times one
	/// factor: _amount for bloom and grain, _amounGlitchSM2 for jitter and drift, and
	/// _amountGlitchSM3 for spectrum offset and shift. With (0.4, 0.35, 0.15) the targets are bloom
	/// 0.68, grain 0.6, jitter 0.21, drift 0.049, and 0.15 for spectrum and shift.
	/// </summary>
	private void FadeInGlitches(float _amount, float _amounGlitchSM2, float _amountGlitchSM3)
	{
		imageEffects.ShowAllEffects();

		imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount, x => imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount = x, 1f * _amountGlitchSM3, fadeInTime).SetEase(Ease.InQuad));

		imageEffects.GetVideoGlitchShiftEffect().amount = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetVideoGlitchShiftEffect().amount, x => imageEffects.GetVideoGlitchShiftEffect().amount = x, 1f * _amountGlitchSM3, fadeInTime).SetEase(Ease.InQuad));

		imageEffects.GetBloomOptimizedEffect().intensity = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetBloomOptimizedEffect().intensity, x => imageEffects.GetBloomOptimizedEffect().intensity = x, 1.7f * _amount, fadeInTime).SetEase(Ease.InQuad));

		imageEffects.GetNoiseAndScratchesEffect().grainSize = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetNoiseAndScratchesEffect().grainSize, x => imageEffects.GetNoiseAndScratchesEffect().grainSize = x, 1.5f * _amount, fadeInTime).SetEase(Ease.InQuad));

		imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetAnalogGlitch20Effect()._scanLineJitter, x => imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = x, 0.6f * _amounGlitchSM2, fadeInTime).SetEase(Ease.InQuad));

		imageEffects.GetAnalogGlitch20Effect()._colorDrift = 0f;
		tweens.Add(DOTween.To(() => imageEffects.GetAnalogGlitch20Effect()._colorDrift, x => imageEffects.GetAnalogGlitch20Effect()._colorDrift = x, 0.14f * _amounGlitchSM2, fadeInTime).SetEase(Ease.InQuad));
	}

	/// <summary>
	/// Eases each parameter from its current value to zero. Every hold before this lasts at least
	/// 0.2s, so the 0.1s fade-ins have already finished.
	/// </summary>
	private void FadeOutGlitches()
	{
		tweens.Add(DOTween.To(() => imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount, x => imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount = x, 0f, fadeOutTime).SetEase(Ease.InQuad));

		tweens.Add(DOTween.To(() => imageEffects.GetVideoGlitchShiftEffect().amount, x => imageEffects.GetVideoGlitchShiftEffect().amount = x, 0f, fadeOutTime).SetEase(Ease.InQuad));

		tweens.Add(DOTween.To(() => imageEffects.GetBloomOptimizedEffect().intensity, x => imageEffects.GetBloomOptimizedEffect().intensity = x, 0f, fadeOutTime).SetEase(Ease.InQuad));

		tweens.Add(DOTween.To(() => imageEffects.GetNoiseAndScratchesEffect().grainSize, x => imageEffects.GetNoiseAndScratchesEffect().grainSize = x, 0f, fadeOutTime).SetEase(Ease.InQuad));

		tweens.Add(DOTween.To(() => imageEffects.GetAnalogGlitch20Effect()._scanLineJitter, x => imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = x, 0f, fadeOutTime).SetEase(Ease.InQuad));

		tweens.Add(DOTween.To(() => imageEffects.GetAnalogGlitch20Effect()._colorDrift, x => imageEffects.GetAnalogGlitch20Effect()._colorDrift = x, 0f, fadeOutTime).SetEase(Ease.InQuad));
	}

	/// <summary>
	/// Kills each recorded tween so that none keeps writing to the effects after the object is
	/// destroyed.
	/// </summary>
	private void KillTweens()
	{
		for (int i = 0; i < tweens.Count; i++)
		{
			tweens[i].Kill();
		}

		tweens.Clear();
	}

	private void OnDestroy()
	{
		KillTweens();
	}

	/// <summary>
	/// With the random waits at their bounds, the whole run takes between 5.45s and 6.35s.
	/// </summary>
	private IEnumerator GlitchEffects()
	{
		HideGlitches();

		yield return new WaitForSeconds(Utils.RandFloat(0.75f, 1f));

		FpsManager.Instance.SetFps(16, 0.25f);
		FadeInGlitches(0.4f, 0.35f, 0.15f);
		yield return new WaitForSeconds(Utils.RandFloat(0.3f, 0.4f));
		FadeOutGlitches();
		// Waiting the full fadeOutTime lets the fade-out finish before the frame rate is restored
		// and the effects are hidden.
		yield return new WaitForSeconds(fadeOutTime);
		FpsManager.Instance.ResetFps();
		HideGlitches();

		yield return new WaitForSeconds(Utils.RandFloat(0.5f, 0.75f));

		EventManager.Instance.BroadcastEvent("OnSatlinkLoadingStatusUpdate1");
		FpsManager.Instance.SetFps(13, 0.25f);
		FadeInGlitches(0.5f, 0.4f, 0.25f);
		yield return new WaitForSeconds(Utils.RandFloat(1f, 1.1f));
		FadeOutGlitches();
		yield return new WaitForSeconds(fadeOutTime);
		HideGlitches();
		FpsManager.Instance.ResetFps();

		// A gap of at most fadeInTime, so the third burst follows almost at once.
		yield return new WaitForSeconds(Utils.RandFloat(0f, fadeInTime));

		FpsManager.Instance.SetFps(15, 0.25f);
		FadeInGlitches(0.2f, 0.15f, 0.12f);
		yield return new WaitForSeconds(Utils.RandFloat(0.2f, 0.3f));
		EventManager.Instance.BroadcastEvent("OnSatlinkLoadingStatusUpdate2");
		FadeOutGlitches();
		yield return new WaitForSeconds(fadeOutTime);
		HideGlitches();
		FpsManager.Instance.ResetFps();
	}
}

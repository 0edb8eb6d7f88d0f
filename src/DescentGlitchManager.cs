/*
 * Plays a scripted series of screen glitch bursts on the ImageEffectsSelector of the same object
 * once it is enabled. GlitchEffects runs as a coroutine. For each burst it calls FadeInGlitches,
 * which turns all effects on and tweens five effect values up from zero over fadeInTime. Later,
 * FadeOutGlitches tweens those values back to zero over fadeOutTime. Between bursts the coroutine
 * lowers the frame rate through FpsManager. On disable, unless the application is quitting,
 * HideGlitches zeroes the values at once and hides every effect.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class DescentGlitchManager : MonoBehaviour {

    private ImageEffectsSelector imageEffects;

    /// <summary>
    /// fadeInTime is the length of each fade-in tween and fadeOutTime of each fade-out; both glitch
    /// delays are not used.
    /// </summary>
    const float fadeInTime = 0.5f;
    const float fadeOutTime = 1.0f;

	const float smallGlitchDelay = 5f;
	const float smallGlitchDuration = 2f;

	const float bigGlitchDelay = 8f;
	const float bigGlitchDuration = 5f;
	
	// Use this for initialization
	void OnEnable () {
        imageEffects = GetComponent<ImageEffectsSelector>();
        StartCoroutine(GlitchEffects());
	}

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable()
    {

        if (AppManager.isQuitting)
            return;

        HideGlitches();
    }

    /// <summary>
    /// Sets the five values straight to zero, with no tweens, before hiding every effect.
    /// </summary>
    void HideGlitches() {
		imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength = 0f;
		imageEffects.GetBloomOptimizedEffect().intensity = 0f;

		imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = 0f;
		imageEffects.GetAnalogGlitch20Effect()._colorDrift = 0f;
		imageEffects.GetAnalogGlitch20Effect()._horizontalShake = 0f;

		imageEffects.HideAllEffects();
    }

	/// <summary>
	/// _amount scales bloom intensity, _amounGlitchSM2 scales the three analog glitch values, and
	/// _amountGlitchSM3 scales the spectrum offset strength. For example, (0.5, 0.5, 0.06) targets
	/// bloom 0.5, jitter 0.35, drift 0.1, shake 0.05 and strength 0.03.
	/// </summary>
	void FadeInGlitches(float _amount, float _amounGlitchSM2, float _amountGlitchSM3) {
		imageEffects.ShowAllEffects();
   
		// Each value is zeroed before its tween, so a fade-in always starts from nothing rather
		// than from what a previous burst left.
		imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength = 0f;
		DOTween.To(() => { return imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength; }, 
			x => { imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength = x; }, 0.5f * _amountGlitchSM3, fadeInTime).SetEase(Ease.InQuad);

		imageEffects.GetBloomOptimizedEffect().intensity = 0f;
		DOTween.To(() => { return imageEffects.GetBloomOptimizedEffect().intensity; }, 
			x => { imageEffects.GetBloomOptimizedEffect().intensity = x; }, 1f * _amount, fadeInTime).SetEase(Ease.InQuad);

        imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = 0f;
		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._scanLineJitter; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = x; }, 0.7f * _amounGlitchSM2, fadeInTime).SetEase(Ease.InQuad);

		imageEffects.GetAnalogGlitch20Effect()._colorDrift = 0f;
		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._colorDrift; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._colorDrift = x; }, 0.2f * _amounGlitchSM2, fadeInTime).SetEase(Ease.InQuad);

        imageEffects.GetAnalogGlitch20Effect()._horizontalShake = 0f;
		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._horizontalShake; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._horizontalShake = x; }, 0.1f * _amounGlitchSM2, fadeInTime).SetEase(Ease.InQuad);
	}

	/// <summary>
	/// These tweens start from the current values and leave the effects shown, only at zero.
	/// </summary>
	void FadeOutGlitches() {		
		DOTween.To(() => { return imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength; }, 
			x => { imageEffects.GetVideoGlitchSpectrumOffsetEffect().strength = x; }, 0f, fadeOutTime).SetEase(Ease.InQuad);
		
		DOTween.To(() => { return imageEffects.GetBloomOptimizedEffect().intensity; }, 
			x => { imageEffects.GetBloomOptimizedEffect().intensity = x; }, 0f, fadeOutTime).SetEase(Ease.InQuad);
		
		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._scanLineJitter; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._scanLineJitter = x; }, 0f, fadeOutTime).SetEase(Ease.InQuad);

		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._colorDrift; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._colorDrift = x; }, 0f, fadeOutTime).SetEase(Ease.InQuad);

		DOTween.To(() => { return imageEffects.GetAnalogGlitch20Effect()._horizontalShake; }, 
			x => { imageEffects.GetAnalogGlitch20Effect()._horizontalShake = x; }, 0f, fadeOutTime).SetEase(Ease.InQuad);

    }

    /// <summary>
    /// Timeline from enable: bursts begin at 0.2 s (fading out at 1.2 s), 5.0 s (out at 7.0 s) and
    /// 13.0 s (out at 15.25 s). The frame rate is set to 24 at 8.0 s and to 9 at 13.25 s. At 16.25
    /// s it is set to 6 and the strongest burst starts, which this coroutine never fades out.
    /// </summary>
    private IEnumerator GlitchEffects() {

		yield return new WaitForSeconds(0.2f);	
		FadeInGlitches(0.5f, 0.5f, 0.06f);
		yield return new WaitForSeconds(fadeOutTime);
		FadeOutGlitches();	

		yield return new WaitForSeconds(3.8f);	
		FadeInGlitches(0.6f, 0.6f, 0.1f);
		yield return new WaitForSeconds(smallGlitchDuration);
		FadeOutGlitches();	

		yield return new WaitForSeconds(fadeOutTime);
		FpsManager.Instance.SetFps(24, 0.0f);
		
		yield return new WaitForSeconds(5f);
		FadeInGlitches(0.6f, 0.6f, 0.25f);
		yield return new WaitForSeconds(0.25f);
		FpsManager.Instance.SetFps(9, 1f);
		
		yield return new WaitForSeconds(smallGlitchDuration);
		FadeOutGlitches();	

		yield return new WaitForSeconds(fadeOutTime);
		FpsManager.Instance.SetFps(6, 1f);

        FadeInGlitches(1f, 0.8f, 1f);
    }
}

/*
 * Fades an overlay by tweening the alpha of the first Image in this object's children. FadeIn runs
 * alpha from 0 to 1 and FadeOut from 1 to 0. Each one stores the caller's callback, activates the
 * image and passes FadeAlpha a private done handler, which runs that callback. GetFaderState reads
 * the live alpha to report Opaque, Transparent or Busy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;

public class FaderManager : MonoBehaviour
{
	/// <summary>
	/// Looked up lazily by Initialize, which FadeIn, FadeOut and Reset each call first, so they
	/// work even before Start.
	/// </summary>
	private Image imageFade;
	private DG.Tweening.TweenCallback fadeOutCallback;
	private DG.Tweening.TweenCallback fadeInCallback;
	private float fadeInDuration = 0.5f;
	private float fadeOutDuration = 0.5f;

	// game loop functions

	private void Start()
	{
		Initialize();
	}

	// public functions

	public FadeState GetFaderState()
	{
		// Approximately tolerates float error at the two ends of a tween, and any alpha between
		// them reports Busy.
		if(Mathf.Approximately(imageFade.color.a,1.0f))
		{
			return FadeState.Opaque;
		}
		else if(Mathf.Approximately(imageFade.color.a,0.0f))
		{
			return FadeState.Transparent;
		}
		else
		{
			return FadeState.Busy;
		}
	}

	public void SetFadeInDuration(float _duration)
	{
		fadeInDuration = _duration;
	}

	public void SetFadeOutDuration(float _duration)
	{
		fadeOutDuration = _duration;
	}

	public float GetFadeInDuration()
	{
		return fadeInDuration;
	}

	public float GetFadeOutDuration()
	{
		return fadeOutDuration;
	}

	// private functions

	private void Initialize()
	{
		if(null == imageFade)
		{
			imageFade = this.gameObject.GetComponentInChildren<Image>();
		}
	}

	public void FadeOut(DG.Tweening.TweenCallback _callback = null)
	{
		Initialize();
		fadeOutCallback = _callback;
		imageFade.gameObject.SetActive(true);
		// Once alpha reaches 0, FadeOutDone deactivates the image before it runs the stored
		// callback.
		imageFade.FadeAlpha(1.0f,0.0f,fadeOutDuration,FadeOutDone);
	}

	public void Reset()
	{
		Initialize();
		imageFade.gameObject.SetActive(false);
	}

	public void FadeIn(DG.Tweening.TweenCallback _callback = null)
	{
		Initialize();
		fadeInCallback = _callback;
		imageFade.gameObject.SetActive(true);
		imageFade.FadeAlpha(0.0f,1.0f,fadeInDuration,FadeInDone);
	}

	private void FadeOutDone()
	{
		imageFade.gameObject.SetActive(false);
		if(null != fadeOutCallback)
		{
			fadeOutCallback();
		}
	}

	private void FadeInDone()
	{
		if(null != fadeInCallback)
		{
			fadeInCallback();
		}
	}
} // class FaderManager

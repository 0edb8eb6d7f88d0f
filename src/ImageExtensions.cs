using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fades used by FaderManager.
/// </summary>
public static class ImageExtensions
{
	/// <summary>
	/// Sets the image's alpha to _from and fades it to _to over _duration, then calls _onDone.
	/// The fade runs as a coroutine on the image, not as a tween, so DOTween.KillAll (as the
	/// loaders call it once the next scene is up) does not stop the new scene's fade. A running
	/// fade on the image is stopped first, so a new fade replaces the old one and the old one's
	/// callback never runs after it.
	/// </summary>
	public static void FadeAlpha(this Image _image, float _from, float _to, float _duration, TweenCallback _onDone)
	{
		_image.StopAllCoroutines();

		SetAlpha(_image, _from);

		_image.StartCoroutine(Fade(_image, _from, _to, _duration, _onDone));
	}

	private static IEnumerator Fade(Image _image, float _from, float _to, float _duration, TweenCallback _onDone)
	{
		float elapsed = 0.0f;

		while (elapsed < _duration)
		{
			yield return null;

			elapsed += Time.deltaTime;
			SetAlpha(_image, Mathf.Lerp(_from, _to, Mathf.Clamp01(elapsed / _duration)));
		}

		SetAlpha(_image, _to);

		if (null != _onDone)
		{
			_onDone();
		}
	}

	private static void SetAlpha(Image _image, float _alpha)
	{
		Color color = _image.color;
		color.a = _alpha;
		_image.color = color;
	}
}

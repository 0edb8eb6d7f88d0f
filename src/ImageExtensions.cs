using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fades used by FaderManager.
/// </summary>
public static class ImageExtensions
{
	/// <summary>
	/// Sets the image's alpha to _from and tweens it to _to over _duration, then calls _onDone.
	/// A running tween on the image is killed first, so a new fade replaces the old one and the old
	/// one's callback never runs after it.
	/// </summary>
	public static Tweener FadeAlpha(this Image _image, float _from, float _to, float _duration, TweenCallback _onDone)
	{
		_image.DOKill();

		Color color = _image.color;
		color.a = _from;
		_image.color = color;

		return _image.DOFade(_to, _duration).SetEase(Ease.Linear).OnComplete(_onDone);
	}
}

/*
 * Slides a mail button in from the right two seconds after each enable, plays a sound and starts
 * looping shake, fade and scale animations. Hiding finishes those loops and slides the button back
 * out. The isInteractable flag links the two paths: hiding clears it, which cancels a pending show
 * and blocks a second hide, and enabling sets it again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MailButtonManager : MonoBehaviour
{
	public Image animationLayer;
	public Button button;
	
	private Tween angleAnimationTween;

	private float horizontalOffset = 256f;

	private Vector2 shownPosition;

	private bool isInteractable = true;

	private void Awake()
	{
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		// Starts the button shifted off to the right by the offset; showing slides it back to where
		// it was placed.
		shownPosition = rectTransform.anchoredPosition;
		rectTransform.anchoredPosition += new Vector2(horizontalOffset, 0f);
	}

	private void OnEnable()
	{
		isInteractable = true;
		StartCoroutine(AnimateButtonShow());
	}

	private IEnumerator AnimateButtonShow()
	{
		yield return new WaitForSeconds(2f);

		// Hidden before it showed, it stays hidden.
		if (!isInteractable)
		{
			yield break;
		}

		AudioManager.Instance.PlaySfx("got_mail");

		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

		rectTransform.DOAnchorPos(shownPosition, 0.75f, true).SetEase(Ease.OutBack);

		// Shakes only around z, 1.25s per loop. The handle is kept so that hide and disable can
		// complete it.
		angleAnimationTween = button.transform.DOShakeRotation(1.25f, new Vector3(0f, 0f, 50), 40, 10f).SetEase(Ease.OutBack).SetLoops(1000000);

		Color startColor = animationLayer.color;

		startColor.a = 1f;

		animationLayer.color = startColor;

		Color endColor = startColor;

		endColor.a = 0f;

		// The overlay pulses: each 1.25s loop fades it from opaque to clear while it grows to 1.25
		// scale, then it restarts.
		animationLayer.DOColor(endColor, 1.25f).SetEase(Ease.OutBack).SetLoops(1000000);

		animationLayer.transform.DOScale(1.25f, 1.25f).SetEase(Ease.OutBack).SetLoops(1000000);
	}

	private IEnumerator AnimateButtonHide()
	{
		// Completing snaps the looping tweens to their end state before the overlay is
		// deactivated.
		angleAnimationTween.Complete();
		animationLayer.DOComplete();
		animationLayer.gameObject.SetActive(false);

		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

		rectTransform.DOAnchorPos(shownPosition + new Vector2(horizontalOffset, 0), 0.75f, true).SetEase(Ease.InBack);

		yield return null;
	}

	/// <summary>
	/// DOComplete targets the overlay image only, so DOKill on its transform is what stops the
	/// scale pulse.
	/// </summary>
	private void OnDisable()
	{
		angleAnimationTween.Complete();
		animationLayer.DOComplete();
		animationLayer.transform.DOKill();
	}

	public void HideButton()
	{
		// Guards against hiding twice; each enable clears it for the next show.
		if (isInteractable)
		{
			isInteractable = false;
			StartCoroutine(AnimateButtonHide());
		}
	}

	public bool IsInteractable()
	{
		return isInteractable;
	}
}

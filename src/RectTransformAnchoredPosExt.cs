using UnityEngine;
using DG.Tweening;

/// <summary>
/// Extra tweenable offsets on top of a chat bubble's anchoredPosition. Initialize captures the
/// position the layout gave the bubble; from then on UpdateCustom places it at that position plus
/// its own Offset1 plus the two offsets shared by every bubble (Offset2 follows the storyline
/// offset of the transmission, Offset3 the scroll position). Before Initialize the layout keeps
/// placing the bubble and UpdateCustom leaves it alone.
/// </summary>
public class RectTransformAnchoredPosExt : MonoBehaviour
{
	private static Vector2 offset2 = new Vector2(0f, 0f);
	private static Vector2 offset3 = new Vector2(0f, 0f);

	public static Vector2 Offset2
	{
		set { offset2 = value; }
	}

	public static Vector2 Offset3
	{
		set { offset3 = value; }
	}

	public Vector2 Offset1 { get; set; }

	private Vector2 initial = new Vector2(0f, 0f);

	public Vector2 Initial
	{
		get { return initial; }
	}

	private bool initialized = false;
	private RectTransform rectTransform;
	private Tweener offset1Tween;

	public void Initialize()
	{
		rectTransform = GetComponent<RectTransform>();
		initial = rectTransform.anchoredPosition;
		initialized = true;
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// Keeps the last tween of Offset1 so that DOCompleteOffset1 can finish it.
	/// </summary>
	public void SetOffset1Tween(Tweener _tween)
	{
		offset1Tween = _tween;
	}

	/// <summary>
	/// Jumps the running Offset1 tween, if any, to its end value.
	/// </summary>
	public void DOCompleteOffset1()
	{
		if (null != offset1Tween)
		{
			offset1Tween.Complete();
			offset1Tween = null;
		}
	}

	public void UpdateCustom()
	{
		if (initialized)
		{
			rectTransform.anchoredPosition = initial + Offset1 + offset2 + offset3;
		}
	}

	private void OnDestroy()
	{
		// The list drops and destroys its oldest bubble; its tween must not write to it afterwards.
		if (null != offset1Tween)
		{
			offset1Tween.Kill();
			offset1Tween = null;
		}
	}
}

/*
 * Slides and fades a popup in whenever it is enabled, and out when Hide is called, deactivating
 * its object when the hide slide ends. Awake records the resting anchored position. Every show and
 * every hide is computed from that position, so an interrupted tween cannot shift where the popup
 * settles.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class PurchasePopupAnimation : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    private RectTransform popupRect;
    
    const float showAnimationTime = 0.75f;
    const float hideAnimationTime = 0.35f;

    public float showAnimationOffsetX = -90.0f;
    public float hideAnimationOffsetX = -60.0f;

    public float showAnimationOffsetY = -90.0f;
    public float hideAnimationOffsetY = -60.0f;

    private Vector2 originalAnchoredPos;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        popupRect = GetComponent<RectTransform>();
        originalAnchoredPos = popupRect.anchoredPosition;
    }

    private void OnEnable()
    {
        Show();
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        popupRect.DOComplete();
        canvasGroup.DOComplete();
    }

    void Show()
    {
        // With the default offsets of -90, the popup starts 90 units right of and 90 above its
        // rest position, then slides back to rest over 0.75 seconds.
        popupRect.anchoredPosition = originalAnchoredPos + new Vector2(-showAnimationOffsetX, -showAnimationOffsetY);
        popupRect.DOAnchorPos(popupRect.anchoredPosition + new Vector2(showAnimationOffsetX, showAnimationOffsetY), showAnimationTime).SetEase(Ease.OutCubic);

        canvasGroup.alpha = 0.0f;
        DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1.00f, showAnimationTime).SetEase(Ease.OutCubic).SetTarget(canvasGroup);
    }

    public void Hide()
    {
        // Completing the show tweens first keeps them from fighting the hide tweens over position
        // and alpha.
        popupRect.DOComplete();

        popupRect.anchoredPosition = originalAnchoredPos;
        // With the defaults of -60, the popup moves from rest to 60 units right and 60 up over
        // 0.35 seconds. The OnComplete deactivation then triggers OnDisable.
        popupRect.DOAnchorPos(popupRect.anchoredPosition + new Vector2(-hideAnimationOffsetX, -hideAnimationOffsetY), hideAnimationTime).SetEase(Ease.InCubic).OnComplete(OnHideComplete);

        canvasGroup.DOComplete();

        canvasGroup.alpha = 1.0f;
        DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0.00f, hideAnimationTime).SetEase(Ease.InCubic).SetTarget(canvasGroup);
    }

    void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    public float GetHideAnimationTime()
    {
        return hideAnimationTime;
    }
}

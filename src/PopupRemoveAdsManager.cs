/*
 * Shows the remove-ads offer. On enable it plays a sound, fades the transmission and panel canvas
 * groups to 0.35 alpha, and fills the title with the localized price from the purchase manager.
 * Closing logs analytics and fades the groups back while the hide animation plays, then
 * deactivates the popup and broadcasts OnRemoveAdsOfferDismissed. Accepting logs, hides the
 * animation and hands off to the purchasing flow through OnUserPurchaseIntent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

public class PopupRemoveAdsManager : MonoBehaviour
{
    public TextMeshProUGUI removeAdsTitleText;

    public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;

    // -----------------------------------

    private PurchasePopupAnimation popupAnimation;
    /// <summary>
    /// Cached in OnEnable. It is null when no product data comes back; the title then keeps its
    /// existing text and both close and proceed skip their analytics calls.
    /// </summary>
    private Product productData;


    // -----------------------------------

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    // ------------------

    void Awake()
    {
        popupAnimation = GetComponent<PurchasePopupAnimation>();
    }

    // ------------

    void OnDisable()
    {
        if (AppManager.isQuitting) return;

        EventManager.Instance.StopListening("OnSystemBackButton", OnSystemBackButton);
    }

    // ------------

    void OnEnable()
    {
        AudioManager.Instance.PlaySfx("popup_appear");

        if (null != transmissionCanvasGroup)
        {
            // Tweens alpha from its current value to 0.35 over 0.25 s with linear easing.
            DOTween.To(() => transmissionCanvasGroup.alpha,
                       x => transmissionCanvasGroup.alpha = x,
                       0.35f,
                       0.25f).SetEase(Ease.Linear);
        }

        if (null != panelCanvasGroup)
        {
            DOTween.To(() => panelCanvasGroup.alpha,
                       x => panelCanvasGroup.alpha = x,
                       0.35f,
                       0.25f).SetEase(Ease.Linear);
        }

        EventManager.Instance.StartListening("OnSystemBackButton", OnSystemBackButton);

        productData = PurchaseManager.Instance.GetProductData(TransactionType.RemoveAds);
        if (null != productData)
        {
            // The title is the localized pay word, a space, then the price and the ISO currency
            // code with no space between them; price 2.99 and code USD give "<pay> 2.99USD".
            removeAdsTitleText.SetText(Strings.Instance.GetString("pay") + " " + productData.metadata.localizedPrice.ToString() + productData.metadata.isoCurrencyCode);
        }
    }

    // ------------

    private void OnSystemBackButton()
    {
        OnCloseClick();
    }

    // -----------------------------------

    public void OnCloseClick()
    {
        if (null != productData)
        {
            UnityAnalyticsWrapper.LogEvent(EventName.iapOfferClose.ToString(),
                                           ParamName.productName.ToString(),
                                           productData.definition.id,
                                           false);

            GoogleAnalyticsWrapper.LogEvent(EventName.iapOffer.ToString(),
                                            EventName.iapOfferClose.ToString(),
                                            productData.definition.id,
                                            false);
        }

        if (null != transmissionCanvasGroup)
        {
            // The fade back to full alpha uses the hide animation time, so it ends together with
            // the popup's hide animation.
            DOTween.To(() => transmissionCanvasGroup.alpha,
                       x => transmissionCanvasGroup.alpha = x,
                       1f,
                       popupAnimation.GetHideAnimationTime()).SetEase(Ease.Linear);
        }

        if (null != panelCanvasGroup)
        {
            DOTween.To(() => panelCanvasGroup.alpha,
                       x => panelCanvasGroup.alpha = x,
                       1f,
                       popupAnimation.GetHideAnimationTime()).SetEase(Ease.Linear);
        }

        popupAnimation.Hide();

        // Invoke finds the method by its string name, so renaming OnCloseClickComplete breaks this
        // call without a compile error; the delay matches the fades above.
        Invoke("OnCloseClickComplete", popupAnimation.GetHideAnimationTime());
    }

    // ------------

    private void OnCloseClickComplete()
    {
        gameObject.SetActive(false);

        // Dismissal is broadcast only after the popup is already inactive.
        EventManager.Instance.BroadcastEvent("OnRemoveAdsOfferDismissed");
    }

    // ------------

    public void OnRemoveAdsClick()
    {
        if (null != productData)
        {
            UnityAnalyticsWrapper.LogEvent(EventName.iapOfferProceed.ToString(),
                                           ParamName.productName.ToString(),
                                           productData.definition.id,
                                           false);

            GoogleAnalyticsWrapper.LogEvent(EventName.iapOffer.ToString(),
                                            EventName.iapOfferProceed.ToString(),
                                            productData.definition.id,
                                            false);
        }

        popupAnimation.Hide();

        // The prelude action and transaction type are both set before the purchase intent is
        // broadcast.
        PurchasingViewManager.SetPlayerPurchasePreludeActionType(PlayerPurchasePreludeActionType.RemoveAds);

        PurchasingViewManager.SetTransactionType(TransactionType.RemoveAds);
        
        EventManager.Instance.BroadcastEvent("OnUserPurchaseIntent");
    }
}

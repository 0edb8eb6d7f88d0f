/*
 * Runs the same offer flow as the combo popup without the ad option. On enable it fades the
 * background canvas groups to 0.35 over 0.25 seconds, loads the full-unlock product (the price-cut
 * variant if Save says so) and shows its price. Closing logs analytics, fades the alphas back to 1
 * over the hide animation's duration, then after that delay deactivates and broadcasts
 * OnUnlockIapOfferDismissed. Unlock-now logs, hides the animation, sets the transaction type and
 * broadcasts a purchase intent, leaving the GameObject active.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;


public class PopupUnlockIapManager : MonoBehaviour
{
	// references
	public TMPro.TextMeshProUGUI iapTitleText;
	public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;

    
    // components
    private PurchasePopupAnimation popupAnimation;


	// instance values
	private Product	productData;


    private void OnApplicationQuit ()
    {
        AppManager.isQuitting = true;
    }


	private void Awake ()
	{
		// Cached here because the close and unlock handlers call Hide and GetHideAnimationTime on
		// it.
		popupAnimation = GetComponent<PurchasePopupAnimation> ();
	}


	private void OnDisable ()
    {
        if ( AppManager.isQuitting ) return;

        EventManager.Instance.StopListening( EventName.OnSystemBackButton.ToString(), OnSystemBackButton ); 
	}


	private void OnEnable ()
	{
		AudioManager.Instance.PlaySfx ( "popup_appear" );

		if ( null != transmissionCanvasGroup )
		{
			DOTween.To ( ()=> transmissionCanvasGroup.alpha, x=> transmissionCanvasGroup.alpha = x, 0.35f, 0.25f ).SetEase ( Ease.Linear );
		}

		if ( null != panelCanvasGroup )
		{
			DOTween.To ( ()=> panelCanvasGroup.alpha, x=> panelCanvasGroup.alpha = x, 0.35f, 0.25f ).SetEase ( Ease.Linear );
		}

		EventManager.Instance.StartListening ( EventName.OnSystemBackButton.ToString(), OnSystemBackButton ); 

		if ( Save.Persistent.IsPriceCut () )
		{
			productData = PurchaseManager.Instance.GetProductData ( TransactionType.FullUnlockPriceCut );
		}
		else
		{
			productData = PurchaseManager.Instance.GetProductData ( TransactionType.FullUnlock );
		}

		// Null product data leaves the title unchanged and skips the handlers' analytics calls;
		// price and currency code are joined without a space.
		if ( null != productData )
		{
			iapTitleText.SetText ( Strings.Instance.GetString( "pay" ) + " " + productData.metadata.localizedPrice.ToString() + productData.metadata.isoCurrencyCode );
		}
	}


	private void OnSystemBackButton ()
	{
		OnCloseClick ();
	}


	public void OnCloseClick ()
	{
		if ( null != productData )
		{
			UnityAnalyticsWrapper.LogEvent ( EventName.iapOfferClose.ToString(), ParamName.productName.ToString(), productData.definition.id );
			GoogleAnalyticsWrapper.LogEvent ( EventName.iapOffer.ToString(), EventName.iapOfferClose.ToString(), productData.definition.id );		
		}

		if ( null != transmissionCanvasGroup )
		{
			DOTween.To ( ()=> transmissionCanvasGroup.alpha, x=> transmissionCanvasGroup.alpha = x, 1, popupAnimation.GetHideAnimationTime() ).SetEase ( Ease.Linear );
		}

		if ( null != panelCanvasGroup )
		{
			DOTween.To ( ()=> panelCanvasGroup.alpha, x=> panelCanvasGroup.alpha = x, 1, popupAnimation.GetHideAnimationTime() ).SetEase ( Ease.Linear );
		}

		popupAnimation.Hide ();
		// Deferred by the hide duration through a name-based Invoke, so OnCloseClickComplete must
		// keep its exact name.
		this.Invoke ( "OnCloseClickComplete", popupAnimation.GetHideAnimationTime() );
	}


	private void OnCloseClickComplete ()
	{
		gameObject.SetActive ( false );
		EventManager.Instance.BroadcastEvent ( EventName.OnUnlockIapOfferDismissed.ToString() );
	}


	public void OnUnlockNowClick ()
	{
		if ( null != productData )
		{
			UnityAnalyticsWrapper.LogEvent ( EventName.iapOfferProceed.ToString(), ParamName.productName.ToString(), productData.definition.id );
			GoogleAnalyticsWrapper.LogEvent ( EventName.iapOffer.ToString(), EventName.iapOfferProceed.ToString(), productData.definition.id );		
		}

		popupAnimation.Hide ();

		// The transaction type is set before OnUserPurchaseIntent goes out so listeners pick up
		// the matching product.
		if ( Save.Persistent.IsPriceCut () )
		{
			PurchasingViewManager.SetTransactionType ( TransactionType.FullUnlockPriceCut );
		}
		else
		{
			PurchasingViewManager.SetTransactionType ( TransactionType.FullUnlock );
		}

		EventManager.Instance.BroadcastEvent ( EventName.OnUserPurchaseIntent.ToString() );
	}
}

/*
 * Runs the unlock offer popup that pairs an in-app purchase with a watch-an-ad option. On enable
 * it fades two background canvas groups to 0.35, picks the full-unlock product (the price-cut
 * variant when Save reports one) and writes its price into the title. Each exit path calls Hide on
 * the PurchasePopupAnimation cached in Awake. Close and watch-ad wait the hide duration through
 * Invoke before deactivating and broadcasting their event, while unlock-now sets the transaction
 * type and broadcasts a purchase intent without deactivating.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;


public class PopupUnlockComboManager : MonoBehaviour
{
    // references
    public TMPro.TextMeshProUGUI adsDetailsText;
    public TMPro.TextMeshProUGUI iapTitleText;
    public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;


    // components
    private PurchasePopupAnimation popupAnimation;


    // instance values
    private Product productData;


    /// <summary>
    /// All click handlers call popupAnimation, so it has to be cached before they can run.
    /// </summary>
    private void Awake ()
    {
    	popupAnimation = GetComponent<PurchasePopupAnimation> ();
    }


    private void OnApplicationQuit ()
    {
        AppManager.isQuitting = true;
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
			// Linear fade over 0.25 seconds from the current alpha to 0.35.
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

		// With no product data the title keeps its existing text, and the analytics calls in the
		// click handlers are skipped.
		if ( null != productData )
		{
			// Price and currency code are joined with no space, e.g. 4.99 and USD give "4.99USD"
			// after the translated pay word.
			iapTitleText.SetText ( Strings.Instance.GetString( "pay" ) + " " + productData.metadata.localizedPrice.ToString() + productData.metadata.isoCurrencyCode );
		}
	}



	public void SetAdsDetailText ( string _text )
	{
		adsDetailsText.SetText ( _text );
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
			// Alpha returns to 1 over the same time the hide animation takes, so both finish
			// together.
			DOTween.To ( ()=> transmissionCanvasGroup.alpha, x=> transmissionCanvasGroup.alpha = x, 1, popupAnimation.GetHideAnimationTime() ).SetEase ( Ease.Linear );
		}

		if ( null != panelCanvasGroup )
		{
			DOTween.To ( ()=> panelCanvasGroup.alpha, x=> panelCanvasGroup.alpha = x, 1, popupAnimation.GetHideAnimationTime() ).SetEase ( Ease.Linear );
		}

		popupAnimation.Hide ();
		// Invoke finds the method by name, so renaming OnCloseClickComplete breaks this without a
		// compile error.
		this.Invoke ( "OnCloseClickComplete", popupAnimation.GetHideAnimationTime() );
	}


	private void OnCloseClickComplete ()
	{
		gameObject.SetActive ( false );
		EventManager.Instance.BroadcastEvent ( EventName.OnUnlockComboOfferDismissed.ToString() );
	}


	public void OnUnlockNowClick ()
	{
		if ( null != productData )
		{
			UnityAnalyticsWrapper.LogEvent ( EventName.iapOfferProceed.ToString(), ParamName.productName.ToString(), productData.definition.id );
			GoogleAnalyticsWrapper.LogEvent ( EventName.iapOffer.ToString(), EventName.iapOfferProceed.ToString(), productData.definition.id );		
		}

		// This handler neither deactivates the GameObject nor fades the canvas groups back.
		popupAnimation.Hide ();

		if ( Save.Persistent.IsPriceCut () )
		{
			// Set before the broadcast so purchase listeners read the matching transaction type.
			PurchasingViewManager.SetTransactionType ( TransactionType.FullUnlockPriceCut );
		}
		else
		{
			PurchasingViewManager.SetTransactionType ( TransactionType.FullUnlock );
		}

		EventManager.Instance.BroadcastEvent ( EventName.OnUserPurchaseIntent.ToString() );
	}


	public void OnWatchAdClick ()
	{
		popupAnimation.Hide ();
		// Unlike close, no alphas are restored and no analytics are logged; the ad intent is
		// broadcast only after deactivation, one hide duration later.
		this.Invoke ( "OnWatchAdClickComplete", popupAnimation.GetHideAnimationTime() );
	}


	private void OnWatchAdClickComplete ()
	{
		gameObject.SetActive ( false );
		EventManager.Instance.BroadcastEvent ( EventName.OnUserAdViewIntent.ToString() );
	}
}

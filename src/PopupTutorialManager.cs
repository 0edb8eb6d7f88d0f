/*
 * Dims two background canvas groups to 0.35 while the tutorial popup is active, plays an appear
 * sound and lets the system back button close it. Closing only deactivates the GameObject;
 * OnDisable then restores both alphas to 1 and removes the back-button listener, so any way of
 * hiding the popup undoes the dimming, except during app quit.
 */
using UnityEngine;
using DG.Tweening;

public class PopupTutorialManager : MonoBehaviour
{
	// components
	public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;


    private void OnApplicationQuit ()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable ()
    {
        if ( AppManager.isQuitting ) return;

        if ( null != transmissionCanvasGroup )
        {
            transmissionCanvasGroup.alpha = 1f;
        }

        if ( null != panelCanvasGroup )
        {
            panelCanvasGroup.alpha = 1f;
        }

        EventManager.Instance.StopListening( EventName.OnSystemBackButton.ToString(), OnSystemBackButton ); 
    }


	private void OnEnable ()
	{
		if ( null != transmissionCanvasGroup )
		{
            transmissionCanvasGroup.alpha = 0.35f;
		}

		if ( null != panelCanvasGroup )
		{
			panelCanvasGroup.alpha = 0.35f;
		}

		AudioManager.Instance.PlaySfx ( "popup_appear", true );
		EventManager.Instance.StartListening ( EventName.OnSystemBackButton.ToString(), OnSystemBackButton ); 
	}


	private void OnSystemBackButton ()
	{
		OnCloseClick ();
	}


	public void OnCloseClick ()
	{
		gameObject.SetActive( false );
	}
}

/*
 * Drives the settings popup. On enable it fills the labels for version, language, text speed,
 * window mode and censoring, dims two background canvas groups, subscribes to back-button and
 * language-change events, and hides feature-gated blocks. Click handlers cycle each setting, store
 * it in SaveManager, PlayerPrefs or Language, refresh the matching label and broadcast events
 * through EventManager. The static isFullscreen flag stays at its default of true until
 * ReadWindowModeSettings loads it. Closing restores the canvas alphas and deactivates the
 * GameObject, which makes OnDisable remove both listeners.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsManager : MonoBehaviour
{
	/// <summary>
	/// Shared across the app; ReadWindowModeSettings loads it from PlayerPrefs and
	/// OnWindowModeChange flips and persists it.
	/// </summary>
	public static bool		isFullscreen = true;


	// references
	public GameObject restorePurchaseBlock;
	public GameObject censoringBlock;
	public GameObject signInBlock;
	public GameObject signInButton;
	public GameObject signOutButton;
	public GameObject windowModeBlock;
	public Slider sfxSlider;
	public Slider musicSlider;
    public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;
    public TMPro.TextMeshProUGUI languageName;
	public TMPro.TextMeshProUGUI speedName;
	public TMPro.TextMeshProUGUI windowModeName;
	public TMPro.TextMeshProUGUI censoringText;
	public TMPro.TextMeshProUGUI version;


	// static methods
	public static void ReadWindowModeSettings()
	{
		// On first run no pref exists, so it is seeded from the current screen state; after that
		// the stored value wins over Screen.fullScreen.
		if ( !PlayerPrefs.HasKey ( "isFullscreen" ) )
		{
			if ( Screen.fullScreen )
			{
				PlayerPrefs.SetInt ( "isFullscreen", 1 );
			}
			else
			{
				PlayerPrefs.SetInt ( "isFullscreen", 0 );
			}
		}

		// Any stored value other than 1 reads as windowed.
		isFullscreen = PlayerPrefs.GetInt ( "isFullscreen" ) == 1;
	}


	// instance methods

    private void OnApplicationQuit ()
    {
        // Lets OnDisable tell teardown at quit apart from an ordinary hide.
        AppManager.isQuitting = true;
    }

    private void OnDisable ()
    {
        // During quit, unsubscribing is skipped so shutdown does not reach into
        // EventManager.Instance.
        if ( AppManager.isQuitting ) return;

        EventManager.Instance.StopListening ( EventName.OnSystemBackButton.ToString(), OnSystemBackButton );
		EventManager.Instance.StopListening ( EventName.OnLanguageChange.ToString(), OnLanguageChange );
	}


    private void OnEnable ()
	{
		// App version and feature-set code are joined with no separator, e.g. "1.4" and "B" give
		// "(1.4B)".
		version.SetText ( "(" + App42.Instance.appVersion + FeatureSet.GetFeatureSetCode () + ")" );

		UpdateLanguageName ();
		UpdateWindowModeName ();
		UpdateCensoringName ();

		// Dims the panels behind the popup while it is open; OnCloseClick sets them back to 1,
		// OnDisable does not.
		if ( null != transmissionCanvasGroup )
		{
            transmissionCanvasGroup.alpha = 0.35f;
		}

		if ( null != panelCanvasGroup )
		{
			panelCanvasGroup.alpha = 0.35f;
		}

		EventManager.Instance.StartListening ( EventName.OnSystemBackButton.ToString(), OnSystemBackButton );
		EventManager.Instance.StartListening ( EventName.OnLanguageChange.ToString(), OnLanguageChange );

		restorePurchaseBlock.SetActive ( false );

		// These blocks are hidden before UpdateFacebookSignInButtonsState runs, because that
		// method only toggles the buttons while signInBlock is active.
		if ( !FeatureSet.CrossPlatformSyncAvailable () )
		{
			signInBlock.SetActive ( false );
		}

		if ( !FeatureSet.CensoringOptionAvailable () )
		{
			censoringBlock.SetActive ( false );
		}

		UpdateFacebookSignInButtonsState ();
		UpdateAudioSliderValues ();
	}


	private void UpdateAudioSliderValues ()
	{
		sfxSlider.value = Save.Persistent.GetSfxVol ();
		musicSlider.value = Save.Persistent.GetMusicVol ();
	}


	private void UpdateFacebookSignInButtonsState ()
	{
		// With the block hidden, both buttons are left as they are.
		if ( signInBlock.activeSelf )
		{
			// Exactly one of the two buttons is shown, picked by the current login state.
			if ( FacebookManager.Instance.IsLoggedIn () )
			{
				signInButton.SetActive ( false );
				signOutButton.SetActive ( true );
			}
			else
			{
				signInButton.SetActive ( true );
				signOutButton.SetActive ( false );
			}
		}
	}


	private void OnSystemBackButton ()
	{
		OnCloseClick ();
	}


	/// <summary>
	/// Runs when a language change is broadcast, including this popup's own broadcast from
	/// OnNextLanguageClick, where the language and speed labels were already refreshed before the
	/// event went out.
	/// </summary>
	private void OnLanguageChange ()
	{
		UpdateWindowModeName ();
		UpdateCensoringName ();
	}


	public void OnCloseClick ()
	{
		if ( null != transmissionCanvasGroup )
		{
			transmissionCanvasGroup.alpha = 1f;
        }

		if ( null != panelCanvasGroup )
		{
			panelCanvasGroup.alpha = 1f;
		}

		// Deactivating triggers OnDisable, which removes both event listeners.
		gameObject.SetActive( false );
	}


	private void UpdateLanguageName ()
	{
		// The string key is "language" followed by the value Language returns, e.g. a value of 2
		// gives "language2".
		languageName.SetText( Strings.Instance.GetString( "language" + Language.Instance.GetLanguage () ) );
		// The speed label is refreshed here too, so a language switch re-translates it.
		UpdateSpeedName ();
	}


	private void UpdateCensoringName ()
	{
		if ( SaveManager.Instance.censoring == (int)CensoringType.CENSOR_ON )
		{
			censoringText.SetText( Strings.Instance.GetString( "censoringon" ) );
		}
		else
		{
			censoringText.SetText( Strings.Instance.GetString( "censoringoff" ) );
		}		
	}


	private void UpdateWindowModeName ()
	{
		if ( isFullscreen )
		{
			windowModeName.SetText( Strings.Instance.GetString( "windowmodefs" ) );
		}
		else
		{
			windowModeName.SetText( Strings.Instance.GetString( "windowmodewin" ) );
		}
	}


	private void UpdateSpeedName ()
	{
		// The key is "speed0" or "speed1", matching the range OnNextSpeedClick keeps.
		speedName.SetText( Strings.Instance.GetString( "speed" + SaveManager.textSpeedIndex ) );
	}


	public void OnWindowModeChange ()
	{
		// Only the flag, the pref and the label change in this method; the screen mode itself is
		// not switched here, and OnWindowModeUpdateRequired is broadcast after the label update.
		isFullscreen = !isFullscreen;

		if ( isFullscreen )
		{
			PlayerPrefs.SetInt ( "isFullscreen", 1 );
		}
		else
		{
			PlayerPrefs.SetInt ( "isFullscreen", 0 );
		}

		UpdateWindowModeName ();
		EventManager.Instance.BroadcastEvent( EventName.OnWindowModeUpdateRequired.ToString() );
	}


	public void OnNextLanguageClick ()
	{
		Language.Instance.NextLanguage ();
		UpdateLanguageName ();
		// OnLanguageChange also reaches this popup's own listener, which refreshes the window-mode
		// and censoring labels; the string-named event follows right after.
		EventManager.Instance.BroadcastEvent( EventName.OnLanguageChange.ToString() );
		EventManager.Instance.BroadcastEvent( "OnLanguageChangeFromSettings" );
	}


	public void OnCensoringModeChange ()
	{
		// Any value other than CENSOR_OFF, including values outside the enum, switches to
		// CENSOR_OFF.
		if ( SaveManager.Instance.censoring == (int)CensoringType.CENSOR_OFF )
		{
			SaveManager.Instance.censoring = (int)CensoringType.CENSOR_ON;
		}
		else
		{
			SaveManager.Instance.censoring = (int)CensoringType.CENSOR_OFF;
		}

		UpdateCensoringName ();
	}


	public void OnNextSpeedClick ()
	{
		// Cycles between 0 and 1: from 1 it becomes 2, which exceeds 1 and wraps to 0.
		SaveManager.textSpeedIndex++;

		if ( SaveManager.textSpeedIndex > 1 )
		{
			SaveManager.textSpeedIndex = 0;
		}

		UpdateSpeedName ();
	}


	public void OnRestorePurchaseClick ()
	{
		// The prelude action and transaction type are set before the broadcast so listeners of
		// OnUserPurchaseIntentWithBlock can read them.
		gameObject.SetActive( false );

		PurchasingViewManager.SetPlayerPurchasePreludeActionType ( PlayerPurchasePreludeActionType.RestorePurchase );
		PurchasingViewManager.SetTransactionType ( TransactionType.RestorePurchases );
		EventManager.Instance.BroadcastEvent( EventName.OnUserPurchaseIntentWithBlock.ToString() );
	}


	public void OnSignInClick ()
	{
		gameObject.SetActive( false );

		EventManager.Instance.BroadcastEvent( EventName.OnUserSignInIntentWithBlock.ToString() );
	}


	public void OnSignOutClick ()
	{
		// The buttons are switched at once; PostSignOut then re-reads the login state.
		FacebookManager.Instance.LogOut ();
		StartCoroutine ( PostSignOut () );
	}


	private IEnumerator PostSignOut ()
	{
		// Shown as signed out straight away, without waiting for LogOut to report back.
		signInButton.SetActive ( true );
		signOutButton.SetActive ( false );

		// After half a second of scaled time the buttons are set again from IsLoggedIn so they
		// match the real outcome; this recheck does nothing while signInBlock is inactive.
		yield return new WaitForSeconds ( 0.5f );

		UpdateFacebookSignInButtonsState ();
	}
}

/*
 * Runs the sign-in screen. After a one-second delay it uses an existing Facebook login or starts
 * one, then sends the Facebook user id as an App42 SignIn request. It shows a success or error
 * popup depending on which event arrives. Handlers are registered in OnEnable and removed in
 * OnDisable. While a request is pending, a coroutine rotates "longer than expected" messages every
 * 10 seconds. Leaving fades the screen in and then either broadcasts "OnOwnerChangeRequired" when
 * the save is invalid or returns to the screen chosen by SetSourceScreen.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using App42_SimpleJSON;
using DG.Tweening;

public class SignInViewManager : MonoBehaviour
{  
  [Header("Game Objects")]
  public GameObject             cloudView;
  public GameObject             transmissionView;
  public GameObject             mainView;
  public TextMeshProUGUI        textOperation;
  public ModalPopupManager      popupError;
  public ModalPopupManager      popupSuccess;
  public FaderManager           fader;
    
  /// <summary>
  /// Static and shared by all instances. It is set through SetSourceScreen before this view opens
  /// and defaults to the transmission view.
  /// </summary>
  private static ScreenName     sourceScreen             = ScreenName.ScreenTransmissionView;
  private const  int            maxLongOperationIndex    = 2;
  private Coroutine             coroutineLongRequestNotification;
  /// <summary>
  /// Starts at -1 so the first increment gives 0. It cycles 0, 1, 2, 0 and is not reset by
  /// ResetSignInView, so the rotation continues across retries.
  /// </summary>
  private int                   longOperationIndex       = -1;

  private void StopCoroutineLongRequestNotification()
  {
    if(coroutineLongRequestNotification!=null)
    {
      StopCoroutine(coroutineLongRequestNotification);
      coroutineLongRequestNotification                    = null;
    }
  }
  
  /// <summary>
  /// Advances the index and shows the matching message, for example index 2 becomes 3, wraps to 0
  /// and shows "longerthanexpected0". This runs from the coroutine and also from the
  /// "OnApp42RepeatRequest" event.
  /// </summary>
  void OnApp42RepeatRequest()
  {
    longOperationIndex++;
    if(longOperationIndex>maxLongOperationIndex)
    {
      longOperationIndex                                  = 0;
    }
    textOperation.SetText(Strings.Instance.GetString("longerthanexpected"+longOperationIndex));  
  }
  
  /// <summary>
  /// Shows one message at each of 10, 20 and 30 seconds, then ends.
  /// </summary>
  IEnumerator LongRequestNotification()
  {
    yield return new WaitForSeconds(10.0f);  
    OnApp42RepeatRequest();
    yield return new WaitForSeconds(10.0f);  
    OnApp42RepeatRequest();
    yield return new WaitForSeconds(10.0f);  
    OnApp42RepeatRequest();
  }
  
  // STATIC ----------------------------------------------------------------------------------------------------
  public static void SetSourceScreen(ScreenName _sourceScreen)
  {
    sourceScreen                                        = _sourceScreen;
  }
  
  // OVERRIDES -------------------------------------------------------------------------------------------------
  void Start()
  {     
    ResetSignInView();
  }
  
  void OnEnable()
  {
    cloudView.SetActive(true);
    fader.FadeOut();

    EventManager.Instance.StartListening("OnFacebookLoginSuccess",        OnFacebookLoginSuccess);
    EventManager.Instance.StartListening("OnFacebookLoginFailed",         OnFacebookLoginFailed);
    EventManager.Instance.StartListening("OnFacebookLoginCanceled",       OnFacebookLoginCanceled);
    EventManager.Instance.StartListening("OnApp42SignInRequestSuccess",   OnApp42SignInRequestSuccess);
    EventManager.Instance.StartListening("OnApp42SignInRequestException", OnApp42SignInRequestException);
    EventManager.Instance.StartListening("OnSystemBackButtonComplex",     OnSystemBackButtonComplex);
    EventManager.Instance.StartListening("OnApp42RepeatRequest",          OnApp42RepeatRequest);
    
    ResetSignInView();
    
    // Invoke looks the method up by name, so renaming StartSignInLogic would silently break this
    // call and the call in OnSignInViewRetry.
    Invoke("StartSignInLogic", 1.0f);
  }
  
  void OnApplicationQuit()
  {
    // Sets the flag that OnDisable here and in SampleImageViewManager check to skip cleanup during
    // quit.
    AppManager.isQuitting                               = true;
  }

  void OnDisable()
  {
    if(AppManager.isQuitting)
    {
      return;
    }
    
    cloudView.SetActive(false);

    EventManager.Instance.StopListening("OnFacebookLoginSuccess",         OnFacebookLoginSuccess);
    EventManager.Instance.StopListening("OnFacebookLoginFailed",          OnFacebookLoginFailed);
    EventManager.Instance.StopListening("OnFacebookLoginCanceled",        OnFacebookLoginCanceled);
    EventManager.Instance.StopListening("OnApp42SignInRequestSuccess",    OnApp42SignInRequestSuccess);
    EventManager.Instance.StopListening("OnApp42SignInRequestException",  OnApp42SignInRequestException);
    EventManager.Instance.StopListening("OnSystemBackButtonComplex",      OnSystemBackButtonComplex);
    EventManager.Instance.StopListening("OnApp42RepeatRequest",           OnApp42RepeatRequest);
  }

  /// <summary>
  /// Stops the pending-request messages, shows "plswait", shows the stars and hides both popups. It
  /// runs from both Start and OnEnable.
  /// </summary>
  private void ResetSignInView()
  {
    StopCoroutineLongRequestNotification();
    
    EventManager.Instance.BroadcastEvent("OnAnimatedStarsShow");
    
    textOperation.gameObject.SetActive(true);
    textOperation.SetText(Strings.Instance.GetString("plswait"));
    
    popupError.Hide();
    popupSuccess.Hide();
  }

  /// <summary>
  /// An existing Facebook login goes straight to OnFacebookLoginSuccess. Otherwise LogIn is called
  /// and the outcome arrives later as one of the three Facebook events.
  /// </summary>
  void StartSignInLogic()
  {   
    textOperation.SetText(Strings.Instance.GetString("signingin"));
    if(FacebookManager.Instance.IsLoggedIn())
    {     
      OnFacebookLoginSuccess();  
    }
    else
    {         
      FacebookManager.Instance.LogIn();
    }
  }
  
  /// <summary>
  /// Resets the screen and starts sign-in again after the same one-second delay as OnEnable.
  /// </summary>
  public void OnSignInViewRetry()
  {
    ResetSignInView();            
    Invoke("StartSignInLogic", 1.0f);
  }
  
  public void OnSystemBackButtonComplex()
  {
    OnSignInViewLeave();  
  }
    
  /// <summary>
  /// The text and popups are hidden at once. The rest of the leave logic runs from the fader
  /// callback.
  /// </summary>
  public void OnSignInViewLeave()
  {
    textOperation.gameObject.SetActive(false);
    
    fader.FadeIn(OnSignInViewLeaveFadeOut);
    
    popupError.Hide();
    popupSuccess.Hide();
  }
  
  private void OnSignInViewLeaveFadeOut()
  {                           
    StopCoroutineLongRequestNotification();
    
    // With an invalid save only "OnOwnerChangeRequired" is broadcast. The source screen is not
    // shown and "OnSignInViewLeft" is not sent.
    if(SaveManager.Instance.IsValid()==false)
    {
      EventManager.Instance.BroadcastEvent("OnOwnerChangeRequired");
    }
    else
    {
      ShowSourceScreen();
      EventManager.Instance.BroadcastEvent("OnSignInViewLeft");
    }
  }
  
  private void OnApp42SignInRequestSuccess()
  {
    AudioManager.Instance.PlaySfx("popup_appear");
          
    StopCoroutineLongRequestNotification();  

    textOperation.gameObject.SetActive(false);
    
    // Reads the payload of the event being handled. When it contains "saveData", the local save is
    // replaced with that object and the restore message is shown instead of the plain success
    // message.
    JSONClass resultData                                = EventManager.Instance.GetPayload();    
    if(resultData["saveData"]!=null)
    {
      SaveManager.Instance.Invalidate(resultData["saveData"].AsObject);
      popupSuccess.Show(Strings.Instance.GetString("signinsuccessrestore"));
    }
    else
    {
      popupSuccess.Show(Strings.Instance.GetString("signinsuccess"));
    }
    EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
    
    SaveManager.Instance.MarkAsSignedIn();
    SaveManager.Instance.Save(true);
  }

  private void OnApp42SignInRequestException()
  {         
    StopCoroutineLongRequestNotification();
    
    textOperation.gameObject.SetActive(false);  
    AudioManager.Instance.PlaySfx("popup_appear");
    // Maps the operation code to a message. Three codes share the App42 error text, and any other
    // code shows the unknown-error text.
    switch(App42.Instance.GetApp42OperationCode())
    {
      case App42OperationCode.NetworkUnreacheable:
        popupError.Show(Strings.Instance.GetString("neterror"));
        break;
      case App42OperationCode.RedSemaphore:
      case App42OperationCode.App42Exception: 
      case App42OperationCode.InfiniteOperation:       
        popupError.Show(Strings.Instance.GetString("app42error"));
        break;
      default:        
        popupError.Show(Strings.Instance.GetString("unknownerror"));
        break;
    }
    EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
  }
  
  private void OnFacebookLoginCanceled()
  {
    textOperation.gameObject.SetActive(false);
    
    AudioManager.Instance.PlaySfx("popup_appear");
    // A cancelled login is shown in the success popup, not the error popup.
    popupSuccess.Show(Strings.Instance.GetString("signincancel"));    
    EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
  }
  
  private void OnFacebookLoginFailed()
  {
    textOperation.gameObject.SetActive(false);
    
    AudioManager.Instance.PlaySfx("popup_appear");
    popupError.Show(Strings.Instance.GetString("signinerror001"));
    EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
    
    UnityAnalyticsWrapper.LogEvent(EventName.signIn        .ToString(), 
                                   ParamName.signInMethod  .ToString(), ParamValue.methodFacebook.ToString(),
                                   ParamName.signInResult  .ToString(), ParamValue.signInFailed.ToString());
    
    GoogleAnalyticsWrapper.LogEvent(EventName.signIn.ToString(), ParamValue.methodFacebook.ToString(),
                                                                 ParamValue.signInFailed.ToString(), false);
  }

  /// <summary>
  /// Runs both when Facebook reports success and directly when a login already exists. It sends the
  /// user id to App42 and restarts the long-request messages. The sign-in analytics logged here
  /// mark the Facebook step as successful before any App42 reply.
  /// </summary>
  private void OnFacebookLoginSuccess()
  {
    textOperation.SetText(Strings.Instance.GetString("plswait"));
    
    JSONClass jsonData                                  = new JSONClass();
    jsonData["signInKey"]                               = FacebookManager.Instance.GetFacebookUserId();
    App42.Instance.RunCustomCode(App42RequestType.SignIn, jsonData, 1); 
           
    StopCoroutineLongRequestNotification();
    coroutineLongRequestNotification                    = StartCoroutine(LongRequestNotification()); 
    
    UnityAnalyticsWrapper.LogEvent(EventName.signIn.ToString(),   
                                   ParamName.signInMethod.ToString(), ParamValue.methodFacebook.ToString(),
                                   ParamName.signInResult.ToString(), ParamValue.signInSuccess.ToString());
    
    GoogleAnalyticsWrapper.LogEvent(EventName.signIn.ToString(), ParamValue.methodFacebook.ToString(),
                                                                 ParamValue.signInSuccess.ToString(), false);    
  }
  
  /// <summary>
  /// Deactivates this view's parent, then activates either the transmission view or, for any other
  /// source screen, the main view.
  /// </summary>
  private void ShowSourceScreen()
  {
    transform.parent.gameObject.SetActive(false);
    if(sourceScreen==ScreenName.ScreenTransmissionView)
    {
      transmissionView.SetActive(true);
    }
    else
    {
      mainView.SetActive(true);
    }
  }
}

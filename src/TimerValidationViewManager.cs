/*
 * Runs the timer validation screen. On enable it subscribes to its events, resets the view and,
 * one second later, sends a TimeKey request through App42, while a coroutine swaps in longer-wait
 * messages. A success event records whether the reply carried a timeDelta, saves, and leaves. An
 * exception event shows an error popup chosen by the operation code and then waits for Retry or
 * leave. Leaving fades the screen, switches to the transmission view and applies the state: a
 * fast-forward on plain success, AddTime with the received delta, or AddTime with a fixed balance
 * value after an error.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class TimerValidationViewManager : MonoBehaviour
{
	public GameObject cloudView;
	public GameObject transmissionView;
	public TextMeshProUGUI textOperation;
	public ModalPopupManager popupError;
	public FaderManager fader;
	

	// State	
	TimerValidationViewState state;
	
	//
	// Implementation
	//
	
	
	private const int maxLongOperationIndex = 2;
	/// <summary>
	/// Handle of the running LongRequestNotification, or null when none is tracked.
	/// </summary>
	Coroutine coroutineLongRequestNotification;
	/// <summary>
	/// Starts at -1, so the first message shown is longerthanexpected0. It cycles through 0, 1 and
	/// 2 and is not reset by ResetTimerValidationView, so retries continue the cycle.
	/// </summary>
	int longOperationIndex = -1;
	
	/// <summary>
	/// Does nothing when no coroutine is tracked, so every path can call it before starting a
	/// request or leaving.
	/// </summary>
	private void StopCoroutineLongRequestNotification()
	{
		if (null!=coroutineLongRequestNotification)
		{
			StopCoroutine(coroutineLongRequestNotification);
			coroutineLongRequestNotification = null;
		}			
	}

	
	/// <summary>
	/// Also runs on the OnApp42RepeatRequest event, so the message can change outside the 10 s
	/// steps.
	/// </summary>
	private void OnApp42RepeatRequest()
	{
		longOperationIndex++;
		if (longOperationIndex > maxLongOperationIndex)
		{
			longOperationIndex = 0;
		}
		
		textOperation.SetText(Strings.Instance.GetString("longerthanexpected"+longOperationIndex));
	}
	
	
	/// <summary>
	/// Changes the message at 10, 20 and 30 s after the request, then ends.
	/// </summary>
	private IEnumerator LongRequestNotification()
	{
		yield return new WaitForSeconds(10);
		OnApp42RepeatRequest();
		yield return new WaitForSeconds(10);
		OnApp42RepeatRequest();
		yield return new WaitForSeconds(10);
		OnApp42RepeatRequest();			
	}

	
	void Start()
	{
		// OnEnable runs before Start, so the first activation resets the view twice.
		ResetTimerValidationView();
	}
	
	void OnEnable()
	{
		cloudView.SetActive(true);
		fader.FadeOut();
		
		EventManager.Instance.StartListening("OnTimerValidateViewLeave", OnTimerValidateViewLeave);
		EventManager.Instance.StartListening("OnApp42TimerValidateRequestSuccess", OnApp42TimerValidateRequestSuccess);
		EventManager.Instance.StartListening("OnApp42TimerValidateRequestException", OnApp42TimerValidateRequestException);
		EventManager.Instance.StartListening("OnSystemBackButtonComplex", OnSystemBackButtonComplex);
		EventManager.Instance.StartListening("OnApp42RepeatRequest", OnApp42RepeatRequest);
		ResetTimerValidationView();
		
		// Invoked by name, so this string must match StartTimerValidateViewLogic exactly.
		Invoke("StartTimerValidateViewLogic", 1.0f);
	}
	
	void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}
	
	void OnDisable()
	{
		// During application quit, the rest of the teardown is skipped.
		if (AppManager.isQuitting) return;
		
		cloudView.SetActive(false);
		
		EventManager.Instance.StopListening("OnTimerValidateViewLeave", OnTimerValidateViewLeave);
		EventManager.Instance.StopListening("OnApp42TimerValidateRequestSuccess", OnApp42TimerValidateRequestSuccess);
		EventManager.Instance.StopListening("OnApp42TimerValidateRequestException", OnApp42TimerValidateRequestException);
		EventManager.Instance.StopListening("OnSystemBackButtonComplex", OnSystemBackButtonComplex);
		EventManager.Instance.StopListening("OnApp42RepeatRequest", OnApp42RepeatRequest);
	}
	
	private void ResetTimerValidationView()
	{
		StopCoroutineLongRequestNotification();	
		EventManager.Instance.BroadcastEvent("OnAnimatedStarsShow");
		// With Idle, ShowTransmissionView applies no time change if the view is left before any
		// reply arrives.
		state = TimerValidationViewState.Idle;
		textOperation.gameObject.SetActive(true);
		textOperation.SetText(Strings.Instance.GetString("plswait"));
		popupError.Hide();
	}
	
	private void StartTimerValidateViewLogic()
	{
		textOperation.SetText(Strings.Instance.GetString("establishconnection"));
		
		App42_SimpleJSON.JSONClass requestData = new App42_SimpleJSON.JSONClass();
		requestData["keyName"] = FastForwardAdapter.GetNodeEncryptionKey();
		App42.Instance.RunCustomCode(App42RequestType.TimeKey, requestData, 2, null);
		
		// Restarted with each request, so the 10 s steps count from this call.
		StopCoroutineLongRequestNotification();	
		coroutineLongRequestNotification = StartCoroutine(LongRequestNotification());
	}
	
	void OnApp42TimerValidateRequestSuccess()
	{
		StopCoroutineLongRequestNotification();	
		state = TimerValidationViewState.App42Succces;
		
		App42_SimpleJSON.JSONClass jsonPayload = EventManager.Instance.GetPayload(); 
		// A reply with timeDelta switches to the timer-reset path and stores the seconds for
		// AddTime. Any other reply, including one with key, stays on plain success.
		if ((jsonPayload["timeDelta"]) != null)	
		{	
			state = TimerValidationViewState.App42TimerReset;
			FastForwardAdapter.timerResetValueSeconds = jsonPayload["timeDelta"].AsInt;	
		}						
		else if ((jsonPayload["key"]) != null)	
		{	
		}				
		
		textOperation.gameObject.SetActive(false);
		
		SaveManager.Instance.Save(true);
				
		// Short delay before the same leave path that the back button uses.
		Invoke("OnTimerValidateViewLeave", 0.25f);
	}
	
	void OnApp42TimerValidateRequestException()
	{
		AudioManager.Instance.PlaySfx("popup_appear");
		StopCoroutineLongRequestNotification();	
		state = TimerValidationViewState.App42Exception;
		textOperation.gameObject.SetActive(false);
		
		switch(App42.Instance.GetApp42OperationCode())
		{
			case App42OperationCode.NetworkUnreacheable: popupError.Show(Strings.Instance.GetString("neterror")); break;
			case App42OperationCode.RedSemaphore:
			case App42OperationCode.App42Exception:
			case App42OperationCode.InfiniteOperation:popupError.Show(Strings.Instance.GetString("app42error")); break;

			default: popupError.Show(Strings.Instance.GetString("unknownerror"));  break;
		}
		
		EventManager.Instance.BroadcastEvent("OnAnimatedStarsHide");
	}	
	
	public void OnTimerValidateViewRetry()
	{
		ResetTimerValidationView();
		// Retry resets the text, popup and state to Idle, then repeats the one-second delayed
		// request.
		Invoke("StartTimerValidateViewLogic", 1.0f);
	}
	
	public void OnSystemBackButtonComplex()
	{
		// Leaves without checking state, so a back press during a pending request leaves with Idle
		// and no time change.
		OnTimerValidateViewLeave();
	}
	
	public void OnTimerValidateViewLeave()
	{
		textOperation.gameObject.SetActive(false);
		// The view switch waits for the fade callback, but the popup is hidden right away.
		fader.FadeIn(OnTimerValidateViewLeaveFadeOut);	
		popupError.Hide();
	}
	
	private void OnTimerValidateViewLeaveFadeOut()
	{
		StopCoroutineLongRequestNotification();
		ShowTransmissionView();
		EventManager.Instance.BroadcastEvent("OnTimerValidateViewLeft");			
	}	
	
	private void ShowTransmissionView()
	{
		// Deactivating the parent disables this component, which runs OnDisable and unsubscribes
		// the events before any time is applied.
		transform.parent.gameObject.SetActive(false);	
		transmissionView.SetActive(true);	
		
		// At most one branch runs, and Idle applies nothing. After an error, the fixed balance
		// value replaces any stored delta.
		if (state == TimerValidationViewState.App42Succces)
		{
			FastForwardAdapter.FastForward();
		}
		else if (state == TimerValidationViewState.App42TimerReset)
		{
			FastForwardAdapter.AddTime();			
		}
		else if (state == TimerValidationViewState.App42Exception)
		{
			FastForwardAdapter.timerResetValueSeconds = BalanceHardcoded.BALANCE_TIMER_VALIDATION_VIEW_RESET_ON_LEAVE;
			FastForwardAdapter.AddTime();			
		}
	}

}

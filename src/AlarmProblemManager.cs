/*
 * Blinks an alarm panel that carries custom text: Initialize stores the text and finds the label,
 * and Update toggles the panel and a 30% black fade every 0.5 s, without sound, starting hidden
 * from OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AlarmProblemManager : MonoBehaviour
{
	//
	// Designer
	//
	public CanvasGroup notificationCanvasGroup;
	public Image fade;
	public TextMeshProUGUI alarmText;
	
	// State
	private Timer blinkTimer = Timer.NewTimer();
	private int blinkTimerMode;
	
	private string originalText;
    //
    // Implementation
    //
		
	public void Initialize(string _text)
	{
		originalText = _text;
		// Searches child objects, inactive ones included, and replaces whatever label was assigned
		// in the designer.
		alarmText = gameObject.GetComponentInChildren<TextMeshProUGUI>(true);
		alarmText.SetText(_text);
	}
	
	public void Refresh()
	{
		alarmText.SetText(originalText);
	}
	
	public void OnEnable()
	{
		notificationCanvasGroup.alpha = 0.0f;
		blinkTimerMode = 0;
		blinkTimer.Reset(0.5f);
	}
	
	public void Update()
	{
		if(blinkTimer.Fired())
		{
			if (0 == blinkTimerMode)
			{
				blinkTimerMode = 1;
				blinkTimer.Reset(0.5f);
				notificationCanvasGroup.alpha = 1.0f;
				fade.color = new Color(0.0f, 0.0f, 0.0f, 0.3f);					
			}
			else
			{
				blinkTimerMode = 0;
				blinkTimer.Reset(0.5f);
				notificationCanvasGroup.alpha = 0.0f;
				fade.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);						
			}			
		}
	}
}

/*
 * Initialize stores an event id and hooks the button click so it broadcasts that id. Update sets
 * ignoreLayout every frame once the LayoutElement is found, so layout groups ignore this object.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ChoiceRewindManager : MonoBehaviour
{    
	// Designer		
	private LayoutElement layout;
	
	private string eventId = string.Empty;
	
	//
	// Implementation
	//
	
	
    public void Initialize(string _eventId)
	{		
		eventId = _eventId;
		layout = gameObject.GetComponent<LayoutElement>();		
		GetComponent<Button>().onClick.AddListener(OnClick);
	}
	
	public void OnClick()
	{	
		EventManager.Instance.BroadcastEvent(eventId);		
	}		
	
	public void Update()
	{
		if(layout)
		{
			layout.ignoreLayout = true;
		}
	}
	
}

/*
 * Turns its button into an event sender: Initialize stores an event id and registers OnClick,
 * which broadcasts that id. Each further call to Initialize adds another listener. Update keeps
 * the object out of its parent layout.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ChoiceFastForwardManager : MonoBehaviour
{
	//
	// Designer
	//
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

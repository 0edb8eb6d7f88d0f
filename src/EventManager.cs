/*
 * A global name-to-event registry that lets components subscribe to and fire parameterless events
 * by string name. The single instance is a plain object, created the first time Instance is read.
 * StartListening creates the event for a name on its first listener. BroadcastEvent invokes every
 * listener of that name and does nothing for a name nobody listens to. The payload overload stores
 * the JSON in a static field before invoking, so listeners read it with GetPayload while they run.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using App42_SimpleJSON;

public class EventManager
{
	private Dictionary<string, UnityEvent> eventDictionary;

    private static EventManager eventManager;
    private static JSONClass payload;

    private void Initialize()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static EventManager Instance
    {
        get
        {
            if (eventManager == null)
            {
                eventManager = new EventManager();
                eventManager.Initialize();
            }
                
            return eventManager;
        }
    }

    public void StartListening(string _eventName, UnityAction _listener)
    {
        UnityEvent thisEvent = null;

        if (eventDictionary.TryGetValue(_eventName, out thisEvent))
        {
            thisEvent.AddListener(_listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(_listener);
            eventDictionary.Add(_eventName, thisEvent);
        }
    }

    public void StopListening(string _eventName, UnityAction _listener)
    {
        // This returns early only when the singleton was never created, in which case there are no
        // listeners to remove.
        if (eventManager == null) 
            return;

        UnityEvent thisEvent = null;
        if (eventDictionary.TryGetValue(_eventName, out thisEvent))
        {
            thisEvent.RemoveListener(_listener);
        }
    }

    public void BroadcastEvent(string _eventName)
    {
        UnityEvent thisEvent = null;

        if (eventDictionary.TryGetValue(_eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }

    public void BroadcastEvent(string _eventName, JSONClass _payload)
    {
        // The payload stays set after the broadcast. A later plain BroadcastEvent leaves the
        // previous payload readable through GetPayload.
        payload = _payload;

        BroadcastEvent(_eventName);
    }

    public JSONClass GetPayload()
    {
        return payload;
    }
}

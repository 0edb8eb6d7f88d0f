/*
 * Does the same as EventSystemObjectSelector, except that the push happens only when other code
 * calls Enable. Disabling still removes the object unless the app is quitting.
 */
using UnityEngine;

public class EventSystemObjectSelectorManual : MonoBehaviour
{
    public GameObject firstObjectToSelect;

    public GameObject previousLevelObjectToSelect;

    public void Enable()
    {
        EventSystemManager.Instance.AddSelectable(firstObjectToSelect, previousLevelObjectToSelect);
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

	private void OnDisable()
	{
        if (AppManager.isQuitting)
            return;
        
        if (EventSystemManager.IsAvailable())
        {
            EventSystemManager.Instance.RemoveSelectable(firstObjectToSelect);
        }
	}
}

/*
 * Broadcasts the configured triggerEvent when Escape or the "Back" button is released; "Back2"
 * counts only when ControllerRaycastSemaphore allows it and the static pause flag is off.
 */
using UnityEngine;

public class SystemBackButtonManager : MonoBehaviour
{
    public string					triggerEvent;

	/// <summary>
	/// Static, so Pause and Resume affect every instance at once; it gates only Back2, not Escape
	/// or Back.
	/// </summary>
	private static bool				redLight = false;


	public static void Pause ()
	{
		redLight = true;
	}


	public static void Resume ()
	{
		redLight = false;
	}


    private void Update ()
    {
        if (Input.GetKeyUp(KeyCode.Escape) || 
			Input.GetButtonUp ( "Back" ) || 
			(Input.GetButtonUp ( "Back2" ) && ControllerRaycastSemaphore.GreenLight () && !redLight ) )
        {
            EventManager.Instance.BroadcastEvent(triggerEvent);
        }
   }
}

using UnityEngine;

/// <summary>
/// Counts enabled instances as blockers; green only when none are enabled and no red light is set.
/// </summary>
public class GenericSemaphore : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance, so each OnEnable must be paired with an OnDisable to return to
    /// zero.
    /// </summary>
    private static int blockingObjectsCounter = 0;
    private static bool redLight = false;

    //call at OnEnable()
    public static bool GreenLight()
    {
        return ((blockingObjectsCounter == 0) && (!redLight));
    }

    //call at OnDisable()
    public static void TurnRed()
    {
        redLight = true;
    }

    //call at BroadcastMainViewDeactivate()
    public static void Resume()
    {
        redLight = false;
    }

    //register - generic notifications popup is operating
    private void OnEnable()
    {
        blockingObjectsCounter++;
    }

    //unregister
    private void OnDisable()
    {
        blockingObjectsCounter--;
    }
}

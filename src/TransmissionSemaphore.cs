using UnityEngine;

/// <summary>
/// Counts running transmissions as blockers; green only when none run and no red light is set.
/// </summary>
public class TransmissionSemaphore : MonoBehaviour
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

    //register - transmission is running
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

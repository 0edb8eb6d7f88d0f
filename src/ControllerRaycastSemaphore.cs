using UnityEngine;

/** This is an extremely simple way of communicating to a ControllerRaycast
    if attempts should be made to detect ground. Any object with this script
    attached will block ControllerRaycast from detecting ground while it is
    active.

    See ControllerRaycast.cs */
public class ControllerRaycastSemaphore : MonoBehaviour {
    private static int blockingObjectsCounter = 0;

    // Should the semaphore allow raycasts
    public static bool GreenLight() {
        // Raycasts pass only with no active blocking objects and no manual red light.
        return blockingObjectsCounter == 0 && !redLight;
    }

    private static bool redLight;

    public static void TurnRed() {
        redLight = true;
    }

    public static void Resume() {
        redLight = false;
    }

    /// <summary>
    /// Every enable must match a disable; objects destroyed while active run OnDisable, keeping the
    /// count balanced.
    /// </summary>
    private void OnEnable() {
        blockingObjectsCounter++;
    }

    private void OnDisable() {
        blockingObjectsCounter--;
    }
}

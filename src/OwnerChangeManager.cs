/*
 * While armed through the static StartListening, answers the OnOwnerChangeRequired event by
 * stopping tweens and timers and loading SceneLoading. The object survives scene loads with its
 * subscription.
 */
using UnityEngine;
using DG.Tweening;

public class OwnerChangeManager : MonoBehaviour
{
    public OwnerChangeManager()
    {
    }

    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnEnable()
    {
        EventManager.Instance.StartListening("OnOwnerChangeRequired", OnOwnerChangeRequired);
    }

    /// <summary>
    /// Sets the shared quitting flag, so OnDisable skips calling EventManager during shutdown.
    /// </summary>
    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        EventManager.Instance.StopListening("OnOwnerChangeRequired", OnOwnerChangeRequired);
    }

    public static void StartListening()
    {
        listenToEvents = true;
    }

    public static void StopListening()
    {
        listenToEvents = false;
    }

    /// <summary>
    /// The flag is cleared first, so further events do nothing until StartListening is called
    /// again.
    /// </summary>
    public void OnOwnerChangeRequired()
    {
        if (listenToEvents)
        {
            // Kill everything!
            StopListening();
            TransmissionSemaphore.Resume();
            DOTween.KillAll(false);
            Timer.ReleaseAllTimers();
            TimerSystem.ReleaseAllTimers();
            UnityEngine.SceneManagement.SceneManager.LoadScene("SceneLoading");
        }
    }

    private static bool listenToEvents = false;
}

/*
 * Shows a percentage label driven by a timer that restarts on each enable, and broadcasts
 * OnSampleImageReconstructionComplete once the timer fires.
 */
using UnityEngine;
using TMPro;

public class AnimatedProgressManager : MonoBehaviour {
    TextMeshProUGUI progressText;
    Timer progressAmount = Timer.NewTimer ();

    // ---------------------------------------------------------------------
    void Start () {
        progressText = GetComponent<TextMeshProUGUI> ();
    }

    // ---------------------------------------------------------------------
    void OnEnable () {
        progressAmount.Reset (Utils.RandInt (93, 97));
        progressAmount.SetScale (7.0f);

        // Refreshes the label at once. On the first enable, Start has not run yet, so progressText
        // is still null and is skipped.
        Update ();
    }

    // ---------------------------------------------------------------------
    void Update () {
        // A timer value of 95 shows 5%, and 0 shows 100%.
        int percentDone = Mathf.Clamp (100 - (int) progressAmount.GetCurrentValue (), 0, 100);

        if (null != progressText) {
            progressText.SetText (percentDone.ToString () + "%");
        }

        if (progressAmount.FiredOnce ()) {
            EventManager.Instance.BroadcastEvent ("OnSampleImageReconstructionComplete");
        }
    }
}

/*
 * Plays a one-time fade-in flicker on the CanvasGroup of the same object when it starts. After 0.1
 * s, it sets 20 random, rising alpha values, each held 50–75 ms, then settles at 1. GetAlpha
 * returns the last value set.
 */
using UnityEngine;
using System.Collections;

public class TelemetryCanvasFlicker : MonoBehaviour
{
    // ********** private members **********

    private CanvasGroup telemetryCanvas;
    private float alpha;

    // ********** event handlers **********

    private void Start()
    {
        telemetryCanvas = GetComponent<CanvasGroup>();

        StartCoroutine(FlickerCouroutine());
    }

    // ********** public methods **********

    public float GetAlpha()
    {
        return alpha;
    }

    // ********** private methods **********

    private IEnumerator FlickerCouroutine()
    {
        telemetryCanvas.alpha = 0.0f;
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 20; i++)
        {
            // Each step adds a random 0–0.3 to a ramp of 0.7 × i × 0.05. For example, i = 0 gives
            // 0–0.3, and i = 19 gives 0.665–0.965.
            alpha = Utils.RandFloat(0.0f, 0.3f) + 0.7f * (i * 0.05f);
            telemetryCanvas.alpha = alpha;
            yield return new WaitForSeconds(Utils.RandFloat(0.05f, 0.075f));
        }
        telemetryCanvas.alpha = alpha = 1.0f;
        yield return new WaitForSeconds(1.0f);
    }
}

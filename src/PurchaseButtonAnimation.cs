/*
 * Sweeps a shining image across a purchase button in a repeating coroutine. Each pass makes the
 * image opaque, tweens it from -offset to +offset over timing seconds, hides it, then waits out
 * the rest of interval. When checkTransmissionSemaphoreGreenlight is set, each pass first waits
 * for TransmissionSemaphore's green light. Enabling restarts the coroutine, disabling completes
 * running tweens and stops it, and destruction kills the tweens.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class PurchaseButtonAnimation : MonoBehaviour {

    public Image shining;

    public bool checkTransmissionSemaphoreGreenlight;

    public float offset = 180.0f;
    public float timing = 1.75f;     //animation length - that is important for encuing
    public float interval = 5.00f;    //timing > intervalx - this won't happen
    private RectTransform shiningRect;
    private Coroutine coroutineAnimateShining;

    private void OnEnable()
    {
        StopCoroutineAnimateShining();
        // StartCoroutine by name still returns a Coroutine handle, so StopCoroutineAnimateShining
        // can stop this run later.
        coroutineAnimateShining = StartCoroutine("AnimateShining");
    }

    private void StopCoroutineAnimateShining()
    {
        if (coroutineAnimateShining != null)
        {
            StopCoroutine(coroutineAnimateShining);
            coroutineAnimateShining = null;
        }
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        shining.DOComplete();

        if (shiningRect)
        {
            shiningRect.DOComplete();
        }

        StopCoroutineAnimateShining();
    }

    IEnumerator AnimateShining()
    {
        shiningRect = shining.GetComponent<RectTransform>();
        shining.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // Runs at most 10000 passes; at the default timings each pass takes 5 seconds.
        for (int i = 0; i < 10000; i++)
        {
            //green light semaphore
            if (checkTransmissionSemaphoreGreenlight)
            {
                while (!TransmissionSemaphore.GreenLight())
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            shining.color = new Color(1.0f, 1.0f, 1.0f, 1.00f);
            shiningRect.anchoredPosition = new Vector2(-offset, 0.0f);
            // With offset 180 the image starts at x = -180 and travels 360 units to x = +180.
            shiningRect.DOAnchorPos(shiningRect.anchoredPosition + new Vector2(offset * 2.0f, 0.0f), timing).SetEase(Ease.InOutCubic);
            
            yield return new WaitForSeconds(timing);

            shining.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            // With timing 1.75 and interval 5 the pause is 3.25 seconds, so each cycle is 5
            // seconds. If timing exceeds interval, the clamp gives a pause of zero.
            yield return new WaitForSeconds(Mathf.Clamp(interval - timing, 0.0f, interval));
        }
    }

    void KillTweens()
    {
        shining.DOKill();

        if (shiningRect)
        {
            shiningRect.DOKill();
        }
    }

    private void OnDestroy()
    {
        KillTweens();
    }
}

/*
 * Makes a UI element drift slowly downward. Each enable restarts it from its original anchored
 * position, lowered by a random 75–150 units; then Update lowers it a further 0.75 units each time
 * the 0.5-second timer fires.
 */
using DG.Tweening;
using UnityEngine;

public class AnimatedOxygenManager : MonoBehaviour
{
    private RectTransform rectTransform;

    private Vector2 originalAnchoredPosition = new Vector2();

    Timer updateTimer = Timer.NewTimer();

    private void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
        // Captured once in Awake, so every reset starts from the layout position and not from the
        // drifted one.
        originalAnchoredPosition = rectTransform.anchoredPosition;
    }

    void ResetAnimation()
    {
        rectTransform.anchoredPosition = originalAnchoredPosition;
        rectTransform.anchoredPosition -= new Vector2(0.0f, Utils.RandFloat(75.0f, 150.0f));
        updateTimer.Reset(0.5f);
    }

    void OnEnable()
    {
        ResetAnimation();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer is re-armed on each firing, so the drift is a fixed 0.75 units per firing.
        if (updateTimer.Fired()) {
            updateTimer.Reset(0.5f);
            rectTransform.anchoredPosition -= new Vector2(0.0f, 0.75f);
        }

    }
}

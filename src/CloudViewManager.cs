/*
 * Restores the logo to full opacity whenever the view is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class CloudViewManager : MonoBehaviour
{
    public CanvasGroup logoCanvasGroup;

    void OnEnable()
    {
        logoCanvasGroup.alpha = 1.0f;
    }
}

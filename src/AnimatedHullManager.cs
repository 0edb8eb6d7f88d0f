/*
 * Swaps the hull display from its normal image to the critical image plus a flashing damaged
 * overlay when the "OnHullDamaged" event arrives through EventManager. OnEnable resets the three
 * images and subscribes. OnDisable kills the flash sequence, restores the normal image and
 * unsubscribes, but it does nothing once OnApplicationQuit has set AppManager.isQuitting.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AnimatedHullManager : MonoBehaviour {

    public Image hullNormal;
    public Image hullDamaged;
    public Image hullCritical;

    private Sequence animationSequence;

    private void OnEnable() {
        hullNormal.gameObject.SetActive(true);
        hullCritical.gameObject.SetActive(false);
        hullDamaged.gameObject.SetActive(false);

        // The overlay starts fully transparent and the sequence tweens only its colour, so each
        // flash fades in from nothing.
        hullDamaged.color = new Color(1f, 1f, 1f, 0f);

        EventManager.Instance.StartListening("OnHullDamaged", OnHullDamaged);
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable() {

        if (AppManager.isQuitting)
            return;

        if (animationSequence != null)
            animationSequence.Kill();
        
        hullNormal.gameObject.SetActive(true);
        hullCritical.gameObject.SetActive(false);
        hullDamaged.gameObject.SetActive(false);

        EventManager.Instance.StopListening("OnHullDamaged", OnHullDamaged);
    }

    public void OnHullDamaged() {
        hullNormal.gameObject.SetActive(false);
        hullCritical.gameObject.SetActive(true);
        hullDamaged.gameObject.SetActive(true);

        // A repeated event replaces the running sequence, so only one flashes the overlay.
        if (animationSequence != null)
            animationSequence.Kill();

        animationSequence = DOTween.Sequence();

        // One loop lasts 0.2 s: 0.05 s to opaque, a 0.05 s hold, 0.05 s back to clear, and another
        // 0.05 s hold.
        animationSequence.Append(hullDamaged.DOColor(new Color(1f, 1f, 1f, 1f), 0.05f).SetEase(Ease.OutExpo))
                .AppendInterval(0.05f)
                .Append(hullDamaged.DOColor(new Color(1f, 1f, 1f, 0f), 0.05f).SetEase(Ease.OutExpo))
                .AppendInterval(0.05f)
                .SetLoops(1000000); //Infinite

    }
}

/*
 * Fades three impulse images in one after another and back out in a repeating yoyo loop, and lets
 * callers move all three to one point. Start builds the DOTween sequence once and OnDestroy kills
 * it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedSonarImpulse : MonoBehaviour
{
    public Image impulse1;
    public Image impulse2;
    public Image impulse3;

    //-----

    private Sequence animationSequenceFade;

    void Start()
    {

        // The setup is skipped when impulse1 is unassigned, and the sequence check stops a second
        // build.
        if (null != impulse1 && animationSequenceFade == null) {

            // Color is a struct, so after the alpha-0 copies are assigned, raising the locals to
            // 0.375 below changes only the tween targets and not the images.
            Color impulse1Color = impulse1.color;
            impulse1Color.a = 0.0f;
            impulse1.color = impulse1Color;

            Color impulse2Color = impulse2.color;
            impulse2Color.a = 0.0f;
            impulse2.color = impulse2Color;

            Color impulse3Color = impulse3.color;
            impulse3Color.a = 0.0f;
            impulse3.color = impulse3Color;

            impulse1Color.a = 0.375f;
            impulse2Color.a = 0.375f;
            impulse3Color.a = 0.375f;

            // Yoyo plays the sequence forward and then backward, so the rings fade in 1, 2, 3 and
            // fade out 3, 2, 1.
            animationSequenceFade = DOTween.Sequence()
                .Append(impulse1.DOColor(impulse1Color, 0.15f).SetEase(Ease.OutSine).SetDelay(0.25f))
                .Append(impulse2.DOColor(impulse2Color, 0.15f).SetEase(Ease.OutSine))
                .Append(impulse3.DOColor(impulse3Color, 0.25f).SetEase(Ease.OutSine))
                .SetLoops(1000000, LoopType.Yoyo);
        }
    }

    public void SetCenterPosition(Vector3 _position)
    {
        impulse1.transform.position = _position;
        impulse2.transform.position = _position;
        impulse3.transform.position = _position;
    }

    private void KillTweens()
    {
        animationSequenceFade.Kill();
    }

    private void OnDestroy()
    {
        KillTweens();
    }
}

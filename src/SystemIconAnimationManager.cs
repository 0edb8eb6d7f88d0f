/*
 * Switches a system icon between two looks. Activate spins both planet pivots endlessly, makes the
 * planets and ship opaque and picks the activated circles sprite. Deactivate makes them
 * transparent and picks the deactivated sprite. QualityIndex decides between the HD and SD
 * sprites. Started tweens are kept in a list, so each state change and destruction kills the
 * previous ones first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class SystemIconAnimationManager : MonoBehaviour
{
    public Image circles;
    public Image starShip;
    public Image planetSmall;
    public Image planetBig;
    public GameObject planetSmallPivot;
    public GameObject planetBigPivot;

    /// <summary>
    /// Holds the looping rotations so KillTweens can stop them; the list is cleared after each
    /// kill.
    /// </summary>
    public List<Tween> tweens = new List<Tween>();

    public Sprite deactivatedHD;
    public Sprite deactivatedSD;
    public Sprite activatedHD;
    public Sprite activatedSD;

    private void KillTweens()
    {
        for (int i = 0; i < tweens.Count; i++)
        {
            tweens[i].Kill(false);
        }

        tweens.Clear();
    }

    private void OnDestroy()
    {
        KillTweens();
    }

    public void Activate()
    {
        // Killing first keeps repeated Activate calls from stacking extra spinning tweens on the
        // same pivots.
        KillTweens();

        // 3600 degrees over 30 seconds is ten turns, about 120 degrees per second, looped until
        // the next state change.
        tweens.Add(planetSmallPivot.GetComponent<RectTransform>().DORotate(new Vector3(0.0f, 0.0f, 3600.0f), 30.0f, RotateMode.FastBeyond360).SetLoops(-1));
        tweens.Add(planetBigPivot.GetComponent<RectTransform>().DORotate(new Vector3(0.0f, 0.0f, 3600.0f), 30.0f, RotateMode.FastBeyond360).SetLoops(-1));

        planetSmall.color = new Color(1.0f, 1.0f, 1.0f, 1.00f);
        planetBig.color = new Color(1.0f, 1.0f, 1.0f, 1.00f);
        starShip.color = new Color(1.0f, 1.0f, 1.0f, 1.00f);

        if (QualityIndex.Instance.HDEnabled())
        {
            circles.sprite = activatedHD;
        }
        else
        {
            circles.sprite = activatedSD;
        }
    }

    public void Deactivate()
    {
        KillTweens();

        planetSmall.color = new Color(1.0f, 1.0f, 1.0f, 0.00f);
        planetBig.color = new Color(1.0f, 1.0f, 1.0f, 0.00f);
        starShip.color = new Color(1.0f, 1.0f, 1.0f, 0.00f);

        if (QualityIndex.Instance.HDEnabled())
        {
            circles.sprite = deactivatedHD;
        }
        else
        {
            circles.sprite = deactivatedSD;
        }

        // Finishes any tweens aimed at the planet images themselves, which the tweens list does
        // not track.
        planetSmall.DOComplete();
        planetBig.DOComplete();
    }
}

/*
 * Runs two DOTween animations on UI images: a glow that pulses on the logo, and a twinkle that
 * passes across three stars from left to right. Start builds both tweens, and OnDestroy kills them
 * through KillTweens. Between OnEnable and OnDisable, the EventManager events
 * "OnAnimatedStarsHide" and "OnAnimatedStarsShow" switch the stars' game objects off and on. When
 * starLeft is assigned, the code also uses starCenter and starRight.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedLogoManager : MonoBehaviour 
{
    // ********** public game settings **********
    public Image logoGlow;
    public Image starLeft;
    public Image starCenter;
    public Image starRight;

    private Sequence animationSequence;
    private Tween logoTween;

    private void Start()
    {
        // The glow's colour tweens to white at half alpha over 1.2 s and back again (Yoyo), so one
        // full pulse takes 2.4 s. With 1,000,000 loops it keeps running for about 1.2 million
        // seconds.
        logoTween = logoGlow
            .DOColor(new Color(1f, 1f, 1f, 0.5f), 1.2f)
            .SetEase(Ease.InQuad)
            .SetLoops(1000000, LoopType.Yoyo);

        if (null != starLeft)
        {
            // The stars start fully transparent because DOColor tweens from the current colour, so
            // each twinkle fades in from invisible.
            starLeft.color = new Color (1f, 1f, 1f, 0f);
            starCenter.color = new Color (1f, 1f, 1f, 0f);
            starRight.color = new Color (1f, 1f, 1f, 0f);

            // Each star gets 2 Yoyo loops of 0.2 s, so it fades in and back out over 0.4 s.
            // Appending the three gives a 1.2 s left-centre-right pass, and the whole sequence
            // then repeats.
            animationSequence = DOTween.Sequence()
            .Append (starLeft
           .DOColor (new Color(1f, 1f, 1f, 1f), 0.2f)
            .SetEase (Ease.OutExpo)
            .SetLoops (2, LoopType.Yoyo))
            .Append (starCenter
           .DOColor (new Color(1f, 1f, 1f, 1f), 0.2f)
            .SetEase (Ease.OutExpo)
            .SetLoops (2, LoopType.Yoyo))
            .Append (starRight
            .DOColor (new Color(1f, 1f, 1f, 1f), 0.2f)
            .SetEase (Ease.OutExpo)
            .SetLoops (2, LoopType.Yoyo))
            .SetLoops (1000000);
        }
	}
    
    // --- Unity calls ---
    private void OnEnable() 
    {
        EventManager.Instance.StartListening("OnAnimatedStarsHide", OnAnimatedStarsHide);
        EventManager.Instance.StartListening("OnAnimatedStarsShow", OnAnimatedStarsShow);
	}

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable()
    {
        // isQuitting is set in OnApplicationQuit. While the app quits, this skips unsubscribing,
        // so EventManager.Instance is not reached during shutdown.
        if (AppManager.isQuitting)
        {
            return;
        }
        EventManager.Instance.StopListening("OnAnimatedStarsHide", OnAnimatedStarsHide);
        EventManager.Instance.StopListening("OnAnimatedStarsShow", OnAnimatedStarsShow);
    }

    private void OnAnimatedStarsHide()
    {
        if (null != starLeft)
        {
            // This only deactivates the stars' objects; it does not kill or pause
            // animationSequence.
            starLeft.gameObject.SetActive(false);
            starCenter.gameObject.SetActive(false);
            starRight.gameObject.SetActive(false);
        }
    }

    private void OnAnimatedStarsShow()
    {
        if (null != starLeft)
        {
            starLeft.gameObject.SetActive(true);
            starCenter.gameObject.SetActive(true);
            starRight.gameObject.SetActive(true);
        }
    }

	private void KillTweens()
	{
        if (null != animationSequence)
		{
            // animationSequence stays null when starLeft was unassigned in Start. Kill(false)
            // stops the sequence without jumping it to its end state.
            animationSequence.Kill(false);
		}

		logoTween.Kill ();
	}

	private void OnDestroy()
	{
		KillTweens ();
	}
}

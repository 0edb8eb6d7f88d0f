/*
 * Blinks an incoming-transmission button while TransmissionSemaphore.GreenLight() holds,
 * alternating between a bright phase (full text alpha, highlighted sprite, transmission sound) and
 * a dim phase. The static fields are shared by all instances. forceInvisible hides the button.
 * incomingSignalSfxCounter counts bright phases. When grandAnimation is set, the next Update plays
 * an entrance animation and clears both flags. Hide fades the canvas group out, and Update leaves
 * the group alone until one second after that fade ends.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class IncomingButtonManager : MonoBehaviour {

	Button button;
	Sprite highlightedSprite;
	Sprite normalSprite;
	
	Timer blinkTimer = Timer.NewTimer();
	int blinkTimerMode = 0;
	TextMeshProUGUI buttonText;
	CanvasGroup canvasGroup;

    public static bool forceInvisible = false;

	bool hiding = false;
	
	public static int incomingSignalSfxCounter = 0;

	public static bool grandAnimation = false;
    Coroutine coroutinePostHideDone;

	// Use this for initialization
	void Awake () {
		canvasGroup = GetComponent<CanvasGroup>();

		button = GetComponent<Button>();
		buttonText = GetComponentInChildren<TextMeshProUGUI>();
		highlightedSprite = button.spriteState.highlightedSprite;
		normalSprite = button.image.sprite;		
	}

    private void OnEnable()
    {
		// Each enable restarts the blink in the dim phase, so the first bright phase comes 0.5 s
		// later. It also cancels any pending end of a Hide.
		blinkTimerMode = 0;
		blinkTimer.Reset(0.5f);

        StopCoroutinePostHideDone();

		hiding = false;

        canvasGroup.alpha = 1.0f;
    }

    void StopCoroutinePostHideDone()
    {
        if (null != coroutinePostHideDone)
        {
            StopCoroutine(coroutinePostHideDone);
            coroutinePostHideDone = null;
        }
    }

    public void Hide()
    {
        hiding = true;

        // DOComplete finishes any tweens targeting the canvas group, then the alpha is forced back
        // to 1 for the 0.125 s fade.
        canvasGroup.DOComplete();

        canvasGroup.alpha = 1.0f;

        DOTween.To(() => { return canvasGroup.alpha; }, x => { canvasGroup.alpha = x; }, 0, 0.125f).SetEase(Ease.InCubic).OnComplete(HideDone);
        
    }

    void HideDone()
    {
        StopCoroutinePostHideDone();
        coroutinePostHideDone = StartCoroutine("PostHideDone");
    }

    /// <summary>
    /// Keeps hiding set for one second after the fade, so Update returns early and the alpha stays
    /// at 0 meanwhile.
    /// </summary>
    IEnumerator PostHideDone()
    {
        yield return new WaitForSeconds(1.0f);
        hiding = false;
    }

    public void UpdateGrandAnimation()
    {
        if (grandAnimation)
        {
            forceInvisible = false;
            grandAnimation = false;

            // The entrance scales up from 0.98, slides 16 units up into its resting position and
            // fades the image in, all over 0.5 s.
            button.transform.localScale = new Vector3(0.98f, 0.98f, 0.98f);
            button.transform.DOScale(1f, 0.5f).SetEase(Ease.OutCubic);

            RectTransform t = button.GetComponent<RectTransform>();
            t.anchoredPosition -= new Vector2(0, 16f);
            t.DOAnchorPos(t.anchoredPosition + new Vector2(0, 16f), 0.5f, false).SetEase(Ease.OutCubic);

            button.image.color = new Color(1f, 1f, 1f, 0f);
            button.image.DOFade(1f, 0.5f).SetEase(Ease.OutCubic);

            AudioManager.Instance.PlaySfx("incoming_signal");
            IncomingButtonManager.incomingSignalSfxCounter = 0;

        }
    }


    // Update is called once per frame
    void Update () {

	    UpdateGrandAnimation();	





		if(hiding) {
			return;
		}
		
		if(TransmissionSemaphore.GreenLight()){
			canvasGroup.alpha = 1.0f;
			
			if(blinkTimer.Fired()){
				// Bright phases last 0.75 s and dim ones 0.5 s, a 1.25 s cycle. Unless
				// forceInvisible is set, every fourth bright phase also plays "incoming_signal".
				if(blinkTimerMode == 0) {

                    if(!forceInvisible) {
					    AudioManager.Instance.PlaySfx("incoming_transmission");

						incomingSignalSfxCounter ++;

						if((incomingSignalSfxCounter % 4) == 0) 
                            AudioManager.Instance.PlaySfx("incoming_signal");
                    }

                    blinkTimerMode = 1;
					blinkTimer.Reset(0.75f);
					
					if(null != buttonText) {
						buttonText.alpha = 1f;
					}

                    if (!FeatureSet.SupportsControllersCached()) {
                        button.image.sprite = highlightedSprite;
                    }
				}
				else{
					blinkTimerMode = 0;
					blinkTimer.Reset(0.5f);
					
					if(null != buttonText) {
						buttonText.alpha = 0.5f;
					}

                    if (!FeatureSet.SupportsControllersCached())
                    {
                        button.image.sprite = normalSprite;
                    }
                }
			}
		}
		else{
            button.image.sprite = normalSprite;
			canvasGroup.alpha = 0.0f;
			
			IncomingButtonManager.incomingSignalSfxCounter = 0;
		}

		// Checked last, so it overrides the alpha set in either branch above.
		if(forceInvisible) {
			canvasGroup.alpha = 0.0f;
        }
    }
}

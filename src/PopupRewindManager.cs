/*
 * Runs the rewind popup. On enable it gathers the discovered rewind nodes into the shared
 * RewindAdapter list, starts on the last one, and shows its text, thumbnail and monetization
 * buttons. Previous and next move RewindAdapter.nodeIndex within that list, and Go closes the
 * popup and calls RewindAdapter.Rewind. While enabled, Update pulses the purchase and ad buttons
 * and a coroutine blinks the risk labels, both on a 0.5 s / 0.75 s rhythm. OnDisable stops the
 * coroutine and unloads the thumbnail.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupRewindManager : MonoBehaviour
{
    /// <summary>
    /// Exclusive upper bound on the rewind indices scanned in OnEnable, so indices 0 to 14 are
    /// considered.
    /// </summary>
    private const int maxRewindNodeIndex = 15;

    public TextMeshProUGUI textDescription;

    public Image   thumbnailImage;

    public GameObject iapObject;
    public GameObject adObject;

    public GameObject popupUnlockCombo;
    public GameObject popupUnlockIap;

    public GameObject riskTop;
    public GameObject riskBottom;

    // -------------------------

    public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;

    // -------------------------

    private PurchasePopupAnimation popupAnimation;

    /// <summary>
    /// Drives the button pulse in Update. In blinkTimerMode 0 the next fire switches to full alpha;
    /// in mode 1 it switches to 0.65.
    /// </summary>
    private Timer blinkTimer = Timer.NewTimer();
    private int   blinkTimerMode = 0;
    private Image iapObjectImage;
    private Image adObjectImage;

    private Coroutine coroutineRiskTextAnimation;

    // -------------------

    void Awake()
    {
        popupAnimation     = GetComponent<PurchasePopupAnimation>();

        iapObjectImage     = iapObject.GetComponent<Image>();
        adObjectImage      = adObject.GetComponent<Image>();
    }

    // ------------

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    // -------------------

    private IEnumerator RiskTextAnimation()
    {
        int count = 0;

        // Each cycle hides both labels for 0.5 s and shows them for 0.75 s; the loop ends after
        // 10000 cycles unless it is stopped earlier.
        while (count < 10000)
        {
            riskTop.SetActive(false);
            riskBottom.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            riskTop.SetActive(true);
            riskBottom.SetActive(true);

            yield return new WaitForSeconds(0.75f);

            count++;
        }
    }

    // ------------

    private void StopCoroutineRiskTextAnimation()
    {
        if (null != coroutineRiskTextAnimation)
        {
            StopCoroutine(coroutineRiskTextAnimation);
            coroutineRiskTextAnimation = null;
        }

    }

    // ------------

    void OnDisable()
    {
        StopCoroutineRiskTextAnimation();

        // Dropping the sprite reference before GC.Collect and UnloadUnusedAssets lets the
        // thumbnail loaded through Resources.Load be freed; this cleanup runs even when quitting.
        thumbnailImage.sprite = null;

        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (AppManager.isQuitting) return;

        EventManager.Instance.StopListening("OnSystemBackButton", OnSystemBackButton);
    }

    // ------------

    void OnEnable()
    {
        AudioManager.Instance.PlaySfx("popup_appear");

        if (null != transmissionCanvasGroup)
        {
            DOTween.To(() => transmissionCanvasGroup.alpha,
                       x => transmissionCanvasGroup.alpha = x,
                       0.35f,
                       0.25f).SetEase(Ease.Linear);
        }

        if (null != panelCanvasGroup)
        {
            DOTween.To(() => panelCanvasGroup.alpha,
                       x => panelCanvasGroup.alpha = x,
                       0.35f,
                       0.25f).SetEase(Ease.Linear);
        }

        blinkTimerMode = 0;
        // Mode 0 with a 0.5 s wait means the buttons keep their current alpha for 0.5 s, then the
        // first fire sets them to full alpha.
        blinkTimer.Reset(0.5f);

        // Any earlier blink loop is stopped first, so only one coroutine runs at a time.
        StopCoroutineRiskTextAnimation();
        coroutineRiskTextAnimation = StartCoroutine(RiskTextAnimation());

        EventManager.Instance.StartListening("OnSystemBackButton", OnSystemBackButton);

        List<StoryNode> rNodes = StoryTree.Instance.GetRewindNodes();

        RewindAdapter.rewindNodes  = new List<StoryNode>();

        // --------

        for (int rIndex=0; rIndex<maxRewindNodeIndex; rIndex++)
        {
            // For each rewind index only the first node carrying it counts, and the break happens
            // whether or not that node was discovered. The list therefore ends up sorted by rewind
            // index: discovered nodes 0 and 3 plus an undiscovered 1 give the list [0, 3].
            for (int nIndex=0; nIndex<rNodes.Count; nIndex++)
            {
                if (rNodes[nIndex].rewindIndex == rIndex)
                {
                    if (Save.Active.RewindPointDiscovered(rNodes[nIndex].id))
                    {
                        RewindAdapter.rewindNodes.Add(rNodes[nIndex]);
                    }
                       
                    break;
                }
            }
        }

        // ---------

        if (RewindAdapter.rewindNodes.Count == 0)
        {
            Utils.LogRed("No rewind nodes defined!!!", true);
        }

        // Starts on the last entry, which has the highest rewind index found; with two entries
        // nodeIndex is 1.
        RewindAdapter.nodeIndex    = RewindAdapter.rewindNodes.Count - 1;

        // ----

        adObject.SetActive(true);
        iapObject.SetActive(true);
        // Passing false applies only the feature checks; PopulateContent then reapplies them using
        // the current node's free-rewind flag.
        ShowHideMonetizationElements(false);

        PopulateContent();
    }

    // -----

    private void ShowHideMonetizationElements(bool _freeRewind)
    {
        // Both buttons are shown first, then hidden as needed. Both are hidden when the game is
        // not free-to-play, when the node is a free rewind, or when free-to-play is unlocked. Only
        // the ad button is hidden when ads are unavailable.
        adObject .SetActive(true);
        iapObject.SetActive(true);

        // f2p

        if (FeatureSet.FreeToPlay() == false || _freeRewind == true)
        {
            adObject.SetActive(false);
            iapObject.SetActive(false);
        }
        else if (FeatureSet.FreeToPlayIsUnlocked() == true)
        {
            adObject.SetActive(false);
            iapObject.SetActive(false);
        }
        else if (FeatureSet.AdsAvailable() == false)
        {
            adObject.SetActive(false);
        }
    }

    // ------------

    private void PopulateContent()
    {
        // The header is a leading space plus the 1-based position; nodeIndex 1 of 3 gives " 2/3",
        // followed by a space and the node's text for the current language.
        string header = " " + (RewindAdapter.nodeIndex + 1) + "/" + RewindAdapter.rewindNodes.Count;
        textDescription.SetText(header + " " + RewindAdapter.rewindNodes[RewindAdapter.nodeIndex].rewindText[Language.Instance.GetLanguage()]);

        // -----

        if (QualityIndex.Instance.HDEnabled())
        {
            // The resource name joins the node's rewindIndex with a quality suffix, so index 4 in
            // HD gives "rewindthumb4@HD". A failed load is logged and leaves the image without a
            // sprite.
            string thumbnailName = "rewindthumb" + RewindAdapter.rewindNodes[RewindAdapter.nodeIndex].rewindIndex + "@HD";
            thumbnailImage.sprite = Resources.Load<Sprite>(thumbnailName);
            if (null == thumbnailImage.sprite)
            {
                Utils.LogRed("PopupRewindManager - could not load HD sprite:" + thumbnailName, true);
            }
        }
        else
        {
            string thumbnailName = "rewindthumb" + RewindAdapter.rewindNodes[RewindAdapter.nodeIndex].rewindIndex + "@SD";
            thumbnailImage.sprite = Resources.Load<Sprite>(thumbnailName);
            if (null == thumbnailImage.sprite)
            {
                Utils.LogRed("PopupRewindManager - could not load SD sprite:" + thumbnailName, true);
            }
        }

        // ------

        ShowHideMonetizationElements(RewindAdapter.rewindNodes[RewindAdapter.nodeIndex].isFreeRewind);
    }

    // ------------

    // <
    public void OnPreviousClick()
	{
        // Clamped at 0, so a click on the first entry shows it again.
        RewindAdapter.nodeIndex--;

        if (RewindAdapter.nodeIndex < 0)
        {
            RewindAdapter.nodeIndex = 0;
        }

        PopulateContent();
	}

    // ------------

    // >
	public void OnNextClick()
	{
		RewindAdapter.nodeIndex++;

		// Clamped at the last index, so a click on the final entry shows it again.
		if (RewindAdapter.nodeIndex > RewindAdapter.rewindNodes.Count - 1)
		{
            RewindAdapter.nodeIndex = RewindAdapter.rewindNodes.Count - 1;
		}

		PopulateContent();
	}

    // ------------

    public void OnGoClick()
	{
        // The popup starts closing before the rewind is requested; the first Rewind argument is
        // true only for the entry at position 0.
        OnCloseClick();

        // -----

        if (RewindAdapter.nodeIndex == 0)
        {
            RewindAdapter.Rewind(true, true);
        }
        else
        {
            RewindAdapter.Rewind(false, true);
        }
	}

    // ------------

    private void OnSystemBackButton()
    {
        OnCloseClick();
    }

    // ------------

    public void OnCloseClick()
    {
        if (null != transmissionCanvasGroup)
        {
            DOTween.To(() => transmissionCanvasGroup.alpha,
                       x => transmissionCanvasGroup.alpha = x,
                       1f,
                       popupAnimation.GetHideAnimationTime()).SetEase(Ease.Linear);
        }

        if (null != panelCanvasGroup)
        {
            DOTween.To(() => panelCanvasGroup.alpha,
                       x => panelCanvasGroup.alpha = x,
                       1f,
                       popupAnimation.GetHideAnimationTime()).SetEase(Ease.Linear);
        }

        popupAnimation.Hide();

        Invoke("OnCloseClickComplete", popupAnimation.GetHideAnimationTime());
    }

    // ------------

    private void OnCloseClickComplete()
    {
        gameObject.SetActive(false);
    }

    // ------------

    void Update()
    {
        // Alternates both button images between full alpha for 0.75 s and 0.65 alpha for 0.5 s.
        if (blinkTimer.Fired())
        {
            if (blinkTimerMode == 0)
            {
                blinkTimerMode = 1;
                blinkTimer.Reset(0.75f);
                iapObjectImage.color = new Color(1f, 1f, 1f, 1f);
                adObjectImage .color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                blinkTimerMode = 0;
                blinkTimer.Reset(0.5f);
                iapObjectImage.color = new Color(1f, 1f, 1f, 0.65f);
                adObjectImage .color = new Color(1f, 1f, 1f, 0.65f);
            }
        }
    }

}

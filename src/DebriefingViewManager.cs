/*
 * Runs the debriefing screen. On enable it picks the localized message text for
 * debriefingMessageId and the screen size, fades the fader out, and a coroutine opens the message
 * panel and reveals the page. Update waits for the text animation to finish, then shows the erase
 * button and slides in its line. Clicking erase collapses the panel, plays an erasing progress
 * bar, fades the fader in, then hides this view's parent, activates the transmission view and
 * broadcasts "OnDebriefingViewLeft".
 */
using System.Collections;
using System.Collections.Generic;

using TMPro;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;


public class DebriefingViewManager : MonoBehaviour {
	/// <summary>
	/// Read in OnEnable to build the text id, so it must be set before this view is enabled.
	/// </summary>
	static public int debriefingMessageId = 0;

	public GameObject transmissionView;

	public GameObject cloudView;

	public GameObject smallTextPage;

	public GameObject largeTextPage;

	public CanvasGroup unseedLogoGroup;

	public CanvasGroup scannningForVirusesGroup;

	public Slider sliderScanningForViruses;

	public CanvasGroup erasingGroup;

	public Slider sliderErasing;

	public GameObject message;

	public GameObject briefingPanel;

	public CanvasGroup nextGroup;

	public GameObject eraseButton;

	public FaderManager fader;

	public Image eraseButtonLine;

	public TextMeshProUGUI pageIndex;

	public TextMeshProUGUI textOperation;

	private GameObject page;

	private AnimatedBriefingText pageText;

	private float lineRight;

	private RectTransform lineRect = null;

	private void Awake() {
		// Large screens use smallTextPage (and the "sdebriefing" ids below); other screens use
		// largeTextPage and "ldebriefing".
		if (FeatureSet.LargeScreen()) {
			page = smallTextPage;
		} else {
			page = largeTextPage;
		}

		pageText = page.GetComponentInChildren<AnimatedBriefingText>();

		page.SetActive(true);
	}

	private void OnEnable() {
		if (FeatureSet.LargeScreen()) {
			// For example, message 2 on a large screen loads "sdebriefing2".
			pageText.SetTextId("sdebriefing" + debriefingMessageId);
		} else {
			pageText.SetTextId("ldebriefing" + debriefingMessageId);
		}		

		unseedLogoGroup.alpha = 1f;
		// An inactive nextGroup is the condition Update waits on before revealing the erase
		// controls.
		nextGroup.gameObject.SetActive(false);

		fader.Reset();
		fader.SetFadeInDuration(2.0f);
		fader.SetFadeOutDuration(0.5f);

		fader.FadeOut();

		cloudView.SetActive(true);

		StartCoroutine(AnimatedBriefingShow());
	}

	private void OnDisable() {
		// During shutdown nothing is reset; otherwise everything is hidden so the next enable
		// starts from a clean state.
		if (AppManager.isQuitting) {
			return;
		}

		cloudView.SetActive(false);
		message.SetActive(false);
		page.SetActive(false);
		nextGroup.gameObject.SetActive(false);
		eraseButton.SetActive(false);
	}

	private IEnumerator AnimatedBriefingShow() {
		yield return new WaitForSeconds(1.5f);

		message.SetActive(true);
		AudioManager.Instance.PlaySfx("open_briefing_message");
		var briefingPanelRectTransform = briefingPanel.GetComponent<RectTransform>();
		// The panel starts collapsed at height 120 and grows to 658 over 1 s while fading in, as
		// the operation label fades out.
		briefingPanelRectTransform.sizeDelta = new Vector2(458, 120);
		var briefingPanelCanvasGroup = briefingPanel.GetComponent<CanvasGroup>();
		DOTween.To( () => briefingPanelCanvasGroup.alpha, x => briefingPanelCanvasGroup.alpha = x, 1.0f, 0.5f).SetEase(Ease.OutQuad);
		briefingPanelRectTransform.DOSizeDelta(new Vector2(458, 658), 1.0f).SetEase(Ease.OutQuad);
		DOTween.To( () => textOperation.alpha, x => textOperation.alpha = x, 0f, 0.35f).SetEase(Ease.InSine);

		yield return new WaitForSeconds(0.15f);

		// The page counter is always "1/1".
		pageIndex.SetText(Strings.Instance.GetString("decode") + " " + 1 + "/" + 1);
		page.SetActive(true);
		var pageCanvasGroup = page.GetComponent<CanvasGroup>();
		DOTween.To( () => pageCanvasGroup.alpha, x => pageCanvasGroup.alpha = x, 1.0f, 0.5f).SetEase(Ease.OutQuad);

		yield return new WaitForSeconds(0.5f);

		// Fades the logo only after the page has had 0.5 s to appear.
		DOTween.To( () => unseedLogoGroup.alpha, x => unseedLogoGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.InSine);

		yield break;
	}

	private IEnumerator AnimatedBriefingHide() {
		var briefingPanelCanvasGroup = briefingPanel.GetComponent<CanvasGroup>();
		DOTween.To( () => briefingPanelCanvasGroup.alpha, x => briefingPanelCanvasGroup.alpha = x, 0.0f, 1.0f).SetEase(Ease.OutQuad);
		var briefingPanelRectTransform = briefingPanel.GetComponent<RectTransform>();
		briefingPanelRectTransform.DOSizeDelta(new Vector2(458, 120), 1.0f).SetEase(Ease.OutQuad);

		yield return new WaitForSeconds(0.15f);

		// Finishes the fade-in started in Update (tagged with SetTarget(nextGroup)) so it cannot
		// compete with the fade-out below.
		nextGroup.DOComplete();

		DOTween.To( () => nextGroup.alpha, x => nextGroup.alpha = x, 0f, 0.4f).SetEase(Ease.OutQuad);

		DOTween.To( () => erasingGroup.alpha, x => erasingGroup.alpha = x, 1.0f, 0.35f).SetEase(Ease.OutQuad);
		// The erasing bar fills linearly to 0.9355 over 1 s while its group fades in.
		DOTween.To( () => sliderErasing.value, x => sliderErasing.value = x, 0.9355f, 1.0f).SetEase(Ease.Linear);

		yield return new WaitForSeconds(0.5f);

		DOTween.To( () => erasingGroup.alpha, x => erasingGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.InQuad);

		// Started after the erasing group begins fading out; this coroutine ends here.
		StartCoroutine(FaderEffect());

		yield break;
	}

	public void OnEraseButtonClick() {
		eraseButton.SetActive(false);

		StartCoroutine(AnimatedBriefingHide());
	}

	private IEnumerator FaderEffect() {
		fader.FadeIn();
		// Waits the fader's fade-in duration (2 s as set in OnEnable) before leaving the view.
		yield return new WaitForSeconds(fader.GetFadeInDuration());

		OnDebriefingViewLeaveFadeOut();
	}

	private void OnDebriefingViewLeaveFadeOut() {
		ShowTransmissionView();

		EventManager.Instance.BroadcastEvent("OnDebriefingViewLeft");
	}

	/// <summary>
	/// Deactivating the parent also disables this object, which runs OnDisable.
	/// </summary>
	private void ShowTransmissionView() {
		// Hide itself from hierarchy
		transform.parent.gameObject.SetActive(false);

		transmissionView.SetActive(true);
	}

	#region Page index
	private void Update() {
		// Runs once per enable, because nextGroup is activated inside the branch.
		if (!nextGroup.gameObject.activeSelf && pageText.AnimationComplete()) {
			lineRect = eraseButtonLine.GetComponent<RectTransform>();

			eraseButton.SetActive(true);
			nextGroup.gameObject.SetActive(true);
			// Start offset depends on aspect ratio: an aspect lerp of 1 gives -45, 0 gives -164;
			// the tween then slides it to 0 over 0.7 s.
			lineRight = Mathf.Lerp(-45, -164, 1f - Utils.GetWidescreenToiPadAspectRatioLerp());
			DOTween.To(() => lineRight, x => lineRight = x, 0.0f, 0.7f).SetEase(Ease.OutQuad);
			DOTween.To(() => nextGroup.alpha, x => nextGroup.alpha = x, 1f, 1.5f).SetEase(Ease.OutQuad).SetTarget(nextGroup);
	  	}

		// The tween writes only the float, so Update copies it into the line's right offset every
		// frame.
		if (lineRect) {
			lineRect.offsetMax = new Vector2(lineRight, lineRect.offsetMax.y);
		}	  
	}
	#endregion
}

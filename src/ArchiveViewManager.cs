/*
 * Shows the received sample images one at a time, newest first, with retro screen effects between
 * them. OnEnable loads the sample list from the active save, reverses it, picks the HD or SD image
 * pair and runs a startup Transition with a loading bar. ScrollNext and ScrollPrev move curImage
 * and run a zero-delay Transition that crossfades the previous picture out. transitionInProgress
 * blocks navigation and the back button until a Transition ends, and UpdateButtons sets the
 * counter, the button states and one navigation layer. Leaving fades the screen, drops the sprite
 * references, frees unused assets and switches back to the transmission view.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;


public class ArchiveViewManager : MonoBehaviour
{
	//
	// Designer
	//
	public GameObject transmissionView;
	public FaderManager fader;
	
	/// <summary>
	/// Working pair taken from imagesSD or imagesHD in OnEnable: element 0 holds the current
	/// picture and element 1 holds a copy of the previous one while it fades out.
	/// </summary>
	public Image[] images;
	public Image[] imagesSD;
	public Image[] imagesHD;
	public ImageEffectsSelector imageEffects;
	public GameObject background;
	
	public Button buttonNext;
	public Button buttonPrev;
		
	public TextMeshProUGUI textCounter;
	public TextMeshProUGUI infoText;
	public CanvasGroup infoTextCanvasGroup;
	
	public CanvasGroup decorElementsCanvasGroup;
	public CanvasGroup footerCanvasGroup;
	
	public Slider loadingBar;
	
	public GameObject[] navigationLayers;




	//
	// State	
	//
	int curImage = -1;
	/// <summary>
	/// Stays true for the whole of Transition, and ScrollNext, ScrollPrev and the back button
	/// return early while it is set.
	/// </summary>
	bool transitionInProgress;
	/// <summary>
	/// Ordered newest first once OnEnable has reversed it, so index 0 is the latest sample.
	/// </summary>
	List<int> imageSamples = new List<int>();
	bool lastClickedButtonWasNext = true;
	/// <summary>
	/// Cached HD probe result: -1 means not yet checked, 0 means missing and 1 means present.
	/// OnDisable resets it, so every enable probes again.
	/// </summary>
	int hdAssetsAvailable = -1;

	/// <summary>
	/// Returns true only when quality allows HD and the HD sprite for imageSamples[0] loads. The
	/// probe runs once per cache reset, so with HD on the list must already be loaded and non-empty
	/// at the first call.
	/// </summary>
	private bool HDEnabled()
	{
		if (QualityIndex.Instance.HDEnabled())
		{			
			if (hdAssetsAvailable < 0 )
			{
				string hdfilename = "sampleimage" + imageSamples[0] + "@HD";
									
							
				Sprite hdSprite = Resources.Load<Sprite>(hdfilename);
				
				if(null== hdSprite)
				{
					hdAssetsAvailable = 0;		//	NO
					Utils.LogRed("ArchiveViewManager - could not load HD sprite:"+hdfilename);
				}
				else
				{
					hdAssetsAvailable = 1;
				}							
			}			
			
			return (1==hdAssetsAvailable);	//	YES
		}
		
		return false;//	NO
	}



    //
    // Implementation
    //
	void OnEnable()
	{		
		// Load then go reversed because we want the latest sample on top
		imageSamples.Clear();
		// Must run before HDEnabled below, which probes with the first entry of this list.
		imageSamples = Save.Active.GetReceivedSamplesList();
		imageSamples.Reverse();
		
		// Reset sprites
		imagesHD[0].gameObject.SetActive(false);
		// All four candidates start inactive, so only the pair chosen next can appear.
		imagesHD[1].gameObject.SetActive(false);
		imagesSD[0].gameObject.SetActive(false);
		imagesSD[1].gameObject.SetActive(false);			
		
		// Assign to use on the fly between 
		if(HDEnabled())
		{						
			images[0] = imagesHD[0];
			images[1] = imagesHD[1];		
		}
		else 
		{			
			images[0] = imagesSD[0];
			images[1] = imagesSD[1];	
		}
		

		EventManager.Instance.StartListening("OnSystemBackButtonFooter", OnSystemBackButtonFooter);		
		
		lastClickedButtonWasNext = true;
		background.SetActive(true);
		imageEffects.HideRetroPixelProEffect();
		imageEffects.HideVignetteAndChromaticAberrationEffect();
		imageEffects.HideNoiseAndScratchesEffect();
		imageEffects.HideVideoGlitchSpectrumOffsetEffect();
		images[0].gameObject.SetActive(false);
		images[0].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		images[1].gameObject.SetActive(false);
		images[1].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		// A value of -1 sends the first Transition down its startup path, and UpdateButtons treats
		// it as index 0.
		curImage = -1;
		transitionInProgress = false;
		infoTextCanvasGroup.alpha = 0.0f;
		decorElementsCanvasGroup.alpha = 0.0f;
		footerCanvasGroup.alpha = 0.0f;
		loadingBar.value = 0.0f;
		// Before any image is shown, the path names the newest sample, whose number equals the
		// sample count. Transition later shows count minus curImage, which gives the same value at
		// index 0.
		UpdateInfoText(imageSamples.Count);
		UpdateButtons();		
		fader.FadeOut();				
				
		// Startup timing: a 0.25 s wait, then 1.25 s while the loading bar fills, before the first
		// image appears.
		StartCoroutine(Transition(1.25f));		
	}
	
	void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}
	
	void OnDisable()
	{
		// Reset before the quit check, so the next enable probes for HD assets again.
		hdAssetsAvailable = -1;
		
		// During application quit, the rest of the teardown is skipped.
		if (AppManager.isQuitting) return;
		
		images[0].gameObject.SetActive(false);
		images[1].gameObject.SetActive(false);
		
		EventManager.Instance.StopListening("OnSystemBackButtonFooter", OnSystemBackButtonFooter);
	}
	
	/// <summary>
	/// Ignored while a Transition runs. OnArchiveViewLeave itself has no such guard.
	/// </summary>
	public void OnSystemBackButtonFooter()
	{
		if (transitionInProgress) return;
		OnArchiveViewLeave();
	}
	
	public void OnArchiveViewLeave()
	{
		fader.FadeIn(OnArchiveViewLeaveFadeOut);
	}
	
	private void OnArchiveViewLeaveFadeOut()
	{
		// Clearing all four sprite references lets UnloadUnusedAssets release sprites that were
		// loaded through Resources.
		imagesHD[0].sprite = null;
		imagesHD[1].sprite = null;
		imagesSD[0].sprite = null;
		imagesSD[1].sprite = null;
		System.GC.Collect();
        Resources.UnloadUnusedAssets();

		// Deactivating the parent also disables this component, so OnDisable stops listening for
		// the back button.
		ShowTransmissionView();
		EventManager.Instance.BroadcastEvent("OnArchiveViewLeft");			
	}	
	
	private void ShowTransmissionView()
	{
		transform.parent.gameObject.SetActive(false);	
		transmissionView.SetActive(true);	
	
	}

    public void ScrollNext()
    {
		if (transitionInProgress) return;
		EventSystemManager.Instance.Reset();

		// curImage grows toward older samples because the list is newest first. At the last index
		// nothing moves, but UpdateButtons still runs.
		if (curImage < (imageSamples.Count - 1))
        {
			lastClickedButtonWasNext = true;
			curImage++;			
			StartCoroutine(Transition(0.0f));
		}

		UpdateButtons();
    }

	public void ScrollPrev()
	{
		if (transitionInProgress) return;
		EventSystemManager.Instance.Reset();
		// Index 0 is the newest sample, so Prev stops there.
		if (curImage > 0)
		{
			lastClickedButtonWasNext = false;
			curImage--;
			StartCoroutine(Transition(0.0f));
		}

		UpdateButtons();
	}

	

	private void UpdateInfoText(int _imageIndex)
	{
		string path;
		// Pads to two digits: index 7 gives the imagepath string followed by 07.pix, and index 12
		// gives 12.pix. Three-digit values are left unchanged.
		if (_imageIndex < 10)
		{
			path = Strings.Instance.GetString("imagepath") + "0" + _imageIndex + ".pix";
		}
		else
		{
			path = Strings.Instance.GetString("imagepath") + _imageIndex + ".pix";
		}

		infoText.SetText(path);
	}

	private void UpdateButtons()
	{		
		int shownImage = curImage;
		if (shownImage < 0)
        {	// 0-index for armoured images at startup
			shownImage = 0;
		}

		if (shownImage == 0)
        {
			buttonPrev.interactable = false;
		}
		else 
		{
			buttonPrev.interactable = true;
		}

		// With a single sample, both buttons end up disabled.
		if (shownImage == imageSamples.Count - 1)
        {
			buttonNext.interactable = false;
		}
		else 
		{
			buttonNext.interactable = true;
		}

		UpdateNavigation();

		// The counter counts down from the newest: with 5 samples, curImage 0 shows 5/5 and
		// curImage 4 shows 1/5.
		textCounter.text = (imageSamples.Count - shownImage).ToString() + "/" + imageSamples.Count.ToString();
	}
		
	private void UpdateNavigation()
	{
		StartCoroutine(UpdateNavigationDelayed());
	}

	/// <summary>
	/// Waits for the end of the frame and clears the first five layers, so at least five entries
	/// are required. After a second end-of-frame wait it turns on one layer chosen by the button
	/// states: when both are interactable, layer 1 or layer 4 depending on the last direction; Next
	/// only gives layer 3, Prev only gives layer 2 and neither gives layer 0. Each case broadcasts
	/// its own event.
	/// </summary>
	private IEnumerator UpdateNavigationDelayed()
	{
		yield return new WaitForEndOfFrame();

		// Reset
		for (int i = 0; i < 5; i++)
		{
			navigationLayers[i].SetActive(false);
		}

		yield return new WaitForEndOfFrame();

		if (buttonNext.interactable && buttonPrev.interactable)
        {
			if (lastClickedButtonWasNext)
			{
				navigationLayers[1].SetActive(true);
			}
			else
			{
				navigationLayers[4].SetActive(true);
			}
			EventManager.Instance.BroadcastEvent("OnArchiveViewNavigationLayer2Activated");
		}
		else if (buttonNext.interactable && !buttonPrev.interactable)
        {
			navigationLayers[3].SetActive(true);
			EventManager.Instance.BroadcastEvent("OnArchiveViewNavigationLayer4Activated");
		}
		else if (!buttonNext.interactable && buttonPrev.interactable)
        {
			navigationLayers[2].SetActive(true);
			EventManager.Instance.BroadcastEvent("OnArchiveViewNavigationLayer3Activated");
		}
		else if (!buttonNext.interactable && !buttonPrev.interactable)
        {
			navigationLayers[0].SetActive(true);
			EventManager.Instance.BroadcastEvent("OnArchiveViewNavigationLayer1Activated");
		}
	}

	/// <summary>
	/// Runs one image change. _delay is 1.25 at startup, where it also times the loading bar, and 0
	/// for navigation. After the delay it raises the retro pixel effect over 0.7 s and loads the
	/// picture, waits 0.7 s, updates the info text and swaps the effects, then lowers the pixel
	/// effect over a further 0.7 s.
	/// </summary>
	private IEnumerator Transition(float _delay)
	{
		transitionInProgress = true;

		if (curImage < 0)
		{			
			yield return new WaitForSeconds(0.25f);
			
			// Fills the bar to 0.9355 over the same time as the wait that follows.
			DOTween.To(() => loadingBar.value, x => loadingBar.value = x, 0.9355f, _delay);
		}

		yield return new WaitForSeconds(_delay);

		AudioManager.Instance.PlaySfx("image_change", true);
		imageEffects.ShowRetroPixelProEffect();
		DOTween.To(() => imageEffects.GetRetroPixelProEffect().strength, x => imageEffects.GetRetroPixelProEffect().strength = x, 1.0f, 0.7f).SetEase(Ease.OutExpo);

		if (curImage < 0)
        {	// Startup only (armour always on top)
			curImage++;
		}


		// Only the startup run takes this branch. Returning to index 0 with Prev passes a zero
		// delay and crossfades like any other step.
		if (curImage == 0 && _delay > 0.0f)
        {
			DOTween.To(() => imageEffects.GetVideoGlitchOldTapeEffect().amount, x => imageEffects.GetVideoGlitchOldTapeEffect().amount = x, 0.1f, 0.7f).SetEase(Ease.Linear);

			images[0].gameObject.SetActive(true);
			
			if(HDEnabled())
			{
				// An HD sprite holds one sample. If it fails to load, the SD fallback below runs.
				string hdfilename = "sampleimage" + imageSamples[curImage] + "@HD";				
							
				images[0].sprite = Resources.Load<Sprite>(hdfilename);
				
				if(null== images[0].sprite)
				{
					Utils.LogRed("ArchiveViewManager - could not load HD sprite:"+hdfilename);
				}
			}
			
			if(!HDEnabled() || (null== images[0].sprite))
			{
				// An SD sprite holds two consecutive samples, the even one first. Sample 4 loads
				// sampleimage45@SD placed at y -640, and sample 5 loads the same sprite placed at
				// y +640; 4 + 1 is summed as an int before being appended.
				string filename = "sampleimage";
				if (imageSamples[curImage] % 2 == 0)
				{
					filename += imageSamples[curImage];
					filename += imageSamples[curImage] + 1;
					filename += "@SD";
					images[0].rectTransform.anchoredPosition = new Vector2(0, -640);
				}
				else
				{
					filename += imageSamples[curImage] - 1;
					filename += imageSamples[curImage];
					filename += "@SD";
					images[0].rectTransform.anchoredPosition = new Vector2(0, 640);
				}
			
				images[0].sprite = Resources.Load<Sprite>(filename);
				
				if(null== images[0].sprite)
				{
					Utils.LogRed("ArchiveViewManager - could not load SD sprite:"+filename);
				}
			}
			
			
			// The image and the text, decor and footer groups all fade in over 0.7 s, matching the
			// wait after this branch.
			images[0].DOFade(1.0f, 0.7f).SetEase(Ease.InExpo);

			DOTween.To(() => infoTextCanvasGroup.alpha, x => infoTextCanvasGroup.alpha = x, 1.0f, 0.7f).SetEase(Ease.InExpo);
			DOTween.To(() => decorElementsCanvasGroup.alpha, x => decorElementsCanvasGroup.alpha = x, 1.0f, 0.7f).SetEase(Ease.InExpo);
			DOTween.To(() => footerCanvasGroup.alpha, x => footerCanvasGroup.alpha = x, 1.0f, 0.7f).SetEase(Ease.OutExpo);
		}
		else
		{			
			// Crossfade: images[1] takes the previous sprite and position at full alpha and fades
			// out, while images[0] receives the new sprite and fades in from zero.
			images[1].gameObject.SetActive(true);
			images[1].sprite = images[0].sprite;
			images[1].rectTransform.anchoredPosition = images[0].rectTransform.anchoredPosition;
			images[1].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);			
			images[1].DOFade(0.0f, 0.7f).SetEase(Ease.InExpo);			
						
			images[0].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			images[0].DOFade(1.0f, 0.7f).SetEase(Ease.OutExpo);			
			if(HDEnabled())
			{
				string hdfilename = "sampleimage" + imageSamples[curImage] + "@HD";				
							
				images[0].sprite = Resources.Load<Sprite>(hdfilename);
				
				if(null== images[0].sprite)
				{
					Utils.LogRed("ArchiveViewManager - could not load HD sprite:"+hdfilename);
				}
			}
			
			if(!HDEnabled() || (null== images[0].sprite))
			{
				string filename = "sampleimage";
				if (imageSamples[curImage] % 2 == 0)
				{
					filename += imageSamples[curImage];
					filename += imageSamples[curImage] + 1;
					filename += "@SD";
					images[0].rectTransform.anchoredPosition = new Vector2(0, -640);
				}
				else
				{
					filename += imageSamples[curImage] - 1;
					filename += imageSamples[curImage];
					filename += "@SD";
					images[0].rectTransform.anchoredPosition = new Vector2(0, 640);
				}
			
				images[0].sprite = Resources.Load<Sprite>(filename);
				
				if(null== images[0].sprite)
				{
					Utils.LogRed("ArchiveViewManager - could not load SD sprite:"+filename);
				}
			}			
		}

		yield return new WaitForSeconds(0.7f);
		
		// The newest sample shows the full count, so with 5 samples, curImage 2 shows 3.
		UpdateInfoText(imageSamples.Count - curImage);
		
		background.SetActive(false);
		imageEffects.ShowVignetteAndChromaticAberrationEffect();
		imageEffects.ShowNoiseAndScratchesEffect();
		imageEffects.ShowVideoGlitchSpectrumOffsetEffect();
		DOTween.To(() => imageEffects.GetRetroPixelProEffect().strength, x => imageEffects.GetRetroPixelProEffect().strength = x, 0.0f, 0.7f).SetEase(Ease.InExpo);

		yield return new WaitForSeconds(0.7f);

		imageEffects.HideRetroPixelProEffect();

		// Navigation is accepted again only after both 0.7 s phases have finished.
		transitionInProgress = false;

		// Releases assets that the swapped-out sprites no longer reference.
		System.GC.Collect();
        Resources.UnloadUnusedAssets();
	}

}

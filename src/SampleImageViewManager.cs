/*
 * Shows a received sample image after a timed "reconstruction" animation, then lets any input fade
 * the view out and return to the transmission view. OnEnable picks the HD or SD sprite, builds the
 * info text, arms the exit timer and starts ReconstructionAnimation, which tweens a set of image
 * effects down from the values ResetEffects sets. When the "OnSampleImageReconstructionComplete"
 * event arrives, its handler shows the completion notice, starts the blinking continue prompt and
 * shortens the exit timer to one. Update accepts input only after that timer fires, and the
 * exiting flag lets it start FaderEffect at most once per enable.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SampleImageViewManager : MonoBehaviour
{
  [Header("Game Objects")]
  public GameObject     transmissionView;
  public UnityEngine.UI.Image sampleImageSD;
  public UnityEngine.UI.Image sampleImageHD;
  public GameObject     removeNoiseNotification;
  public GameObject     reconstructSignalNotification;
  public GameObject     reconstructCompleteNotification;
  public ImageEffectsSelector  imageEffects;
  public FaderManager   fader;
  public GameObject     progress;
  public GameObject     continueNotification;
  public TMPro.TextMeshProUGUI continueNotificationText;
  public TMPro.TextMeshProUGUI infoText;
  
  /// <summary>
  /// Static, so SetSampleImageId can set it before the view is enabled. HDEnabled and OnEnable
  /// build resource names from it.
  /// </summary>
  private static int    sampleImageId;
  /// <summary>
  /// Used both as the end value of the old-tape tween and as the duration of the grain-size tween
  /// in RemoveNoiseEffect.
  /// </summary>
  private const float   fadeInTime         = 0.1f;
  private const float   fadeOutTime        = 0.9f;
  /// <summary>
  /// Set once input has started the fade-out, so Update cannot start a second FaderEffect. OnEnable
  /// clears it.
  /// </summary>
  private bool          exiting            = false;
  /// <summary>
  /// Each coroutine handle stays null when nothing is running, so the matching Stop helper can
  /// cancel it and clear it.
  /// </summary>
  private Coroutine     coroutineReconstructionAnimation;
  private Coroutine     coroutineReconstructionCompleteAnimation;
  private Coroutine     coroutineTapToContinueAnimation;
  /// <summary>
  /// Input is ignored until this timer fires. OnEnable resets it to 100 and the completion handler
  /// resets it to 1.
  /// </summary>
  private Timer         exitAllowTimer      = Timer.NewTimer();
  /// <summary>
  /// Caches the HD probe result: -1 means not yet checked, 0 means the sprite is missing and 1
  /// means it is present. OnDisable puts it back to -1, so the next enable probes again for
  /// whatever id is set then.
  /// </summary>
  private int           hdAssetsAvailable  = -1;
  
  /// <summary>
  /// Returns true only when the quality setting allows HD and the HD sprite for the current id
  /// loads. Only the first call after an enable loads the sprite; later calls reuse the cached
  /// result. For example, id 7 probes "sampleimage7@HD".
  /// </summary>
  private bool HDEnabled()
  {
    if(QualityIndex.Instance.HDEnabled())
    {  
      if(hdAssetsAvailable<0)
      {
        string resourceName                 = "sampleimage"+sampleImageId+"@HD";
        Sprite hdSprite                     = Resources.Load<Sprite>(resourceName);
        if(null==hdSprite)
        {
          hdAssetsAvailable                 = 0;
          Utils.LogRed("SampleImageViewManager - could not load HD sprite:"+resourceName);  
        }
        else
        {
          hdAssetsAvailable                 = 1;
        }
      }
      return hdAssetsAvailable==1;
    }
    return false;
  }
  
  /// <summary>
  /// Call this before enabling the view, because OnEnable reads the id to choose its sprite.
  /// </summary>
  public static void SetSampleImageId(int _sampleImageId)
  {
    sampleImageId                                       = _sampleImageId;
  }

  void OnDisable()
  {
    // The cache is cleared before the quitting check, so even during quit it is reset.
    hdAssetsAvailable                                   = -1;
    // During application quit the method returns here and skips the sound, listener and coroutine
    // cleanup below.
    if(AppManager.isQuitting)
    {
      return;
    }
    
    if(AudioManager.IsAvailable())
    {
      AudioManager.Instance.KillSfx("decoding_complete");
    }
    
    EventManager.Instance.StopListening("OnSampleImageReconstructionComplete", OnSampleImageReconstructionComplete);
    // Clearing all three handles lets the next OnEnable start its coroutines without stale
    // references.
    StopCoroutineReconstructionAnimation();
    StopCoroutineReconstructionCompleteAnimation();
    StopCoroutineTapToContinueAnimation();
  }

  /// <summary>
  /// Each Stop helper does nothing when its handle is null. Otherwise it stops that coroutine and
  /// nulls the handle.
  /// </summary>
  private void StopCoroutineReconstructionAnimation()
  {
    if(coroutineReconstructionAnimation!=null)
    {
      StopCoroutine(coroutineReconstructionAnimation);
      coroutineReconstructionAnimation                  = null;
    }
  }
  
  private void StopCoroutineReconstructionCompleteAnimation()
  {
    if(coroutineReconstructionCompleteAnimation!=null)
    {
      StopCoroutine(coroutineReconstructionCompleteAnimation);
      coroutineReconstructionCompleteAnimation          = null;
    }
  }
  
  private void StopCoroutineTapToContinueAnimation()
  {
    if(coroutineTapToContinueAnimation!=null)
    {
      StopCoroutine(coroutineTapToContinueAnimation);
      coroutineTapToContinueAnimation                   = null;
    }
  }
  
  public void OnEnable()
  {       
    AudioManager.Instance.PlaySfx("decoding");
    
    // Exactly one of the two Image objects is left active, and it matches the HD decision made
    // here.
    if(HDEnabled())
    {
      sampleImageSD.gameObject.SetActive(false);
      sampleImageHD.gameObject.SetActive(true);
    }
    else
    {
      sampleImageSD.gameObject.SetActive(true);
      sampleImageHD.gameObject.SetActive(false); 
    }
        
    exiting                                             = false;  
    // This subscription is paired with StopListening in OnDisable, so the handler is registered
    // only while the view is enabled.
    EventManager.Instance.StartListening("OnSampleImageReconstructionComplete", OnSampleImageReconstructionComplete);
    
    continueNotification.SetActive(false); 
    progress.SetActive(true);             
    
    // FaderEffect later waits GetFadeInDuration, which is the 0.5 set here, before leaving the
    // view.
    fader.SetFadeInDuration(0.5f);
    fader.SetFadeOutDuration(0.5f);
    fader.FadeOut();
               
    int receivedSampleCount                             = Save.Active.GetReceivedSampleCount();
    string info;
    // Counts below 10 get a leading zero: count 7 gives "07.pix", count 12 gives "12.pix". A
    // timestamp and a random byte figure between the two bounds follow the file name.
    if(receivedSampleCount<10)
    {
      info                                              = Strings.Instance.GetString("imagepath") 
                                                        + "0" 
                                                        + Save.Active.GetReceivedSampleCount() 
                                                        + ".pix\n" 
                                                        + "[" + Utils.GetSystemTimeHMS() + "]" 
                                                        + " " + Utils.RandInt(1024050, 1450291) + " " + Strings.Instance.GetString("imagepathbytes");
    }
    else
    {
      info                                              = Strings.Instance.GetString("imagepath") 
                                                        + Save.Active.GetReceivedSampleCount() 
                                                        + ".pix\n" 
                                                        + "[" + Utils.GetSystemTimeHMS() + "]" 
                                                        + " " + Utils.RandInt(1024050, 1450291) + " " + Strings.Instance.GetString("imagepathbytes");
    }
    infoText.SetText(info);
    
    // Blocks exit input while reconstruction runs. The completion handler shortens the wait to 1.
    exitAllowTimer.Reset(100.0f);
    
    if(HDEnabled())
    {
      // The HD sprite is loaded again here, even though HDEnabled already loaded it once to probe,
      // and a failure is logged.
      string resourceName                               = "sampleimage"+sampleImageId+"@HD";
      sampleImageHD.sprite                              = Resources.Load<Sprite>(resourceName);
      if(null==sampleImageHD.sprite)
      {
        Utils.LogRed("SampleImageViewManager - could not load HD sprite:"+resourceName);  
      }
    }
  
    // Falls back to SD when HD is off or the HD sprite did not load.
    if(!HDEnabled() || null==sampleImageHD.sprite)
    {
      string resourceName                               = "sampleimage";
      // SD sprites are named after an even/odd id pair. Both ids of a pair load the same sprite
      // and differ only in vertical position. Id 4 loads "sampleimage45@SD" at y -640, and id 5
      // loads the same sprite at y +640. Id 10 gives "sampleimage1011@SD".
      if(sampleImageId%2==0)
      {
        resourceName                                    += sampleImageId;
        resourceName                                    += (sampleImageId+1);
        resourceName                                    += "@SD";                                                                                                          
       
        sampleImageSD.rectTransform.anchoredPosition      = new Vector2(0, -640);
      }
      else
      {           
        resourceName                                    += (sampleImageId-1);
        resourceName                                    += sampleImageId;
        resourceName                                    += "@SD";
        
        sampleImageSD.rectTransform.anchoredPosition      = new Vector2(0,  640);
      }
         
      sampleImageSD.sprite                              = Resources.Load<Sprite>(resourceName);
      if(null==sampleImageSD.sprite)
      {
        Utils.LogRed("SampleImageViewManager - could not load SD sprite:"+resourceName);  
      }
    }
                
    // Any animation left from a previous enable is stopped before a fresh one starts.
    StopCoroutineReconstructionAnimation();
    coroutineReconstructionAnimation                    = StartCoroutine(ReconstructionAnimation());
  }

  /// <summary>
  /// Once the exit timer has fired, any held key, a left or right mouse release, an Escape release
  /// or a touch release starts the fade-out. The exiting flag is set first so that the fade-out
  /// starts only once.
  /// </summary>
  public void Update()
  {  
    if(!exiting)
    {
      if(exitAllowTimer.Fired())
      {
        if(Input.anyKey || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.Escape))
        {
          exiting                                         = true;
          StartCoroutine(FaderEffect());
        }
        else if(Utils.TouchRelease())
        {
          exiting                                         = true;
          StartCoroutine(FaderEffect());  
        }
      }
    }                
  }
  
  /// <summary>
  /// Runs when the completion event arrives. It hides the progress indicator, shows the completion
  /// notice, starts the blinking prompt and lets input exit after the shortened timer.
  /// </summary>
  private void OnSampleImageReconstructionComplete()
  {    
    progress.SetActive(false);
    
    StopCoroutineReconstructionCompleteAnimation();
    coroutineReconstructionCompleteAnimation            = StartCoroutine(ReconstructionCompleteAnimation());
    coroutineTapToContinueAnimation                     = StartCoroutine(TapToContinueAnimation());
    
    exitAllowTimer.Reset(1.0f);
  }
  
  /// <summary>
  /// The fader covers the screen first, and the view is left only after the fade-in duration has
  /// passed.
  /// </summary>
  IEnumerator FaderEffect() 
  {
    fader.FadeIn();
    yield return new WaitForSeconds(fader.GetFadeInDuration());
    OnSampleImageViewLeave();
  }
  
  /// <summary>
  /// The sprite references are cleared before GC.Collect and Resources.UnloadUnusedAssets, so the
  /// loaded textures are no longer referenced when unused assets are unloaded.
  /// </summary>
  private void OnSampleImageViewLeave()
  {
    sampleImageSD.sprite                                = null;
    sampleImageHD.sprite                                = null;
    
    GC.Collect();
    Resources.UnloadUnusedAssets();
        
    ShowTransmissionView();
  }
  
  private void ShowTransmissionView()
  {
    // The parent container is deactivated, which also triggers this component's OnDisable cleanup,
    // before the transmission view is shown.
    transform.parent.gameObject.SetActive(false);
    transmissionView.SetActive(true);
    EventManager.Instance.BroadcastEvent("OnSampleImageViewLeft");
  }
  
  /// <summary>
  /// Tweens the retro pixel strength linearly from its current value to 0 over _time. The getter
  /// and setter fetch the effect again on every step.
  /// </summary>
  private void ReconstructSignalEffect(float _time)
  {
    DOTween.To(()    => {
                          return imageEffects.GetRetroPixelProEffect().strength; 
                        }, 
               x     => {
                          imageEffects.GetRetroPixelProEffect().strength = x; 
                        }, 
               0.0f, _time).SetEase(Ease.Linear);
  }
  
  /// <summary>
  /// Tweens four effects to 0 and the old-tape amount to fadeInTime (0.1), all linearly over _time.
  /// Grain size goes to 1.5 over only fadeInTime with InQuad easing, so it changes almost at once.
  /// The starting values come from ResetEffects.
  /// </summary>
  private void RemoveNoiseEffect(float _time)
  {
    DOTween.To(()    => {
                          return imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount; 
                        }, 
               x     => {
                          imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount = x; 
                        }, 
               0.0f, _time).SetEase(Ease.Linear);
    DOTween.To(()    => {
                          return imageEffects.GetDigitalGlitchEffect().intensity; 
                        }, 
               x     => {
                          imageEffects.GetDigitalGlitchEffect().intensity = x; 
                        }, 
               0.0f, _time).SetEase(Ease.Linear);   
    DOTween.To(()    => {
                          return imageEffects.GetVideoGlitchNoiseDigitalEffect().amount; 
                        }, 
               x     => {
                          imageEffects.GetVideoGlitchNoiseDigitalEffect().amount = x; 
                        }, 
               0.0f, _time).SetEase(Ease.Linear);   
    DOTween.To(()    => {
                          return imageEffects.GetNoiseAndGrainEffect().intensityMultiplier; 
                        }, 
               x     => {
                          imageEffects.GetNoiseAndGrainEffect().intensityMultiplier = x; 
                        }, 
               0.0f, _time).SetEase(Ease.Linear);
    DOTween.To(()    => {
                          return imageEffects.GetVideoGlitchOldTapeEffect().amount; 
                        }, 
               x     => {
                          imageEffects.GetVideoGlitchOldTapeEffect().amount = x; 
                        }, 
               fadeInTime, _time).SetEase(Ease.Linear);
    DOTween.To(()    => {
                          return imageEffects.GetNoiseAndScratchesEffect().grainSize; 
                        }, 
               x     => {
                          imageEffects.GetNoiseAndScratchesEffect().grainSize = x; 
                        }, 
               1.5f, fadeInTime).SetEase(Ease.InQuad);
  }

  /// <summary>
  /// Sets the starting values the reconstruction tweens animate down from. It shows all effects and
  /// hides every notification.
  /// </summary>
  private void ResetEffects()
  {
    imageEffects.ShowAllEffects();
    
    removeNoiseNotification.SetActive(false);
    reconstructSignalNotification.SetActive(false);
    reconstructCompleteNotification.SetActive(false);
    
    imageEffects.GetRetroPixelProEffect().strength              = 1.0f;
    imageEffects.GetVideoGlitchSpectrumOffsetEffect().amount    = 0.3f;
    imageEffects.GetDigitalGlitchEffect().intensity             = 0.5f;
    imageEffects.GetVideoGlitchNoiseDigitalEffect().amount      = 0.35f;
    imageEffects.GetNoiseAndGrainEffect().intensityMultiplier   = 1.5f;
    imageEffects.GetVideoGlitchOldTapeEffect().amount           = 0.75f;
    imageEffects.GetNoiseAndScratchesEffect().grainSize         = 3.0f;
  }
  
  /// <summary>
  /// Plays the notification sound and shows the completion notice for 1.25.
  /// </summary>
  IEnumerator ReconstructionCompleteAnimation()
  {
    AudioManager.Instance.PlaySfx("generic_notification", true);
    
    reconstructCompleteNotification.SetActive(true);
    yield return new WaitForSeconds(1.25f);
    reconstructCompleteNotification.SetActive(false);
  }
  
  /// <summary>
  /// Waits 2.25, then blinks the prompt: 1 shown and 0.5 hidden. The text is set while the prompt
  /// is visible, and it switches to "presstocontinue" when controllers are supported. With 10000
  /// iterations, the loop runs for about 15000 seconds unless it is stopped.
  /// </summary>
  IEnumerator TapToContinueAnimation() 
  {
    yield return new WaitForSeconds(2.25f);  
    for(int i=0;i<10000;i++)  
    {
      continueNotification.SetActive(true);
      yield return new WaitForSeconds(1.0f);
    
      continueNotificationText.SetText(Strings.Instance.GetString("taptocontinue"));   
      if(FeatureSet.SupportsControllersCached())
      {
        continueNotificationText.SetText(Strings.Instance.GetString("presstocontinue"));
      }
    
      continueNotification.SetActive(false);
      yield return new WaitForSeconds(0.5f);
    }
  }
  
  /// <summary>
  /// Timeline: the frame rate is lowered, the effects are reset and a 36-long pixel tween starts.
  /// After 1, a 12-long noise-removal tween starts. Five notification blinks of 1.5 each follow
  /// (two remove-noise, three reconstruct), then a further 5. In total this is 13.5 before the
  /// effects are trimmed and the frame rate is restored.
  /// </summary>
  IEnumerator ReconstructionAnimation() 
  {
    FpsManager.Instance.SetFps(16, 0);
    
    ResetEffects();

    ReconstructSignalEffect(36.0f);
    yield return new WaitForSeconds(1.0f);
    
    // Remove Noise
    RemoveNoiseEffect(12.0f);
    removeNoiseNotification.SetActive(true);
    AudioManager.Instance.PlaySfx("reconstructing_signal", true);
    yield return new WaitForSeconds(1.0f);
    removeNoiseNotification.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    
    // Remove Noise
    removeNoiseNotification.SetActive(true);
    AudioManager.Instance.PlaySfx("reconstructing_signal", true);
    yield return new WaitForSeconds(1.0f);
    removeNoiseNotification.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    
    // Reconstruct Signal
    reconstructSignalNotification.SetActive(true);
    AudioManager.Instance.PlaySfx("reconstructing_signal", true);
    yield return new WaitForSeconds(1.0f);
    reconstructSignalNotification.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    
    // Reconstruct Signal
    reconstructSignalNotification.SetActive(true);
    AudioManager.Instance.PlaySfx("reconstructing_signal", true);
    yield return new WaitForSeconds(1.0f);
    reconstructSignalNotification.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    
    // Reconstruct Signal
    reconstructSignalNotification.SetActive(true);
    AudioManager.Instance.PlaySfx("reconstructing_signal", true);
    yield return new WaitForSeconds(1.0f);
    reconstructSignalNotification.SetActive(false);
    yield return new WaitForSeconds(0.5f);
    
    yield return new WaitForSeconds(5.0f);
    
    // From here only the vignette/chromatic aberration, old-tape and noise-and-scratches effects
    // stay visible, at whatever values their tweens have reached.
    imageEffects.HideAllEffects();
    imageEffects.ShowVignetteAndChromaticAberrationEffect();
    imageEffects.ShowVideoGlitchOldTapeEffect();
    imageEffects.ShowNoiseAndScratchesEffect();
    
    FpsManager.Instance.ResetFps();
  }
}

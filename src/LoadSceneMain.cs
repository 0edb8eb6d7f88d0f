using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

/// <summary>
/// Satlink loading screen: timed fill, an optional HD sprite preload, then the async main scene
/// load. It persists into SceneMain until HDTrigger fires.
/// </summary>
public class LoadSceneMain : MonoBehaviour
{
    public List<string> hdSpriteNames;

    public Slider loadingBar;

    public FaderManager fader;

    public TextMeshProUGUI statusText;

    public AnimatedAntennasManager antennasManager;

    /// <summary>
    /// Holds references to the preloaded HD assets so the unused-asset cleanup cannot unload them.
    /// </summary>
    private List<Object> hdSpriteObjects = new List<Object>();

    private float loadingProgress = 0.0f; //0.0f < x < 1.0f

    private float maxLoadingProgres = 0.9355f; //Offset since Slider's bounds are from 0.0500f to 0.9860f

    /// <summary>
    /// Bar stages: 0 to 0.7 timed, 0.7 to 0.85 HD sprites, 0.85 to 1 scene load.
    /// </summary>
    private float maxArtificialLoadingProgress = 0.7f; //Prevents loading bar from reaching 100%

    private float maxLoadingProgressHd = 0.85f;

    private float secondsToWaitBeforeLoading = 0.5f;

    private float artificialLoadingTime = 5.3f; //Time for loading bar's progress to go from 0 - 100%

    private Timer artificialLoadingTimer = Timer.NewTimer();

    private bool updateEnabled = true;

    private void OnEnable()
    {
        QualityIndex.Instance.FreezeHDMode();

        FeatureSet.RecheckControllersSupport();

        // Both offsets are reset to zero before this scene draws.
        RectTransformAnchoredPosExt.Offset2 = new Vector2(0.0f, 0.0f);
        RectTransformAnchoredPosExt.Offset3 = new Vector2(0.0f, 0.0f);

        System.GC.Collect();
        Resources.UnloadUnusedAssets(); //Load screen's texture atlasing for screens is huge at ~1GB, make sure to clear it

        MainViewManager.needToReinitializeLrocCamera = true;

        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamName.stepName.ToString(), ParamValue.c_loadingSatlinkShow.ToString(), true);
        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamValue.c_loadingSatlinkShow.ToString());

        fader.SetFadeInDuration(0.0f);
        fader.FadeIn();

        // Runs only when the timer has at most the advance time left, so the key request is sent
        // ahead of expiry.
        if (FeatureSet.CloudAvailable() && FeatureSet.FreeToPlay() && Save.Active.TimerSpawned() && Save.Active.GetTimerRemainingTime() <= BalanceHardcoded.BALANCE_SILENT_KEY_REQUEST_ADVANCE_TIME_MAX)
        {
            App42_SimpleJSON.JSONClass payload = new App42_SimpleJSON.JSONClass();
            payload["keyName"] = Save.Active.nodeId;
            
            App42.Instance.RunCustomCode(App42RequestType.TimeKeySilent, payload, 1);
        }

        EventManager.Instance.StartListening("OnSatlinkLoadingStatusUpdate1", OnSatlinkLoadingStatusUpdate1);
        EventManager.Instance.StartListening("OnSatlinkLoadingStatusUpdate2", OnSatlinkLoadingStatusUpdate2);

        Invoke("LoadScene", secondsToWaitBeforeLoading);

        // Survives into SceneMain so the HD assets stay referenced until HDTrigger destroys it.
        DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
            return;

        EventManager.Instance.StopListening("OnSatlinkLoadingStatusUpdate1", OnSatlinkLoadingStatusUpdate1);
        EventManager.Instance.StopListening("OnSatlinkLoadingStatusUpdate2", OnSatlinkLoadingStatusUpdate2);

        // Unsubscribing here stops a disabled or destroyed loader from being targeted by
        // HDTrigger.
        HDTrigger.onHDTriggerExecute -= Destroy;
    }

    private void OnSatlinkLoadingStatusUpdate1()
    {
        statusText.SetText(Strings.Instance.GetString(StringName.f_satlinkLoadingStatusV1));
    }

    private void OnSatlinkLoadingStatusUpdate2()
    {
        statusText.SetText(Strings.Instance.GetString(StringName.f_satlinkLoadingStatusV2));
    }

    /// <summary>
    /// This overload has no parameters and therefore matches the onHDTriggerExecute delegate; it
    /// destroys this loader.
    /// </summary>
    private void Destroy()
    {
        Destroy(gameObject);
    }

    private void LoadScene()
    {
        // The frame rate stays locked until another scene unlocks it, as LoadSceneBriefing does on
        // enable.
        FpsManager.Instance.LockFps(); //Lower FPS helps speed up load time and anims in this scene can't go any lower anyway (except antenna)

        antennasManager.StartAnimation();

        artificialLoadingTimer.Reset(artificialLoadingTime);

        fader.SetFadeInDuration(0.5f);
        fader.SetFadeOutDuration(0.5f);
        fader.FadeOut();

        AudioManager.Instance.PlayEvent("loading_satlink", true, fader.GetFadeOutDuration());

        StartCoroutine(AsynchronousLoad());
    }

    void Update()
    {
        if (updateEnabled)
        {
            if (false == artificialLoadingTimer.Fired())
            {
                //Artificially fills the loading bar up to a certain point
                loadingProgress = Mathf.Lerp(0.0f, maxArtificialLoadingProgress, artificialLoadingTimer.GetLerp());
            }

            loadingBar.value = Mathf.Lerp(0.0f, maxLoadingProgres, loadingProgress);
        }
    }

    IEnumerator AsynchronousLoad()
    {
        while (false == artificialLoadingTimer.Fired())
        {
            //Delay before loading scene for process to be less abrupt
            yield return new WaitForEndOfFrame();
        }

        if (QualityIndex.Instance.HDEnabled() && hdSpriteNames.Count > 0)
        {
            ResourceRequest rr = null;

            int loadedHdSpritesCount = 0;

            // Loads one sprite at a time; a new request starts only after the previous one is
            // done.
            while (loadedHdSpritesCount < hdSpriteNames.Count)
            {
                if (rr == null)
                {
                    string hdSpriteName = Language.Instance.LocalizeFileName(hdSpriteNames[loadedHdSpritesCount]);

                    rr = Resources.LoadAsync(hdSpriteName);
                    rr.priority = (int)ThreadPriority.Low;
                }

                if (rr != null)
                {
                    // With 4 sprites, sprite 1 moves progress across 0.25 to 0.5 of the 0.7 to
                    // 0.85 band, so 0.7375 to 0.775.
                    float lerpBegin = ((float)loadedHdSpritesCount) / ((float)(hdSpriteNames.Count));
                    float lerpEnd = ((float)(loadedHdSpritesCount + 1)) / ((float)(hdSpriteNames.Count));

                    loadingProgress = Mathf.Lerp(maxArtificialLoadingProgress, maxLoadingProgressHd, Mathf.Clamp01(Mathf.Lerp(lerpBegin, lerpEnd, rr.progress)));

                    if (true == rr.isDone)
                    {
                        // Names are localized before loading, so assets differ by language.
                        hdSpriteObjects.Add(rr.asset);
                        loadedHdSpritesCount++;
                        rr = null;
                    }
                }

                yield return null; //Re-evaulate in next frame
            }
        }
        else
        {
            //The HD sprites preload was skipped, might as well assign this due to logic further below
            maxLoadingProgressHd = loadingProgress;
        }

        //Do this last because if any of the operations above fail for some reason then this game object won't be destroyed so it can try again
        HDTrigger.onHDTriggerExecute += Destroy;

        StoryTree.Instance.Foo(); //Garbage function call to ensure the file is included on build
        QualityIndex.Instance.Foo(); //Garbage function call to ensure the file is included on build

        AsyncOperation ao = SceneManager.LoadSceneAsync("SceneMain");
        ao.allowSceneActivation = false;

        while (false == ao.isDone)
        {
            //Artificial time lerp happens somewhere in Update() until it's finished
            //Real progress starts after artificial lerp is done (maxArtificialLoadingProgress)
            loadingProgress = Mathf.Lerp(maxLoadingProgressHd, 1.0f, Mathf.Clamp01(ao.progress / 0.9f));

            if (Mathf.Approximately(loadingProgress, 1.0f))
            {
                // The fade only starts from a fully transparent fader, so it is not restarted on
                // later frames while the scene activates.
                if (fader.GetFaderState() == FadeState.Transparent)
                {
                    System.GC.Collect();
                    // Collecting before activation frees loader memory; the HD assets survive
                    // because hdSpriteObjects keeps them referenced.
                    Resources.UnloadUnusedAssets();

                    fader.FadeIn();

                    AudioManager.Instance.KillEvent("loading_satlink", fader.GetFadeInDuration());

                    yield return new WaitForSeconds(fader.GetFadeInDuration());
                }

                updateEnabled = false;
                ao.allowSceneActivation = true;
            }

            yield return null; //Re-evaulate in next frame
        }

        DOTween.KillAll();
    }
}

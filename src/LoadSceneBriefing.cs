using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Shows a loading screen before the briefing scene, or skips straight to the satlink loader once
/// the briefing is completed.
/// </summary>
public class LoadSceneBriefing : MonoBehaviour
{
    public FaderManager fader;

    public Slider loadingBar;

    public GameObject canvas;

    public GameObject canvasVFX;

    private float loadingProgress = 0.0f; //0.0f < x < 1.0f

    private int sceneTransitionFlag = 0;

    /// <summary>
    /// The bar runs up to 0.9355 of its range, so a full load shows 0.9355 rather than 1.
    /// </summary>
    private float maxLoadingProgres = 0.9355f; //Offset since Slider's bounds are from 0.0500f to 0.9860f

    /// <summary>
    /// The timed fill stops at 95%; the last 5% tracks the real scene load.
    /// </summary>
    private float maxArtificialLoadingProgress = 0.95f; //Prevents loading bar from reaching 100%

    private float secondsToWaitBeforeLoading = 0.5f;

    private float artificialLoadingTime = 4.0f; //Time for loading bar's progress to go from 0 - 100%

    private Timer artificialLoadingTimer = Timer.NewTimer();

    private bool updateEnabled = true;

    private void OnEnable()
    {
        FeatureSet.RecheckControllersSupport();
        
        System.GC.Collect();
        // Collecting before the load frees memory from the previous scene.
        Resources.UnloadUnusedAssets(); //Load screen's texture atlasing for screens is huge at ~1GB, make sure to clear it

        FpsManager.Instance.UnlockFps();
        FpsManager.Instance.ResetFps();

        MainViewManager.canShowGlitchEffects = true;

        fader.SetFadeInDuration(0.0f);
        fader.FadeIn();

        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamName.stepName.ToString(), ParamValue.b_loadingUnseedShow.ToString(), true);
        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamValue.b_loadingUnseedShow.ToString());
        UnityAnalyticsWrapper.LogEvent(EventName.qualityVisual.ToString(), ParamName.qualityIndex.ToString(), QualityIndex.Instance.GetIndex().ToString(), true);
        GoogleAnalyticsWrapper.LogEvent(EventName.qualityVisual.ToString(), QualityIndex.Instance.GetIndex().ToString());

        if (false == SaveManager.Instance.IsValid())
        {
            SaveManager.Instance.Validate();

            MainViewManager.ShowOwnershipChangeMessageOnEnable();
        }

        // Both canvases stay hidden until LoadScene, after a 0.5 s delay.
        canvasVFX.SetActive(false); //Special case, can't do tricks like reorder and add delay or it wouldn't be seamless with previous scene
        canvas.SetActive(false);

        Invoke("LoadScene", secondsToWaitBeforeLoading);
    }

    private void LoadScene()
    {
        if (false == Save.Active.BriefingCompleted())
        {
            artificialLoadingTimer.Reset(artificialLoadingTime);

            fader.SetFadeInDuration(0.5f);
            fader.SetFadeOutDuration(0.5f);
            fader.FadeOut();

            AudioManager.Instance.PlayScore("loading_unseed", fader.GetFadeOutDuration());

            canvas.SetActive(true);
            canvasVFX.SetActive(true);

            StartCoroutine(AsynchronousLoad());
        }
        else
        {
            // Tweens and timers are cleared before a synchronous load so none outlive their scene
            // objects.
            DOTween.KillAll();
            Timer.ReleaseAllTimers();
            TimerSystem.ReleaseAllTimers();
            SceneManager.LoadScene("SceneLoadingSatlink");
        }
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

            // Example: loadingProgress 0.5 gives a bar value of 0.5 x 0.9355 = 0.46775.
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

        // Starts only after the 4 s timed fill, so the bar reaches 95% first.
        AsyncOperation ao = SceneManager.LoadSceneAsync("SceneBriefing");
        ao.allowSceneActivation = false;

        while (false == ao.isDone)
        {
            //Artificial time lerp happens somewhere in Update() until it's finished
            //Real progress starts after artificial lerp is done (maxArtificialLoadingProgress)
            loadingProgress = Mathf.Lerp(maxArtificialLoadingProgress, 1.0f, Mathf.Clamp01(ao.progress / 0.9f));

            if (Mathf.Approximately(loadingProgress, 1.0f))
            {
                // The flag makes the music fade and its wait happen only once, even though the
                // loop runs again each frame.
                if (sceneTransitionFlag == 0)
                {
                    sceneTransitionFlag = 1;
                    AudioManager.Instance.KillScore(string.Empty, fader.GetFadeInDuration());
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

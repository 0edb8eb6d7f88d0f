/*
 * Drives the transmission camera. On enable it may reset the camera for the active LROC view, sets
 * the field of view and subscribes to two LROC change events. Each event starts a coroutine that
 * waits for TransmissionSemaphore's green light, lowers the frame rate, re-aims the camera and
 * pulses the field of view before restoring both. On High and Ultra quality, re-aiming also starts
 * long looping vignette, light and sway tweens. Update switches off the skybox camera past a yaw
 * of 292 degrees.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;

public class TransmissionViewCameraManager : MonoBehaviour
{
    public Light transmissionLight;
    public LROCSManager lrocsManager;
    public ImageEffectsSelector imageEffectsTransmissionViewCameraVFX;
    public Camera skyboxCamera;
    public Camera skyboxCameraOptimized;

    private Camera transmissionCamera;
    private Sequence fovAnimationSequence;

    /// <summary>
    /// Resting field of view; SetLROCSFov applies it and the change pulse ends on it.
    /// </summary>
    private float fieldOfView = 25.0f;

    private Tween vignetteTweener;

    /// <summary>
    /// Seconds for one leg of each looping yoyo tween, so one full swing there and back takes 864
    /// seconds.
    /// </summary>
    private float animationTime = 432.0f;
    private float safeLowMidLightIntensityMin = 2.50f;
    private float safeLowMidLightIntensityMax = 3.50f;
    private float highUltraLightIntensityMin = 2.75f;
    private float highUltraLightIntensityMax = 4.75f;
    private float highUltraStartVignetteIntensity = 0.38f;
    private float highUltraMaxVignetteIntensity = 0.48f;

    /// <summary>
    /// True from the first frame-rate drop in ChangeToLROC until its reset; Update and OnDisable
    /// read it.
    /// </summary>
    private bool lrocChangeInProgress = false;
    private Coroutine coroutineChangeToLroc03;
    private Coroutine coroutineChangeToLroc02;

    private void Awake()
    {
        transmissionCamera = GetComponent<Camera>();
    }

    private void OnEnable()
    {
        // The static flag asks for a one-off reset. Clearing it means later enables keep the
        // current orientation and the running tweens.
        if (MainViewManager.needToReinitializeLrocCamera)
        {
            if (lrocsManager.Lroc02Active())
            {
                SetLROCCameraRotation(true);
            }
            else
            {
                SetLROCCameraRotation(false);
            }

            MainViewManager.needToReinitializeLrocCamera = false;
        }

        SetLROCSFov();

        EventManager.Instance.StartListening("OnTransmissionChangedToLROC02", OnTransmissionChangedToLROC02);
        EventManager.Instance.StartListening("OnTransmissionChangedToLROC03", OnTransmissionChangedToLROC03);
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        EventManager.Instance.StopListening("OnTransmissionChangedToLROC02", OnTransmissionChangedToLROC02);
        EventManager.Instance.StopListening("OnTransmissionChangedToLROC03", OnTransmissionChangedToLROC03);

        fovAnimationSequence.Complete();

        StopCoroutineChangeToLroc03();
        StopCoroutineChangeToLroc02();

        // A change cut short leaves the frame rate lowered and the skybox camera held on.
        if (lrocChangeInProgress)
        {
            lrocChangeInProgress = false;
            FpsManager.Instance.ResetFps();
        }
    }

    private void StopCoroutineChangeToLroc03()
    {
        if (coroutineChangeToLroc03 != null)
        {
            StopCoroutine(coroutineChangeToLroc03);
            coroutineChangeToLroc03 = null;
        }
    }

    private void StopCoroutineChangeToLroc02()
    {
        if (coroutineChangeToLroc02 != null)
        {
            StopCoroutine(coroutineChangeToLroc02);
            coroutineChangeToLroc02 = null;
        }
    }

    private void SetLROCCameraRotation(bool _lroc02)
    {
        // Stops earlier sway so it cannot fight the new base rotation. Kill(true) completes the
        // vignette tween before killing it.
        transmissionCamera.transform.DOKill();

        if (vignetteTweener != null)
        {
            vignetteTweener.Kill(true);
        }

        if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
        {
            imageEffectsTransmissionViewCameraVFX.AwakeEffects();

            imageEffectsTransmissionViewCameraVFX.GetVignetteAndChromaticAberrationEffect().intensity = highUltraStartVignetteIntensity;
            // On High and Ultra quality the vignette starts at 0.38 and eases to 0.48 and back.
            // 100000 loops of 432 seconds come to 43.2 million seconds, so it keeps swinging while
            // the view is up.
            vignetteTweener = DOTween.To(() => imageEffectsTransmissionViewCameraVFX.GetVignetteAndChromaticAberrationEffect().intensity, x => imageEffectsTransmissionViewCameraVFX.GetVignetteAndChromaticAberrationEffect().intensity = x, highUltraMaxVignetteIntensity, animationTime).SetEase(Ease.InOutSine).SetLoops(100000, LoopType.Yoyo);
        }

        if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
        {
            transmissionLight.DOComplete();

            if (QualityIndex.Instance.GetIndex() == QualityIndexType.Safe || QualityIndex.Instance.GetIndex() == QualityIndexType.Low || QualityIndex.Instance.GetIndex() == QualityIndexType.Mid)
            {
                transmissionLight.intensity = safeLowMidLightIntensityMax;
                transmissionLight.DOIntensity(safeLowMidLightIntensityMin, animationTime).SetEase(Ease.InOutSine).SetLoops(100000, LoopType.Yoyo);
            }
            else
            {
                // The light starts at 4.75 and eases down to 2.75 over 432 seconds, then back up.
                transmissionLight.intensity = highUltraLightIntensityMax;
                transmissionLight.DOIntensity(highUltraLightIntensityMin, animationTime).SetEase(Ease.InOutSine).SetLoops(100000, LoopType.Yoyo);
            }

            transmissionLight.transform.DOComplete();

            transmissionLight.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            transmissionLight.transform.DOLocalMoveZ(-1.25f, animationTime).SetEase(Ease.InOutSine).SetLoops(100000, LoopType.Yoyo);
        }

        if (_lroc02)
        {
            // Both views use a random yaw between -86 and -87 degrees. The roll is -120 for LROC02
            // and 300 for LROC03, which differ by 60 degrees once wrapped.
            transmissionCamera.transform.localRotation = Quaternion.Euler(0.0f, Utils.RandFloat(-86.0f, -87.0f), -120.0f);
        }
        else
        {
            transmissionCamera.transform.localRotation = Quaternion.Euler(0.0f, Utils.RandFloat(-86.0f, -87.0f), 300.0f);
        }

        if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
        {
            // WorldAxisAdd adds 23 to 28 degrees of world yaw on top of the set rotation, then
            // swings back, 432 seconds each way.
            transmissionCamera.transform.DORotate(new Vector3(0.0f, Utils.RandFloat(23.0f, 28.0f), 0.0f), animationTime, RotateMode.WorldAxisAdd).SetEase(Ease.InOutSine).SetLoops(100000, LoopType.Yoyo);
        }
    }

    private void Update()
    {
        // eulerAngles.y is world yaw in the 0 to 360 range. The skybox camera for the current
        // quality is off only past 292 degrees with no change running; during a change it stays on
        // at any angle.
        if (transmissionCamera.transform.eulerAngles.y > 292.0f && !lrocChangeInProgress)
        {
            if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
            {
                skyboxCamera.gameObject.SetActive(false);
            }
            else
            {
                skyboxCameraOptimized.gameObject.SetActive(false);
            }
        }
        else
        {
            if (QualityIndex.Instance.GetIndex() == QualityIndexType.High || QualityIndex.Instance.GetIndex() == QualityIndexType.Ultra)
            {
                skyboxCamera.gameObject.SetActive(true);
            }
            else
            {
                skyboxCameraOptimized.gameObject.SetActive(true);
            }
        }
    }

    private void SetLROCSFov()
    {
        transmissionCamera.fieldOfView = fieldOfView;
    }

    private void OnTransmissionChangedToLROC02()
    {
        StopCoroutineChangeToLroc02();
        // Restarting stops a pending change of the same kind, while a pending change of the other
        // kind keeps running.
        coroutineChangeToLroc02 = StartCoroutine(ChangeToLROC(true));
    }

    private void OnTransmissionChangedToLROC03()
    {
        StopCoroutineChangeToLroc03();
        coroutineChangeToLroc03 = StartCoroutine(ChangeToLROC(false));
    }

    IEnumerator ChangeToLROC(bool _lroc02)
    {
        while (!TransmissionSemaphore.GreenLight())
        {
            // Waits frame by frame until no transmission object is registered and no red light is
            // set.
            yield return new WaitForEndOfFrame();
        }

        lrocChangeInProgress = true;

        // The frame rate goes to 10, drops to 2 for half a second after the re-aim, then returns
        // to 10 for the field-of-view pulse.
        FpsManager.Instance.SetFps(10, 0.00f);

        EventManager.Instance.BroadcastEvent("OnAnimateLROCChange");

        yield return new WaitForSeconds(1.100f);

        // The camera is re-aimed 1.1 seconds after the change animation is broadcast.
        EventManager.Instance.BroadcastEvent("OnNeedToAddAdditionalRotationToCamera");

        SetLROCCameraRotation(_lroc02);

        yield return new WaitForSeconds(0.100f);

        FpsManager.Instance.SetFps(2, 0.00f);

        yield return new WaitForSeconds(0.500f);

        FpsManager.Instance.SetFps(10, 0.00f);

        fovAnimationSequence = DOTween.Sequence();
        // The pulse goes to 25.5, then 26, then 24.5, then back to 25, each step 0.25 seconds plus
        // a 0.1 second pause. That is 1.4 seconds in all, inside the 1.5 second wait that follows.
        fovAnimationSequence
            .Append(transmissionCamera.DOFieldOfView(25.500f, 0.25f))
            .AppendInterval(0.100f)
            .Append(transmissionCamera.DOFieldOfView(26.00f, 0.25f))
            .AppendInterval(0.100f)
            .Append(transmissionCamera.DOFieldOfView(24.500f, 0.25f))
            .AppendInterval(0.100f)
            .Append(transmissionCamera.DOFieldOfView(fieldOfView, 0.25f))
            .AppendInterval(0.100f)
            ;

        yield return new WaitForSeconds(1.500f);
        
        FpsManager.Instance.ResetFps();

        // Killing without completing, then reapplying the resting field of view, leaves it at 25
        // even if the pulse was cut short.
        fovAnimationSequence.Kill(false);

        SetLROCSFov();

        // Clearing the flag lets Update switch the skybox camera off past 292 degrees again.
        lrocChangeInProgress = false;
    }

    void KillTweens()
    {
        fovAnimationSequence.Kill(false);

        transmissionLight.DOKill();
        transmissionLight.transform.DOComplete();

        transmissionCamera.DOKill();
        transmissionCamera.transform.DOKill();

        if (vignetteTweener != null)
        {
            vignetteTweener.Kill(true);
        }
    }

    private void OnDestroy()
    {
        KillTweens();
    }
}

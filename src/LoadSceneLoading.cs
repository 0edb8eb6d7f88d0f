/*
 * Plays the startup splash and then loads SceneLoading. OnEnable sizes the developer logo for the
 * screen and starts IntroAnimation. That coroutine fades canvas groups in and out in a fixed
 * order: the publisher logo only when a distribution channel logo exists, then the developer logo,
 * then the game splash. Each fade is a linear DOTween on alpha. Fixed waits between the fades set
 * the timing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.iOS;
using DG.Tweening;

public class LoadSceneLoading : MonoBehaviour
{	
	public CanvasGroup logoDeveloperCanvasGroup;

    public CanvasGroup logoPublisherCanvasGroup;

    public CanvasGroup gameSplashCanvasGroup;

    public GameObject logoDeveloper;

    public GameObject logoPublisher;

    private void OnEnable()
    {
        FeatureSet.RecheckControllersSupport();

        if (FeatureSet.LargeScreen() == false)
        {
            // A 0.01 s tween makes the scale change practically immediate.
            logoDeveloper.transform.DOScale(1.4f, 0.01f);
        }
        else
        {
            logoDeveloper.transform.DOScale(1.1f, 0.01f);
        }

        StartCoroutine(IntroAnimation());
    }

    IEnumerator IntroAnimation()
    {
        UnityAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamName.stepName.ToString(), ParamValue.a_introShow.ToString(), true);
        GoogleAnalyticsWrapper.LogEvent(EventName.onBoarding.ToString(), ParamValue.a_introShow.ToString());

        yield return new WaitForSeconds(1.0f);

        AudioManager.Instance.PlaySfx("zarya");
        
        // With a publisher logo, the sequence waits 1 s, fades the publisher logo in over 1 s,
        // holds it until the 2 s mark and fades it out over 0.5 s. After 0.75 s more, the
        // developer logo gets the same 2 s cycle.
        if (FeatureSet.GetDistributionChannelLogo() != DistributionChannelLogo.None)
        {
            DOTween.To(()=> logoPublisherCanvasGroup.alpha, x=> logoPublisherCanvasGroup.alpha = x, 1.0f, 1.0f).SetEase(Ease.Linear);

            yield return new WaitForSeconds(2.0f);

            DOTween.To(()=> logoPublisherCanvasGroup.alpha, x=> logoPublisherCanvasGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.Linear);

            yield return new WaitForSeconds(0.75f);

            DOTween.To(()=> logoDeveloperCanvasGroup.alpha, x=> logoDeveloperCanvasGroup.alpha = x, 1.0f, 1.0f).SetEase(Ease.Linear);

            yield return new WaitForSeconds(2.0f);

            DOTween.To(()=> logoDeveloperCanvasGroup.alpha, x=> logoDeveloperCanvasGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.Linear);
        }
        else
        {
            DOTween.To(()=> logoDeveloperCanvasGroup.alpha, x=> logoDeveloperCanvasGroup.alpha = x, 1.0f, 2.0f).SetEase(Ease.Linear);

            // Without a publisher logo, the developer logo fades in over 2 s and stays fully
            // visible until 4.75 s have passed.
            yield return new WaitForSeconds(2.0f + 2.75f);
            
            DOTween.To(()=> logoDeveloperCanvasGroup.alpha, x=> logoDeveloperCanvasGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.Linear);
        }

        yield return new WaitForSeconds(1.0f); //Gap

        DOTween.To(()=> gameSplashCanvasGroup.alpha, x=> gameSplashCanvasGroup.alpha = x, 1.0f, 2.0f).SetEase(Ease.Linear);

        // The splash finishes fading in at 2 s and starts fading out at 5 s. The out fade takes
        // 2.5 s, so the scene loads 1 s after it ends.
        yield return new WaitForSeconds(4.0f + 1.0f);

        DOTween.To(()=> gameSplashCanvasGroup.alpha, x=> gameSplashCanvasGroup.alpha = x, 0.0f, 2.5f).SetEase(Ease.Linear); //Earlier for fluidity

        yield return new WaitForSeconds(3.5f);

        // All global tweens and timers are cleared before the synchronous load, because the tweens
        // here target objects of this scene.
        DOTween.KillAll();
        Timer.ReleaseAllTimers();
        TimerSystem.ReleaseAllTimers();
        SceneManager.LoadScene("SceneLoading");
    }
}

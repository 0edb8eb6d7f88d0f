/*
 * Dims the transmission and panel canvas groups to 0.35 alpha while the extras popup is open and
 * restores them to 1 on close. The system back key is routed to that same close path. The
 * remaining click handlers open external links or a support mail built from BalanceHardcoded
 * values.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class PopupExtrasManager : MonoBehaviour
{
    public CanvasGroup transmissionCanvasGroup;
    public CanvasGroup panelCanvasGroup;

    // -----------------------------------

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    // ------------

    void OnDisable()
    {
        if (AppManager.isQuitting) return;

        EventManager.Instance.StopListening("OnSystemBackButton", OnSystemBackButton);
    }

    // ------------

    void OnEnable()
    {
        EventManager.Instance.StartListening("OnSystemBackButton", OnSystemBackButton);

        // Each canvas group reference is optional; a missing one is skipped here and in
        // OnCloseClick.
        if (null != transmissionCanvasGroup)
        {
            transmissionCanvasGroup.alpha = 0.35f;
        }

        if (null != panelCanvasGroup)
        {
            panelCanvasGroup.alpha = 0.35f;
        }
    }

    // ------------

    private void OnSystemBackButton()
    {
        OnCloseClick();
    }

    // -----------------------------------

    public void OnCloseClick()
    {
        if (null != transmissionCanvasGroup)
        {
            transmissionCanvasGroup.alpha = 1f;
        }

        if (null != panelCanvasGroup)
        {
            panelCanvasGroup.alpha = 1f;
        }

        // Alpha is restored before deactivating, because OnDisable does not touch the canvas
        // groups.
        gameObject.SetActive(false);
    }

    // -----------------------------------

    public void OnFacebookClick()
    {
        Application.OpenURL(BalanceHardcoded.facebookGroupLink);
    }

    // ------------

    public void OnSupportClick()
    {
        // The mail goes to the support address with a fixed subject and an empty body.
        SendMail.SendEmail(BalanceHardcoded.supportEmail, "Zarya - 1, Support Inquiry", string.Empty);
    }
        
    // ------------

    public void OnTwitterClick()
    {
        Application.OpenURL(BalanceHardcoded.twitterGroupLink);
    }

    // ------------

    public void OnPrivacyClick()
    {
        Application.OpenURL(BalanceHardcoded.privacyLink);
    }

    // ------------

    public void OnRateClick()
    {
    }

}

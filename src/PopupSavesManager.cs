/*
 * Shows three save slots as toggles, with a reset button visible only for the active slot. Opening
 * dims the transmission and panel canvas groups to 0.35 alpha and closing restores them. Choosing
 * a different slot hides the popup, snaps the toggles back to the active slot, stores the choice
 * as the waiting save and shows the profile switch confirmation. The reset button hides the popup
 * and shows the reset confirmation instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupSavesManager : MonoBehaviour
{
    public Toggle  slot1;
    public Toggle  slot2;
    public Toggle  slot3;

    public ModalPopupManager popupProfileSwitch;
    public ModalPopupManager popupProfileReset;

    public Button   reset1;
    public Button   reset2;
    public Button   reset3;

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

        if (null != transmissionCanvasGroup)
        {
            transmissionCanvasGroup.alpha = 0.35f;
        }

        if (null != panelCanvasGroup)
        {
            panelCanvasGroup.alpha = 0.35f;
        }

        // The toggles and reset buttons are resynced from the persistent active index each time
        // the popup opens.
        ResetToggles();
    }

    // ------------

    public void ResetToggles()
    {
        // Only the active slot's reset button is shown and clickable; an index outside 0 to 2
        // leaves the toggles unchanged.
        switch (Save.Persistent.GetActiveSaveIndex())
        {
            case 0: slot1.isOn = true;  slot2.isOn = false; slot3.isOn = false;
                    reset1.interactable = true;  reset2.interactable = false; reset3.interactable = false;
                    reset1.gameObject.SetActive(true);
                    reset2.gameObject.SetActive(false);
                    reset3.gameObject.SetActive(false);
                    break;

            case 1: slot1.isOn = false; slot2.isOn = true;  slot3.isOn = false;
                    reset1.interactable = false; reset2.interactable = true;  reset3.interactable = false;
                    reset1.gameObject.SetActive(false);
                    reset2.gameObject.SetActive(true);
                    reset3.gameObject.SetActive(false);
                    break;

            case 2: slot1.isOn = false; slot2.isOn = false; slot3.isOn = true;
                    reset1.interactable = false; reset2.interactable = false; reset3.interactable = true;
                    reset1.gameObject.SetActive(false);
                    reset2.gameObject.SetActive(false);
                    reset3.gameObject.SetActive(true);
                    break;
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

        // Alpha is restored before deactivating, because OnDisable leaves the canvas groups alone.
        gameObject.SetActive(false);
    }

    // ---------

    public void Slot1Toggled(bool _value)
    {
        // Acts only when this toggle is on and names a slot other than the active one. A toggle
        // turning off, or ResetToggles switching the active slot on, therefore does nothing here.
        if (slot1.isOn && Save.Persistent.GetActiveSaveIndex() != 0)
        {
            AudioManager.Instance.PlaySfx("button_generic_positive");

            // The popup is deactivated without going through OnCloseClick, so the canvas groups
            // stay at 0.35 alpha while the confirmation is shown.
            gameObject.SetActive(false);

            // The selection snaps back to the active slot at once; the chosen index lives only in
            // the waiting save index until the switch is confirmed.
            ResetToggles();

            Save.Persistent.SetWaitingSaveIndex(0);
            popupProfileSwitch.Show();
        }
    }

    // ---------

    public void Slot2Toggled(bool _value)
    {
        if (slot2.isOn && Save.Persistent.GetActiveSaveIndex() != 1)
        {
            AudioManager.Instance.PlaySfx("button_generic_positive");

            gameObject.SetActive(false);

            ResetToggles();

            Save.Persistent.SetWaitingSaveIndex(1);
            popupProfileSwitch.Show();
        }
    }

    // ---------

    public void Slot3Toggled(bool _value)
    {
        if (slot3.isOn && Save.Persistent.GetActiveSaveIndex() != 2)
        {
            AudioManager.Instance.PlaySfx("button_generic_positive");

            gameObject.SetActive(false);

            ResetToggles();

            Save.Persistent.SetWaitingSaveIndex(2);
            popupProfileSwitch.Show();
        }
    }

    // ---------

    public void ResetSlotClicked()
    {
        // As in the slot handlers, the canvas groups stay dimmed because OnCloseClick is not used.
        gameObject.SetActive(false);

        popupProfileReset.Show();
    }

}

using UnityEngine;
using TMPro;

/// <summary>
/// A modal message box. Its buttons are wired by the scene to the handlers of the view that owns
/// it (for example OnExitPopupYes or OnAdsViewLeave), so this only shows it, hides it and sets its
/// message.
/// </summary>
public class ModalPopupManager : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The message is the popup's first text in hierarchy order; it is set before the popup is
	/// shown, so it is looked up among inactive children too.
	/// </summary>
	public void Show(string _text)
	{
		TextMeshProUGUI text = gameObject.GetComponentInChildren<TextMeshProUGUI>(true);
		if (null != text)
		{
			text.SetText(_text);
		}
		else
		{
			Utils.LogRed("ModalPopupManager - no text to show the message in: " + gameObject.name, true);
		}

		Show();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

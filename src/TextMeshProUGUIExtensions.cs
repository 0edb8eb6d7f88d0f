using TMPro;

/// <summary>
/// Text helpers used by PurchasingViewManager.
/// </summary>
public static class TextMeshProUGUIExtensions
{
	/// <summary>
	/// Sets the same text on this text and on every text below it (copies layered under it for
	/// its look), inactive ones included, so they all read the same when shown.
	/// </summary>
	public static void SetTextInChildren(this TextMeshProUGUI _text, string _value)
	{
		TextMeshProUGUI[] texts = _text.GetComponentsInChildren<TextMeshProUGUI>(true);
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].SetText(_value);
		}
	}
}

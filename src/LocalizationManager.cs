/*
 * Fills a Text component, or otherwise the TextMeshPro texts on it and its children, with a string
 * from the Strings table, and refreshes it on the OnLanguageChange event and on every enable. The
 * language last written is cached, so repeat calls in the same language do nothing. A separate
 * index can replace the default string when controllers are supported. It also raises the shared
 * quitting flag, which makes OnDisable skip unsubscribing during shutdown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizationManager : MonoBehaviour 
{
	public int stringIndex;
    /// <summary>
    /// Any negative value turns the controller override off, so stringIndex is always used.
    /// </summary>
    public int stringIndexFeatureSetControllerSupport = -1;
	/// <summary>
	/// Starts at -1, which matches no language index, so the first UpdateString call always writes
	/// the text.
	/// </summary>
	private int languageIndex = -1;

    private Text textComponent;
    private TextMeshProUGUI[] textMeshProComponents;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        textComponent = gameObject.GetComponent<Text>();
        textMeshProComponents = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        UpdateString();
    }

	private void OnEnable()
	{
		EventManager.Instance.StartListening("OnLanguageChange", UpdateString);
		UpdateString();
	}

	private void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}

	private void OnDisable()
	{
		if (AppManager.isQuitting)
		{
			return;
		}
        EventManager.Instance.StopListening("OnLanguageChange", UpdateString);
	}

    private void UpdateString()
    {
        if (Language.Instance.GetLanguage() != languageIndex)
        {
            int shownStringIndex = stringIndex;

            if(FeatureSet.SupportsControllersCached() && stringIndexFeatureSetControllerSupport >= 0)
            {
                shownStringIndex = stringIndexFeatureSetControllerSupport;
            }

            // The Text component takes priority; the TextMeshPro components are written only when
            // there is no Text, and every one of them gets the same string.
            if (null != textComponent)
            {
                languageIndex = Language.Instance.GetLanguage();
                textComponent.text = Strings.Instance.GetString(shownStringIndex);
            }
            
            else if (textMeshProComponents != null)
            {
                languageIndex = Language.Instance.GetLanguage();
                for(int i = 0; i < textMeshProComponents.Length; i++)
                {
                    textMeshProComponents[i].SetText(Strings.Instance.GetString(shownStringIndex));
                }
            }
        }
    }
}

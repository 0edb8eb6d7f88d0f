/*
 * Reveals a localized string in a TextMeshPro label a few characters at a time, like typing.
 * OnEnable chooses the source text, clears the label and restarts; Update then appends characters
 * each time the type timer fires, and AnimationComplete reports when everything is shown.
 * SetTextId must be called before the object is enabled to take effect.
 */
using UnityEngine;

public class AnimatedBriefingText : MonoBehaviour
{
	private TMPro.TextMeshProUGUI textObject;
	private Timer typeTimer = Timer.NewTimer();

	public float	inputTypeSpeed = 0.02f;

	int		curCharIndex;
	string	renderedText = string.Empty;
	string	originalText;
	/// <summary>
	/// Empty means no override. The value is read only in OnEnable, so a later SetTextId applies on
	/// the next enable.
	/// </summary>
	string	originalTextId = string.Empty;
	bool	animationStarted = false;

	public AnimatedBriefingText()
	{
	}

	private void Awake()
	{
		textObject = GetComponent<TMPro.TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		if (originalTextId.Length == 0)
		{
			LocalizationManager lManager = GetComponent<LocalizationManager>();
			if (lManager)
			{
				originalText = Strings.Instance.GetString(lManager.stringIndex);
			}
			else
			{
				originalText = textObject.text;
			}
		}
		else
		{
			// override
			originalText = Strings.Instance.GetString(originalTextId);
		}

		// Every enable restarts from an empty label, so re-enabling replays the typing from the
		// first character.
		typeTimer.Reset(inputTypeSpeed);
		curCharIndex = 0;
		renderedText = string.Empty;
		textObject.SetText(renderedText);

		this.animationStarted = true;
	}

	private void OnDisable()
	{
		this.animationStarted = false;
	}

	bool CanGetNextChars()
	{
		return (curCharIndex < originalText.Length);
	}

	string GetNextChars(int _count)
	{
		// A count of 0 is raised to 1 so each fired tick shows at least one character.
		if (_count == 0)
		{
			_count = 1;
		}
		string s = string.Empty;

		if (curCharIndex == originalText.Length)
		{
			return s;
		}

		for (int i = 0; i < _count; i++)
		{
			if (curCharIndex == originalText.Length)
			{
				break;
			}
			s += originalText[curCharIndex];
			curCharIndex++;
		}

		return s;
	}

	private void Update()
	{
		// Once all characters are shown, the timer is no longer reset and the label stays as it
		// is.
		if (!this.CanGetNextChars())
		{
			return;
		}

		if (typeTimer.Fired())
		{
			typeTimer.Reset(inputTypeSpeed);
			// Catch up after slow frames: with 0.02 s per char and a 0.07 s frame, 2 overflows
			// plus 1 gives 3 chars.
			string nextChars = GetNextChars((int)typeTimer.GetOverflowTimes() + 1);
			if (nextChars.Length > 0)
			{
				renderedText += nextChars;
			}
			textObject.SetText(renderedText);
		}
	}

	public bool AnimationComplete()
	{
		// This stays false before the first OnEnable and after OnDisable, even if the text was
		// fully shown.
		return (animationStarted && (!this.CanGetNextChars()));
	}

	public void SetTextId(string _id)
	{
		originalTextId = _id;
	}
}

/*
 * Presents the game-over message and a rewind button. The message is typed through
 * TypedTextManagerSimplified at 0.02 per character, and a click on the button plays a sound and
 * broadcasts the stored event id. The element stays in layout until IgnoreLayout is called; after
 * that, Update sets ignoreLayout every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CommGameOverManager : MonoBehaviour {
	public Button rewindButton;
	public TypedTextManagerSimplified typedTextManagerSimplified;

	private string eventId = string.Empty;
	private TextMeshProUGUI text;
	private LayoutElement layout;
	private bool ignoreLayout;
	private const float typingSpeed = 0.02f;

	public void Initialize (string _text, string _rewindButtonEventId, Button _onNavDownSelectable) {
		this.text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.text.SetText(_text);
		typedTextManagerSimplified.Initialize (_text, typingSpeed, true);

		this.layout = gameObject.GetComponent<LayoutElement>();

		rewindButton.onClick.AddListener (OnClick);

		if (null != _onNavDownSelectable) {
			// Navigation is a struct, so it is copied, edited and written back.
			var nav = rewindButton.navigation;
			nav.selectOnDown = _onNavDownSelectable;
			rewindButton.navigation = nav;
		}

		this.eventId = _rewindButtonEventId;
		this.layout = this.gameObject.GetComponent<LayoutElement>();
		// Clearing the flag only stops Update from forcing ignoreLayout; it does not turn layout
		// back on.
		this.ignoreLayout = false;
	}

	public void IgnoreLayout() {
		ignoreLayout = true;
	}

	public void HideRewindButton() {
		rewindButton.gameObject.SetActive (false);
	}

	public void ShowRewindButton() {
		rewindButton.gameObject.SetActive (true);

		rewindButton.interactable = true;
	}

	public Button GetRewindButton() {
		return rewindButton;
	}

	public void OnClick() {
		AudioManager.Instance.PlaySfx ("transmission_rewindbtn_click", true);
		EventManager.Instance.BroadcastEvent(this.eventId);
	}

	public void Update() {
		if (layout && ignoreLayout) {
			layout.ignoreLayout = true;
		}
	}
}

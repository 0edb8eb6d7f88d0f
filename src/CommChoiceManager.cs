/*
 * Shows a player choice line. A coroutine that runs at the end of each frame takes the line out of
 * layout once the frame countdown reaches zero; a wait of 0 does this after the first frame and
 * ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommChoiceManager : MonoBehaviour {
	private TextMeshProUGUI text;
	private LayoutElement layout;
	private int framesToWaitUntilLayoutIgnore;

	public void Initialize (string _text, int _framesToWaitUntilLayoutIgnore = 0) {
		this.framesToWaitUntilLayoutIgnore = _framesToWaitUntilLayoutIgnore;
		this.text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.text.SetText(_text);
		this.layout = gameObject.GetComponent<LayoutElement>();

		StartCoroutine(LayoutUpdate());
	}

	private IEnumerator LayoutUpdate() {
		while (!layout.ignoreLayout) {
			yield return new WaitForEndOfFrame ();
			if (framesToWaitUntilLayoutIgnore <= 0) {
				layout.ignoreLayout = true;
			}
			framesToWaitUntilLayoutIgnore--;
		}
	}
}

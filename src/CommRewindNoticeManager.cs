/*
 * Keeps a rewind notice out of layout by setting ignoreLayout on every Update after Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommRewindNoticeManager : MonoBehaviour {
	private LayoutElement layout;

	public void Initialize () {
		this.layout = gameObject.GetComponent<LayoutElement>();
	}

	public void Update () {
		if (layout) {
			layout.ignoreLayout = true;
		}
	}
}

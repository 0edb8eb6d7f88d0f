/*
 * Shows an NPC message card. Awake resolves HD icon sprites by name when HD quality is enabled, so
 * it has to run before Initialize builds the card. Initialize fills the name and message texts by
 * tag and picks an icon by NPC id from the HD or SD set. It then starts a coroutine that takes the
 * card out of layout after a frame countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommNpcManager : MonoBehaviour {
    public Sprite[] npcIconSpritesSD;
    private Sprite[] npcIconSpritesHD;

    private int framesToWaitUntilLayoutIgnore;

	private LayoutElement layout;

	private void Awake() {
        if (QualityIndex.Instance.HDEnabled()) {
            npcIconSpritesHD = new Sprite[npcIconSpritesSD.Length];
            for (int i = 0; i < npcIconSpritesSD.Length; i++) {
                // Every "SD" in the sprite name becomes "HD"; names that do not resolve are logged
                // and their slot stays null.
                string hdSpriteName = npcIconSpritesSD[i].name.Replace("SD", "HD");
                npcIconSpritesHD[i] = HDAtlasVault.Instance.GetSprite(hdSpriteName);
                if(null == npcIconSpritesHD[i]) {
                    Utils.LogRed("CommNpcManager - could not load HD sprite:" + hdSpriteName, true);
                }
            }
        }
    }

	public void Initialize(string _npcName, string _npcText, int _npcId, int _framesToWaitUntilLayoutIgnore = 0) {
        this.framesToWaitUntilLayoutIgnore = _framesToWaitUntilLayoutIgnore;
		List<TextMeshProUGUI> texts = new List<TextMeshProUGUI> ();
		this.gameObject.GetComponentsInChildren<TextMeshProUGUI> (texts);

		for (int i = 0; i < texts.Count; i++) {
			if (texts [i].tag.Equals ("npcname")) {
				texts [i].SetText (_npcName);
			} else if (texts [i].tag.Equals ("npctext") ) {
				texts [i].SetText (_npcText);
			}
		}

		List<Image> images = new List<Image> ();
		this.gameObject.GetComponentsInChildren<Image> ( images );

		for (int i = 0; i < images.Count; i++) {
            if (images[i].tag.Equals("npcicon")) {
                if (QualityIndex.Instance.HDEnabled()) {
                    // Ids wrap by the array length, e.g. id 5 with four icons gives index 1.
                    images [i].sprite = npcIconSpritesHD [ _npcId % npcIconSpritesHD.Length ];
                } else {
                    images[i].sprite = npcIconSpritesSD[_npcId % npcIconSpritesSD.Length];
                }
            }
		}

		this.layout = this.gameObject.GetComponent<LayoutElement> ();

		StartCoroutine (LayoutUpdate ());
	}

	private IEnumerator LayoutUpdate() {
		while (!layout.ignoreLayout) {
			yield return new WaitForEndOfFrame ();
			// The check comes before the decrement, so a wait of 1 takes the card out of layout at
			// the end of the second frame.
			if (framesToWaitUntilLayoutIgnore <= 0) {
				layout.ignoreLayout = true;
			}
            framesToWaitUntilLayoutIgnore--;
		}
	}
}

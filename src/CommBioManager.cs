/*
 * Shows an NPC bio card. Initialize writes the name and bio into children found by tag and picks
 * an icon by NPC id. It uses the HD sprites resolved in Awake when HD quality is on, and the SD
 * array otherwise. Each Update counts frames down before taking the card out of layout. After a
 * one-second delay set in OnEnable, the bio text pulses between full and 0.85 alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommBioManager : MonoBehaviour {
    public Sprite[] npcIconSpritesSD;
    private Sprite[] npcIconSpritesHD;
	private LayoutElement layout;

	private TextMeshProUGUI bioInfo;
    private int blinkTimerMode = 0;

    private Timer blinkTimer = Timer.NewTimer();
	private Timer proceedTimer = Timer.NewTimer();

    private int framesToWaitUntilLayoutIgnore;

	private void Awake() {
        if(QualityIndex.Instance.HDEnabled()) {
            npcIconSpritesHD = new Sprite[npcIconSpritesSD.Length];
            for (int i = 0; i < npcIconSpritesSD.Length; i++) {
                // HD sprites are looked up by name, with every "SD" in the SD sprite's name
                // replaced by "HD". A missing one is logged and left null at that index.
                string hdSpriteName = npcIconSpritesSD[i].name.Replace("SD", "HD");
                npcIconSpritesHD[i] = HDAtlasVault.Instance.GetSprite(hdSpriteName);
                if(null == npcIconSpritesHD[i]) {
                    Utils.LogRed ("CommBioManager - could not load HD sprite:" + hdSpriteName, true);
                }
            }
        }
    }

	public void Initialize(string _npcName, string _bioInfo, int _npcId, int _framesToWaitUntilLayoutIgnore = 0) {
        this.framesToWaitUntilLayoutIgnore = _framesToWaitUntilLayoutIgnore;

		List<TextMeshProUGUI> texts = new List<TextMeshProUGUI> ();
		this.gameObject.GetComponentsInChildren<TextMeshProUGUI> (texts);

		for (int i = 0; i < texts.Count; i++) {
			if (texts [i].tag.Equals ("bioinfo")) {
				texts [i].SetText (_bioInfo);
                this.bioInfo = texts[i];
			} else if (texts [i].tag.Equals ("npcname")) {
				texts [i].SetText (_npcName);
			}
		}

		List<Image> images = new List<Image> ();
		this.gameObject.GetComponentsInChildren<Image> ( images );

		for (int i = 0; i < images.Count; i++) {
            if (images[i].tag.Equals("npcicon")) {

                if (QualityIndex.Instance.HDEnabled()) {
                    // The id wraps around the array length, so id 7 with five icons picks index 2.
                    images [i].sprite = npcIconSpritesHD [ _npcId % npcIconSpritesHD.Length ];
                } else {
                    images[i].sprite = npcIconSpritesSD[_npcId % npcIconSpritesSD.Length];
                }
            }
		}

		this.layout = this.gameObject.GetComponent<LayoutElement> ();
	}

    private void OnEnable() {
        this.blinkTimerMode = 0;
        this.blinkTimer.Reset(0.5f);
        this.proceedTimer.Reset(1.0f);
    }

    public void Update() {
		// The check runs before the decrement, so a wait of 2 takes the card out of layout on the
		// third Update.
		if (layout != null && framesToWaitUntilLayoutIgnore <= 0) {
			layout.ignoreLayout = true;
		}
        framesToWaitUntilLayoutIgnore--;

        // Blinking waits for proceedTimer, but the layout countdown above keeps running meanwhile.
        if(!proceedTimer.Fired()){
            return;
        }

        if(!blinkTimer.Fired()) {
            return;
        }

        if (this.blinkTimerMode == 0) {
            this.blinkTimerMode = 1;
            this.blinkTimer.Reset(0.35f);
            if (null != bioInfo)
                bioInfo.alpha = 1.0f;
        } else {
            this.blinkTimerMode = 0;
            this.blinkTimer.Reset(0.25f);
            if (null != bioInfo)
                bioInfo.alpha = 0.85f;
        }
    }

	void OnDestroy() {
        Timer.ReleaseTimer(blinkTimer);
		Timer.ReleaseTimer (proceedTimer);
    }
}

/*
 * Shows an NPC prelude line with its icon. Both sprite arrays are public fields here, and neither
 * is built at runtime. The icon index is the NPC id modulo the chosen array's length, and Update
 * takes the element out of layout every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommNpcPreludeManager : MonoBehaviour {
    public Sprite[] npcIconSpritesSD;
    public Sprite[] npcIconSpritesHD;

    private TextMeshProUGUI text;
	private LayoutElement layout;

	public void Initialize (string _npcText, int _npcId) {
		this.text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.text.SetText(_npcText);

		List<Image> images = new List<Image> ();
        this.gameObject.GetComponentsInChildren<Image>(images);

        for (int i = 0; i < images.Count; i++) {
            if (images[i].tag.Equals("npcicon")) {
                if (QualityIndex.Instance.HDEnabled()) {
                    images [i].sprite = npcIconSpritesHD [ _npcId % npcIconSpritesHD.Length ];
                } else {
                    images[i].sprite = npcIconSpritesSD[_npcId % npcIconSpritesSD.Length];
                }
            }
        }

        this.layout = gameObject.GetComponent<LayoutElement>();
    }

    public void Update() {
		if (layout) {
			layout.ignoreLayout = true;
		}
    }
}

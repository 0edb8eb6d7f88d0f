// Stand-in for the TMPro text components (TMP_Text, TextMeshProUGUI): they keep their text and
// colour; nothing is drawn. Own code, written from the game's calls.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        private string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        /// <summary>The alpha of color.</summary>
        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

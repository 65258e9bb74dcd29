// Stand-in for TextMeshPro (TMPro): text components that hold their text and layout settings;
// nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text;
        public bool enableAutoSizing;
        public RectTransform rectTransform { get; } = new RectTransform();
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The text's layout box: only its size.</summary>
    public class RectTransform
    {
        public Vector2 sizeDelta;
    }
}

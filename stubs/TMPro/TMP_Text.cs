// Stand-in for TextMesh Pro (TMPro; the package is not here): text components that keep their text and colour;
// the preferred width is measured with a fixed character width, and no mesh is built.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Rich-text tags stay in the stored text, as written.
        public string text { get; set; } = "";

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public float preferredWidth { get { return TextMetrics.Width(text); } }

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // No text is drawn, so no link is under any point.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return -1; }
    }
}

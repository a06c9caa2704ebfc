// Stand-in for Unity UI's graphics (UnityEngine.UI; the Unity engine is not here): Graphic keeps its colour, Image
// its sprite and Text its text; nothing is drawn.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string value = "";

        // As in Unity, a null text is stored as "".
        public string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public class RectMask2D : UIBehaviour { }
}

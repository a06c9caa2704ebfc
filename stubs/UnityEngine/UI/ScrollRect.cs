// Stand-in for Unity UI's ScrollRect (UnityEngine.UI; the Unity engine is not here): keeps its content, axes,
// position and velocity; a drag moves the content along the enabled axes. Subclasses override the drag handlers.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        // Starts at the top, as a list laid out from its top does.
        public Vector2 normalizedPosition { get; set; } = new Vector2(0f, 1f);

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || eventData == null) return;
            Vector2 d = eventData.delta;
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public void StopMovement() { velocity = Vector2.zero; }
    }
}

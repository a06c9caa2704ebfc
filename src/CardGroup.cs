/*
 * Logs the rect width of the grandparent RectTransform once, at Start.
 */
using UnityEngine;

public class CardGroup : MonoBehaviour {
    private RectTransform scrollRect;

    private void Start() {
        scrollRect = (RectTransform) transform.parent.parent;
        MyUtils.Log("Parent scroll width = " + scrollRect.rect.width);
    }
}

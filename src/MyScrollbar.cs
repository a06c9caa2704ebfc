/*
 * Custom horizontal scrollbar for a ScrollRect. When the user is not dragging, it sizes and places
 * the handle from the content's width and position. Dragging the handle moves the content in
 * proportion.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyScrollbar : MonoBehaviour
{
	RectTransform barRect;
	Vector2 handleSize;
	bool isDragging;
	public RectTransform handleRect;
	public ScrollRect scrollRect;
	float scrollWidth;
	float viewportWidth;
	public float fudge = 0.9f;
	public RectTransform contentRect;
	bool canDrag = true;

	void Start ()
	{
		barRect = GetComponent<RectTransform> ();
		// The handle takes the bar's full height, and scrollWidth is measured only once here.
		handleSize.y = barRect.rect.height;

		scrollWidth = scrollRect.GetComponent<RectTransform> ().rect.width;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!isDragging) {

			//move handle bar

			float visibleWidth = scrollWidth / contentRect.rect.width;
			// Content that fits in the view pins the handle at full width and disables dragging.
			if (visibleWidth >= 1.0f) {
				visibleWidth = 1.0f;
				canDrag = false;
			} else {
				canDrag = true;
			}

			handleSize.x = scrollWidth * visibleWidth;
			handleRect.sizeDelta = handleSize;

			float hiddenWidth = contentRect.rect.width - viewportWidth;
			float moveLeft = -contentRect.anchoredPosition.x;
			float pct = moveLeft / hiddenWidth;

			float newHandlePos = scrollWidth * pct;
			Vector2 handlePos = handleRect.anchoredPosition;
			handlePos.x = scrollWidth * pct;

			if (handlePos.x < 0)
				handlePos.x = 0;
			if (handlePos.x > (scrollWidth - handleRect.rect.width))
				handlePos.x = scrollWidth - handleRect.rect.width;
			handleRect.anchoredPosition = handlePos;
		}
	}

	public void OnDrag (BaseEventData eventData)
	{
		if (canDrag) {
			// Stops Update from moving the handle until EndDrag.
			isDragging = true;
			PointerEventData p = eventData as PointerEventData;
			if (p == null)
				return;
			Vector2 newPos = handleRect.anchoredPosition;
			// Pointer movement is scaled by fudge and clamped to the range 0 to scrollWidth minus
			// the handle width.
			newPos.x += p.delta.x * fudge;
			float handleMaxMove = scrollWidth - handleRect.rect.width;
			if (newPos.x < 0)
				newPos.x = 0;
			if (newPos.x > handleMaxMove)
				newPos.x = handleMaxMove;
			handleRect.anchoredPosition = newPos;

			float handlePct = newPos.x / handleMaxMove;
			Vector2 contentPos = contentRect.anchoredPosition;
			float contentMaxMove = contentRect.rect.width - scrollWidth;
			// For example, a handle at 150 of a 300 maximum gives 0.5; with content 1600 and view
			// 400 the content x becomes -600.
			contentPos.x = -contentMaxMove * handlePct;
			contentRect.anchoredPosition = contentPos;
		}
	}

	public void EndDrag (BaseEventData eventData)
	{
		isDragging = false;
	}

	public void BeginDrag (BaseEventData eventData)
	{
		// Stops the ScrollRect's inertia so that it does not fight the handle drag.
		scrollRect.StopMovement ();
	}
}

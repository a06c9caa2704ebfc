/*
 * Lays out child UI objects inside a scroll view's content rect and scrolls that content with
 * DOTween. AddItem places each item at nextPosition and then advances it: vertical lists fill rows
 * of `stack` items left to right and then step down, horizontal lists fill columns of `stack`
 * items top to bottom and then step right, and packed lists wrap rows by the content width. The
 * content sizeDelta grows whenever the next slot passes the content bounds. RemoveItem re-lays the
 * remaining items with tweens and recomputes the content size. The ScrollToItem overloads rely on
 * the itemSize that the last AddItem recorded, and ClearItems resets all shared layout state.
 */
#define USE_LOGS
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ItemListManager : MonoBehaviour {
	public enum viewTypes {HORIZONTAL,VERTICAL,PACKED};
	public viewTypes viewType = viewTypes.VERTICAL;
	public RectTransform contentRect;
	public List<GameObject> items;
	public ScrollRect scrollRect;
	/// <summary>
	/// Slot index within the current row (vertical) or column (horizontal); AddItem wraps it to 0
	/// when it reaches stack-1.
	/// </summary>
	private int currentStack;
	public int stack = 1; //how many items per stack
	public float itemSpacing;
	public Vector2 itemOffset;
	private Vector2 contentRectSize;
	public GameObject testPrefab;
	private EventSystem events;
	public bool isDragging;
	/// <summary>
	/// Anchored position where the next added item will go; it only moves down (negative y) or
	/// right (positive x).
	/// </summary>
	private Vector3 nextPosition = Vector3.zero;
	/// <summary>
	/// Set by AddItem from the last item added, spacing included; ScrollToItem divides the viewport
	/// size by it and multiplies the index by it.
	/// </summary>
	private float itemSize; //height of item if vertial list, width if horizontal

	void Awake(){
		// For non-packed lists, the view type follows the ScrollRect's scroll axis, and vertical
		// wins if both axes are enabled.
		if (viewType != viewTypes.PACKED && scrollRect) {
			if (scrollRect.vertical) {
				viewType = viewTypes.VERTICAL;
			} else if (scrollRect.horizontal) {
				viewType = viewTypes.HORIZONTAL;
			}
		}
		if (items == null)
			items = new List<GameObject> ();
		// When a test prefab is assigned, ten copies are spawned so the layout can be previewed.
		if (testPrefab) {
			for (int i = 0; i < 10; i++) {				
				GameObject item = Instantiate (testPrefab);
				AddItem(item);
			}
		}
	}
	public void ClearItems(){
		foreach (GameObject item in items)
			Destroy(item);
		items = new List<GameObject>();
		// Resets the cursor, content size and stack slot so the next AddItem starts again at the
		// origin.
		nextPosition = Vector3.zero;
		contentRect.sizeDelta = Vector3.zero;
		currentStack = 0;
	}
	public void AddItem(GameObject item, int xOffset=0, int yOffset=0) {
		items.Add(item);
		item.transform.SetParent(contentRect.transform,false);
		Vector3 offset = new Vector3 (xOffset, yOffset, 0);

		offset.x += itemOffset.x;
		offset.y += itemOffset.y;
		RectTransform rect = item.GetComponent<RectTransform> ();
		rect.anchoredPosition = nextPosition + offset;
		switch (viewType) {
		case viewTypes.VERTICAL:
			// Example with stack 2, a 100x50 item and spacing 10: the first item goes at (0,0) and
			// x moves to 110; the second goes at (110,0), then x resets to 0 and y to -60; the
			// third goes at (0,-60).
			if (currentStack < stack-1) {
				nextPosition.x += rect.rect.width + itemSpacing;
				currentStack += 1;
			} else {
				currentStack = 0;
				nextPosition.x = 0;
				nextPosition.y -= rect.rect.height + itemSpacing;
				// The content only grows once the cursor passes its current height, and then by
				// exactly one row.
				if (-nextPosition.y > contentRect.rect.height) {
					contentRectSize = contentRect.sizeDelta;
					contentRectSize.y += rect.rect.height + itemSpacing;
					contentRect.sizeDelta = contentRectSize;
				}
			}
			itemSize = rect.rect.height + itemSpacing;
			break;
		case viewTypes.HORIZONTAL:
			if (currentStack < stack-1) {
				nextPosition.y -= rect.rect.height + itemSpacing;
				currentStack += 1;
			} else {
				currentStack = 0;
				nextPosition.y = 0;
				nextPosition.x += rect.rect.width + itemSpacing;
				if (nextPosition.x > contentRect.rect.width) {
					contentRectSize = contentRect.sizeDelta;
					contentRectSize.x += rect.rect.width + itemSpacing;
					contentRect.sizeDelta = contentRectSize;
				}
			}
			itemSize = rect.rect.width + itemSpacing;
			break;
		case viewTypes.PACKED:
			// Advances only if another item still fits after this one. Example with width 100,
			// spacing 10 and content 350: 0+210<350 and 110+210<350 pass, but 220+210 fails, so
			// three items fit per row.
			if (nextPosition.x + rect.rect.width*2 + itemSpacing < contentRect.rect.width) {
				nextPosition.x += rect.rect.width + itemSpacing;
			} else {
				nextPosition.x = 0;
				nextPosition.y -= rect.rect.height + itemSpacing;
				if (-nextPosition.y > contentRect.rect.height - rect.rect.height) {
					contentRectSize = contentRect.sizeDelta;
					contentRectSize.y += rect.rect.height + itemSpacing;
					contentRect.sizeDelta = contentRectSize;
				}
				// In packed mode itemSize is updated only when a row wraps.
				itemSize = rect.rect.height + itemSpacing;
			}
			break;
		}
	}

	public void CompactItems() {
		nextPosition = Vector3.zero; //reset for items added after delete
	}

	public void ResetView() {
		scrollRect.normalizedPosition = Vector2.zero; //reset
	}

	public void RemoveItem(GameObject item) {
		GameObject removed = null;
		for (int i = 0; i < items.Count; i++) {
			if (item == items [i]) {
				removed = items [i];
				// The item leaves the list at once, so the relayout below skips it while it
				// shrinks to zero over 0.3s and is destroyed when the tween ends.
				items.Remove (removed);
				removed.transform.DOScale (0, 0.3f);
				Destroy (removed,0.3f);
				break;
			}
		}
		nextPosition = Vector3.zero; //reset for items added after delete
		Vector2 newPos = Vector2.zero;
		currentStack = 0;
		contentRectSize = contentRect.sizeDelta;
		switch (viewType) {
		case viewTypes.VERTICAL:
			// Relayout ignores stack: every remaining item gets its own row here, and its own
			// column in the horizontal branch, tweened over the same 0.3s.
			for (int i = 0; i < items.Count; i++) {
				RectTransform rect = items [i].GetComponent<RectTransform> ();
				newPos.x = nextPosition.x + itemOffset.x;
				newPos.y = nextPosition.y + itemOffset.y;
				rect.DOAnchorPos (newPos, 0.3f);
				nextPosition.y -= rect.rect.height + itemSpacing;
			}
			// The content size is the total stacked length minus the viewport height, floored at
			// 0. Packed lists keep their size unchanged.
			contentRectSize.y = -nextPosition.y;
			contentRectSize.y -= scrollRect.transform.GetComponent<RectTransform>().rect.height;
			if (contentRectSize.y < 0)
				contentRectSize.y = 0;
			break;
		case viewTypes.HORIZONTAL:
			for (int i = 0; i < items.Count; i++) {
				RectTransform rect = items [i].GetComponent<RectTransform> ();
				newPos.x = nextPosition.x;
				newPos.y = nextPosition.y;
				rect.DOAnchorPos (newPos, 0.3f);
				MyUtils.Log ("item " + i + " pos = " + nextPosition,false);
				nextPosition.x += rect.rect.width + itemSpacing;
			}
			contentRectSize.x = nextPosition.x - scrollRect.transform.GetComponent<RectTransform>().rect.width;
			if (contentRectSize.x < 0)
				contentRectSize.x = 0;
			break;
		case viewTypes.PACKED:
			break;
		}
		contentRect.sizeDelta = contentRectSize;
	}

	public void ScrollToItem(int itemNo) {
		Vector2 newPos = Vector2.zero;
		scrollRect.velocity = Vector3.zero;
		RectTransform rect = (RectTransform)scrollRect.transform;
		int numItems = items.Count;
		switch (viewType) {
		case viewTypes.VERTICAL:
			float height = rect.rect.height;
			// Example with a 300 viewport, itemSize 60 and 20 items: visible is 5, so indices
			// above 18 clamp to 18. Index 10 gives 600-150=450, which centres the item.
			int visibleItems = (int)(height / itemSize);
			if (itemNo > numItems - (visibleItems / 2))
				itemNo = numItems - (visibleItems / 2);
			newPos.y = itemNo * itemSize;
			newPos.y -= (rect.rect.height / 2);
			if (newPos.y < 0)
				newPos.y = 0;
			break;
		case viewTypes.HORIZONTAL:
			float width = rect.rect.width;
			int visible = (int)(width / itemSize);
			if (itemNo > numItems - (visible / 2))
				itemNo = numItems - (visible / 2);
			newPos.x = itemNo * itemSize;
			newPos.x -= (rect.rect.width / 2);
			if (newPos.x < 0)
				newPos.x = 0;
			break;
		case viewTypes.PACKED:
			break;
		}
		contentRect.DOAnchorPos(newPos,0.5f);

	}

	/// <summary>
	/// In packed mode the target comes from the item's own y position, so rows of any width work.
	/// Other modes scroll by list index.
	/// </summary>
	public void ScrollToItem(GameObject item, bool instant=false){ //if list is PACKED viewmode
		if (viewType == viewTypes.PACKED) {
			Vector2 newPos = Vector2.zero;
			RectTransform rect = (RectTransform)item.transform;
			RectTransform view = (RectTransform)scrollRect.transform;
			newPos.y = -(rect.anchoredPosition.y) - (view.rect.height/2);
			if (newPos.y < 0)
				newPos.y = 0;
			if (!instant) {
				contentRect.DOAnchorPos (newPos, 0.5f);
			} else
				contentRect.anchoredPosition = newPos;
		} else {
			int itemNo = items.IndexOf (item);
			ScrollToItem (itemNo);
		}
	}
	public void ScrollToEnd() {
		Vector2 endPos = Vector2.zero;
		// Any non-vertical type, packed included, scrolls along x by the content width.
		if (viewType == viewTypes.VERTICAL) {
			Vector2 size = contentRect.sizeDelta;
			endPos.y = size.y;
		} else {
			endPos.x = contentRect.sizeDelta.x;
		}
		contentRect.DOAnchorPos (endPos,0.5f);
	}
	public void ScrollToBeginning(bool instant = false) {
		Vector2 startPos = Vector2.zero;
		if (instant) {
			contentRect.anchoredPosition = startPos;
		} else
			contentRect.DOAnchorPos(startPos, 0.5f);
	}

	public void Stop() {
		scrollRect.velocity = Vector2.zero;
	}
	public void Lock() {
		scrollRect.StopMovement ();
		scrollRect.enabled = false;
	}
	public void Unlock() {
		scrollRect.enabled = true;
		scrollRect.velocity = Vector2.zero;
		scrollRect.StopMovement ();
	}

	public void WaitAndReset() {
		StartCoroutine (ResetDelay ());
	}

	IEnumerator ResetDelay() {
		// Waits 0.2s before snapping the content back to the origin and killing any scroll
		// momentum.
		yield return new WaitForSeconds (0.2f);
		contentRect.anchoredPosition = Vector2.zero;
		scrollRect.StopMovement ();
		scrollRect.velocity = Vector2.zero;
	}
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A scroll view that ignores all drag input, so only other means (scrollbar, wheel, code) move it.
/// </summary>
public class ScrollRectNoDrag : ScrollRect
{
	public override void OnBeginDrag (PointerEventData eventData)
	{
		//do nothing, ignore dragging
	}

	public override void OnDrag (PointerEventData eventData)
	{
		//do nothing, ignore dragging
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		//do nothing, ignore dragging
	}
}

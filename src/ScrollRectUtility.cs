/*
 * Moves the sibling ScrollRect's vertical position, either to roughly center a child item or to
 * the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectUtility : MonoBehaviour
{
	private ScrollRect scroll;
	private RectTransform scrollTransform;

	private void Start ()
	{
		scroll = GetComponent<ScrollRect>();
		scrollTransform = GetComponent<RectTransform>();
	}

	public void CenterToItem (RectTransform obj) 
	{ 
		float norm;

		// Example: anchorMin.y 0, item y -500, index 2 of 10 children gives 500.2, then 0.5002
		// after the division, then 1 - 0.5002 = 0.4998.
		norm = scrollTransform.anchorMin.y - obj.anchoredPosition.y; 
		norm += (float)obj.transform.GetSiblingIndex() / (float)scroll.content.transform.childCount;

		//normalized scroll position still not perfect, this helps
		norm /= 1000f;
		norm = Mathf.Clamp01(1f-norm);

		scroll.verticalNormalizedPosition = norm;
		MyUtils.Log(norm.ToString(), false);
	}

	public void ScrollToBottom ()
	{
		scroll = GetComponent<ScrollRect>();
		if(scroll)
		{
			scroll.verticalNormalizedPosition = 0f;
		}
	}
}

/*
 * Shows a hover tooltip on desktop platforms after tooltipDelay. The tooltip is built on the game
 * canvas near the mouse, sized to its text and kept inside the canvas. Entering sets pointerInBox
 * and starts a delayed show. Leaving, disabling or destroying this object removes any tooltip. The
 * tooltip is parented to the canvas rather than to this object, so it must be destroyed
 * explicitly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	
    public string tooltipText;
    public float tooltipDelay = 0.5f;
	private GameObject tooltip;
	private bool pointerInBox;
	public float zOffset;

    public void OnPointerEnter(PointerEventData eventData)
    {
		// pointerInBox is checked after the delay, so a pointer that leaves before then gets no
		// tooltip.
		pointerInBox = true;
        StartCoroutine(ShowTooltip());
        if (tooltip) { 
			Destroy (tooltip);
		}
    }

    public void OnPointerExit(PointerEventData eventData)
    {
		pointerInBox = false;
		if (tooltip) {
			Destroy (tooltip);
		}
    }

    public void OnDestroy()
    {
		if (tooltip) { 
			Destroy (tooltip);
		}
    }

	public void OnDisable() {
		if (tooltip) { 
			Destroy (tooltip);
		}
	}

    public IEnumerator ShowTooltip()
    {
		// iPhone and Android never show tooltips.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			yield break;
		}

        // WaitForSeconds runs on scaled time, so scaling by timeScale keeps the real delay near
        // tooltipDelay: at timeScale 2 it waits 1.0 scaled seconds for a 0.5 delay, which is 0.5
        // real seconds.
        yield return new WaitForSeconds(tooltipDelay * Time.timeScale);
		if (!tooltip && pointerInBox) {
			tooltip = Factory.MakeObject ("Tooltip", GameCanvas.instance.gameObject, false);
			tooltip.transform.localScale = Vector3.one;

			Vector3 ttPos = this.transform.position;
			tooltip.transform.position = ttPos;

			TextMeshProUGUI tipText = tooltip.GetComponentInChildren<TextMeshProUGUI> ();
			// The "___" markers become line breaks, and the result is stored back into
			// tooltipText.
			tooltipText = tooltipText.Replace ("___", "\n");
			tipText.text = tooltipText;
			tipText.ForceMeshUpdate ();

			Vector2 pos;
			if (UICamera.instance) {
				RectTransformUtility.ScreenPointToLocalPointInRectangle (GameCanvas.instance.transform as RectTransform, Input.mousePosition, UICamera.instance.GetComponent<Camera>(), out pos);
			}
			else {
				RectTransformUtility.ScreenPointToLocalPointInRectangle (GameCanvas.instance.transform as RectTransform, Input.mousePosition, Camera.main, out pos);
			}
			// Offsets the tooltip 20 canvas units right of the cursor and 1 unit down.
			pos.x = pos.x + 20f;
			pos.y = pos.y - 1f;
			tooltip.transform.position = GameCanvas.instance.transform.TransformPoint (pos);

			Vector3 wPos = tooltip.transform.position;
			wPos.z = zOffset;
			tooltip.transform.position = wPos;

			float textHeight = LayoutUtility.GetPreferredHeight (tipText.rectTransform);
			RectTransform toolTipRect = tooltip.GetComponent<RectTransform> ();
			// The panel is 40 units taller than the preferred height of the text.
			float newHeight = textHeight + 40;
			toolTipRect.sizeDelta = new Vector2 (toolTipRect.rect.width, newHeight);

			float tWidth = toolTipRect.rect.width;
			float tHeight = toolTipRect.rect.height;

			RectTransform canvasRect = GameCanvas.instance.GetComponent<RectTransform> ();

			// The right edge is rect.x plus rect.width. On a 1000-wide canvas with rect.x -500 the
			// edge is 500, so pos.x 450 with a 200-wide tooltip gets delta -150 and moves to 300.
			if (pos.x + tWidth > canvasRect.rect.width + canvasRect.rect.x) {
				float delta = (canvasRect.rect.width + canvasRect.rect.x) - (pos.x + tWidth);
				pos.x += delta;
				tooltip.transform.position = GameCanvas.instance.transform.TransformPoint (pos);
			}

			// py is how far the tooltip's lower edge, pos.y minus tHeight, sits below zero. With
			// height 800 and rect.y -400 the limit is 400, so pos.y -300 with tHeight 200 gives py
			// 500 and pos.y moves up by 100 to -200.
			float py = -(pos.y  - tHeight);
			float totalHeight = canvasRect.rect.height + canvasRect.rect.y;
			if (py > totalHeight) {
				float delta = py - totalHeight;
				pos.y += delta;
				tooltip.transform.position = GameCanvas.instance.transform.TransformPoint (pos);
			}

			tooltip.transform.localScale = Vector3.zero;
			// Pops the tooltip in from zero scale; DOTween uses scaled time by default, so the
			// duration is scaled by timeScale like the delay.
			tooltip.transform.DOScale (1f, 0.2f * Time.timeScale);

			Vector3 ttAnchor = toolTipRect.anchoredPosition3D;
			ttAnchor.z = 0;
			toolTipRect.anchoredPosition3D = ttAnchor;
		}
    }
}

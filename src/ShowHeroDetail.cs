/*
 * Opens the hero detail dialog for myHero, either on a right-click or after a press held for
 * longpressTime. Releasing the pointer cancels the pending check. dialogShown records whether the
 * long press fired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowHeroDetail : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	bool pointerDown = false;
	public bool dialogShown = false;

	public HeroData myHero;
	public int heroLevelOverride = 0;

	public float longpressTime = 1f;

	public void OnPointerDown(PointerEventData eventData) {
		pointerDown = true;
		StartCoroutine(CheckPointer());
		dialogShown = false;
	}

	public void OnPointerUp(PointerEventData eventHandler) {
		pointerDown = false;
		StopAllCoroutines();
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Right) {
			GameCanvas.instance.ShowHeroDetailDialog(myHero, heroLevelOverride);
		}
	}

	IEnumerator CheckPointer() {
		// Multiplied by timeScale because WaitForSeconds counts scaled time. At timeScale 2, a
		// 1-second hold waits 2 scaled seconds, which is still one real second.
		yield return new WaitForSeconds(longpressTime * Time.timeScale);
		if (pointerDown) {
			GameCanvas.instance.ShowHeroDetailDialog(myHero, heroLevelOverride);
			dialogShown = true;
		}

	}
}

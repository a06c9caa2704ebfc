/*
 * Draws numToDraw cards on every (turnSkips + 1)th call; the default turnSkips of 1 means every
 * second call. Each draw that returns a card marks hadTargets and plays an effect toward that
 * card.
 */
using UnityEngine;

public class Special_DrawCard : MonoBehaviour {

	public int turnSkips = 1;
	private int thisTurnSkip;

	public int numToDraw = 1;

	private Special mySpecial;

	private void Start() {
		thisTurnSkip = turnSkips;
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial() {
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}
		thisTurnSkip = turnSkips;

		for (int i = 0; i < numToDraw; i++) {
			Card newCard = GamePlayer.instance.DrawCard ();
			if (newCard) {
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (mySpecial.mySpot, newCard.currentCardSpot, 0f);
			}
		}
	}
}

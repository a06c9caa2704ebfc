/*
 * Takes a random card from the graveyard of mySpecial's player and returns it to a deck. It then
 * animates the card shrinking and moving toward the graveyard, and destroys its object one second
 * later. The graveyard spot is looked up on first use and cached. Nothing happens when the
 * graveyard yields no card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Special_Reclaim : MonoBehaviour {

	private Special mySpecial;
	private CardSpot graveyard;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}
	
	private void ProcessSpecial () {
		CardSpot mySpot = mySpecial.mySpot;

		if (graveyard == null) {
			graveyard = CardSpots.instance.Get (mySpecial.playerID, CardSpot.types.GRAVEYARD, false);
		}
		Card toReclaim = graveyard.GetRandom ();
		if (toReclaim) {
			mySpecial.hadTargets = true;
			// Player 0's graveyard feeds Player.opponentInstance's deck, and any other player's
			// graveyard feeds Player.instance's deck.
			if (graveyard.player == 0) {
				Player.opponentInstance.deck.ReturnToDeck (toReclaim, true);
			} else {
				Player.instance.deck.ReturnToDeck (toReclaim, true);
			}
			graveyard.remove (toReclaim);
			// The object is reactivated and made fully opaque so the animation is visible. It
			// starts at the Special's card, or at its spot when there is no card.
			toReclaim.gameObject.SetActive (true);
			toReclaim.GetComponent<CanvasGroup> ().alpha = 1;

			if (mySpecial.myCard) {
				toReclaim.transform.position = mySpecial.myCard.transform.position;
			} else {
				toReclaim.transform.position = mySpecial.mySpot.transform.position;
			}

			toReclaim.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
			toReclaim.ConfigureAll ();

			toReclaim.transform.SetAsLastSibling ();
			if (toReclaim.cardDesAnimator) {
				toReclaim.cardDesAnimator.Reset ();
			}

			toReclaim.transform.DOMove (graveyard.transform.position, 0.5f);
			toReclaim.transform.localScale = Vector3.one * 0.5f;
			toReclaim.transform.DOScale (0.3f, 0.5f);
			// The destroy waits one second, which is after the 0.5-second move and scale tweens
			// have finished.
			StartCoroutine (KillCard (toReclaim));

			mySpecial.PlayTargetEffects (mySpot, graveyard);
		}
	}

	IEnumerator KillCard (Card toKill) {
		yield return new WaitForSeconds (1.0f);
		Destroy (toKill.gameObject);
	}
}

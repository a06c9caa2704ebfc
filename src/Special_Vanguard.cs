/*
 * Attacks, with the card's attack value, the first card in the opponent's play-spot order that has
 * defense above zero. When no card qualifies it hits the opposing player instead. It ignores
 * GetValidTargets. A card with zero attack does nothing except clear lastAttacked.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Vanguard : MonoBehaviour {

	private Special mySpecial;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial () {

		// hadTargets is set before the attack check, so a zero-attack card also reports having had
		// targets.
		mySpecial.hadTargets = true;
		Card card = mySpecial.myCard;
		if (card.cardData.attack <= 0) {
			card.lastAttacked = null;
			return;
		}
		CardSpot fromSpot = card.currentCardSpot;

		List<CardSpot> targetSpots;
		if (fromSpot.player == 0) {
			targetSpots = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
		} else {
			targetSpots = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
		}

		Card target = null;
		for (int i = 0; i < targetSpots.Count; i++) {
			if (targetSpots[i].isFull() && targetSpots[i].cards[0].cardData.defense > 0) { //Attacking a creature with 0 defense in the play spot is WRONG
				target = targetSpots [i].cards [0];
				break;
			}
		}
			
		if (target != null) {
			mySpecial.hadTargets = true;
			mySpecial.PlayTargetEffects (fromSpot, target.currentCardSpot);
			target.Damage (card.cardData.attack, 0.6f, mySpecial);
			// lastAttacked records the card that was hit. It is cleared when the player is hit
			// instead.
			card.lastAttacked = target;
		
		} else {
			mySpecial.PlayTargetEffects (fromSpot, CardSpots.instance.GetOpposingPlayer (fromSpot));
			if (fromSpot.player == 0) {
				GamePlayer.instance.DamagePlayer (1, card.cardData.attack, mySpecial);
			} else {
				GamePlayer.instance.DamagePlayer (0, card.cardData.attack, mySpecial);
			}
			card.lastAttacked = null;
		}
	}
}

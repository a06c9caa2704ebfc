/*
 * Performs the card's basic attack on the opposing spot. An empty spot sends the card's attack
 * value to the opposing player; otherwise the first card in that spot is damaged. lastAttacked
 * records the card that was hit, or null when the player was hit or no attack happened.
 */
using UnityEngine;

public class Special_Attack : MonoBehaviour {

	private Special mySpecial;

	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial(){
		Card myCard = mySpecial.myCard;
		CardSpot mySpot = myCard.currentCardSpot;
		// Moving the card to the end of its parent's children makes it draw above its siblings.
		myCard.transform.SetAsLastSibling ();

		if (myCard.cardData.attack <= 0) {
			myCard.lastAttacked = null;
			return;
		}

		mySpecial.hadTargets = true;

		CardSpot targetSpot = CardSpots.instance.GetOpposing(mySpot);

		if (targetSpot.isEmpty()) {
			mySpecial.PlayTargetEffects (mySpot, CardSpots.instance.GetOpposingPlayer(mySpot),0);
			// Player 0's cards damage player 1, and player 1's cards damage player 0.
			if (mySpot.player == 0) {
				GamePlayer.instance.DamagePlayer(1, myCard.cardData.attack, mySpecial);
			}else {
				GamePlayer.instance.DamagePlayer(0, myCard.cardData.attack, mySpecial);
			}
			myCard.lastAttacked = null;
			myCard.lastDamageAmount = myCard.cardData.attack;
		}else {
			Card opponent = targetSpot.cards [0];
			opponent.Damage (myCard.cardData.attack, 0.6f, mySpecial);
			mySpecial.PlayTargetEffects (mySpot, targetSpot,0);
			myCard.lastAttacked = opponent;
		}
	}
}

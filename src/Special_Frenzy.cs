/*
 * After an attack that did damage, raises the holder's attack by attackIncrease. If the opposing
 * spot is occupied, the card there is checked for damage taken. Otherwise, a player's
 * lastDamageAmount is checked, but only when the holder's attack is above 0.
 */
using UnityEngine;

public class Special_Frenzy : MonoBehaviour {

	private Special mySpecial;
	private Card myCard;

	public int attackIncrease = 1;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
	}

	public void OnAttack() {
		if (myCard == null) {
			myCard = mySpecial.myCard;
		}
		CardSpot opposingSpot = CardSpots.instance.GetOpposing (myCard.currentCardSpot);
		if (opposingSpot.isFull ()) {
			Card targetCard = opposingSpot.cards [0];
			if (targetCard.lastDamageAmount > 0) {
				myCard.ModAttack (attackIncrease, 1f);
				mySpecial.hadTargets = true;
				mySpecial.PlaySelfEffects ();
			}
		} //no defending card
		else if (myCard.cardData.attack > 0) {
			Player opposingPlayer;
			// Player 0's side reads Player.instance; the other side reads Player.opponentInstance.
			if (myCard.currentCardSpot.player == 0) {
				opposingPlayer = Player.instance;
			} else {
				opposingPlayer = Player.opponentInstance;
			}
			if (opposingPlayer.lastDamageAmount > 0) {
				myCard.ModAttack (attackIncrease, 1f);
				mySpecial.hadTargets = true;
				mySpecial.PlaySelfEffects ();
			}
		}
	}
}

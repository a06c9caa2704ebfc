/*
 * Performs a ranged attack for the card that owns the sibling Special. If the card's attack is
 * above zero, it picks one valid target and deals the card's attack as damage. With no valid
 * targets it hits the opposing player instead. Flags choose the target in this order:
 * preferTargetClass, then targetWeakest, then a uniform random pick. The card that was hit is
 * stored in lastAttacked, which is cleared when no card was hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Ranged : MonoBehaviour {

	private Special mySpecial;

	public bool targetWeakest;
	public bool preferTargetClass;
	public CardData.cardClasses targetClass = CardData.cardClasses.BEAST;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial () {

		// hadTargets is set before the attack check, so a zero-attack card still reports having
		// had targets.
		mySpecial.hadTargets = true;
		Card card = mySpecial.myCard;
		// Moving the attacker to the end of its parent's child list draws it above sibling cards
		// while the effects play.
		card.transform.SetAsLastSibling ();
		if (card.cardData.attack <= 0) {
			card.lastAttacked = null;
			return;
		}
		CardSpot fromSpot = card.currentCardSpot;

		List<Card> targets = mySpecial.GetValidTargets ();

		// This list is built only when preferTargetClass is set and stays null otherwise. It is
		// read only inside the preferTargetClass branch.
		List<Card> targetClassCards = null;
		if (preferTargetClass) {
			targetClassCards = new List<Card> ();
			for (int i = 0; i < targets.Count; i++) {
				if (targets [i].cardData.cardClass == targetClass) {
					targetClassCards.Add (targets [i]);
				}
			}
		}
		if (targets.Count > 0) {

			if (preferTargetClass) {
				Card target = null;
				// If no target has targetClass, the pick falls back to any valid target.
				if (targetClassCards.Count > 0) {
					target = targetClassCards [Random.Range (0, targetClassCards.Count)];
				} else {
					target = targets [Random.Range (0, targets.Count)];
				}
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (fromSpot, target.currentCardSpot);
				target.Damage (card.cardData.attack, 0.6f, mySpecial);
				card.lastAttacked = target;
			
			} else if (targetWeakest) {
				Card target = null;
				// Starting at 99 with a strict less-than keeps the first card with the lowest
				// defense. For example, defenses 3, 1, 1 pick the second card.
				int bestDefense = 99;
				for (int i = 0; i < targets.Count; i++) {
					if (targets [i].cardData.defense < bestDefense) {
						target = targets [i];
						bestDefense = target.cardData.defense;
					}
				}
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (fromSpot, target.currentCardSpot);
				target.Damage (card.cardData.attack, 0.6f, mySpecial);
				card.lastAttacked = target;
			} else {
				int random = Random.Range (0, targets.Count);
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (fromSpot, targets [random].currentCardSpot);
				targets [random].Damage (card.cardData.attack, 0.6f, mySpecial);
				card.lastAttacked = targets [random];
			}
		
		} else {
			// With no valid targets the attack goes to the opposing player, whose index is
			// whichever of 0 and 1 is not fromSpot's player.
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

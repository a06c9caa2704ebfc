/*
 * Strikes back when its owner is damaged by a melee Special, or by a ranged one when affectRanged
 * is set. If the attacker's card has defense above zero, that card takes between minDamage and
 * maxDamage damage after half a second. For a card owner whose attacker has no card, the opposing
 * player is hit instead. A player owner ignores attackers without a card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_Retaliate : MonoBehaviour {

	private Special mySpecial;
	private Card myCard;

	public bool affectRanged;

	public int minDamage = 1;
	public int maxDamage = 1;

	// Use this for initialization
	void Start () {
		mySpecial = GetComponent<Special> ();
		myCard = mySpecial.myCard;
	}
	
	void OnDamaged () {
		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		if (myCard) {
			if (myCard.lastDamagedBy != null) {
				// The melee and ranged flags of the Special that last caused damage decide whether
				// to retaliate.
				if (myCard.lastDamagedBy.melee || (affectRanged && myCard.lastDamagedBy.ranged)) {
					Card targetCard = myCard.lastDamagedBy.myCard;
					if (targetCard) {
						if (targetCard.cardData.defense > 0) {
							mySpecial.PlayTargetEffects (mySpecial.mySpot, targetCard.currentCardSpot, 0.25f);
							StartCoroutine (DamageDelay (targetCard));
						}
					} else {
						StartCoroutine (DamagePlayerDelay ());
					}
				}
			}
		} else {
			Player targetPlayer = mySpecial.myPlayer;
			if (targetPlayer && targetPlayer.lastDamagedBy != null) {
				if (targetPlayer.lastDamagedBy.melee || (affectRanged && targetPlayer.lastDamagedBy.ranged)) {
					Card targetCard = targetPlayer.lastDamagedBy.myCard;
					if (targetCard && targetCard.cardData.defense > 0) {
						mySpecial.PlayTargetEffects (mySpecial.mySpot, targetCard.currentCardSpot, 0.25f);
						StartCoroutine (DamageDelay (targetCard));
					}
				}
			}
		}
	}

	IEnumerator DamageDelay (Card targetCard) {
		yield return new WaitForSeconds (0.5f);
		// Damage is rolled when the delay ends. Random.Range excludes the upper int, so minDamage
		// 1 and maxDamage 2 give 1 or 2.
		targetCard.Damage (Random.Range (minDamage, maxDamage + 1), 0.5f, mySpecial);
	}

	IEnumerator DamagePlayerDelay () {
		yield return new WaitForSeconds (0.5f);
		CardSpot mySpot = mySpecial.mySpot;
		// This path is reached only from the branch where myCard is set, so myCard's current spot
		// is available here.
		CardSpot opponentSpot = CardSpots.instance.GetOpposingPlayer (myCard.currentCardSpot);
		mySpecial.PlayTargetEffects (mySpecial.mySpot, opponentSpot, 0.25f);
		int damageAmount = Random.Range (minDamage, maxDamage + 1);
		// The damaged player is the one opposite the owner: owner 0 hits player 1, and any other
		// owner hits player 0.
		if (mySpot.player == 0) {
			GamePlayer.instance.DamagePlayer (1, damageAmount, mySpecial);
		} else {
			GamePlayer.instance.DamagePlayer (0, damageAmount, mySpecial);
		}
	}
}

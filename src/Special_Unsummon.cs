/*
 * Sends up to spellTargets random valid targets back to empty staging spots on the opponent's
 * side. Each bounced card has its playTime reset and its specials are told it left play. The
 * actual move runs half a second later in a coroutine. The loop stops when either targets or empty
 * spots run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_Unsummon : MonoBehaviour {

	public void ProcessSpecial () {
		Special mySpecial = GetComponent<Special> ();
		CardSpot fromSpot = mySpecial.mySpot;
			
		List<Card> targets = mySpecial.GetValidTargets ();
			
		List<CardSpot> bounceToSpots;
		if (fromSpot.player == 0) {
			bounceToSpots = CardSpots.instance.GetSpots (1, CardSpot.types.STAGING);
		} else {
			bounceToSpots = CardSpots.instance.GetSpots (0, CardSpot.types.STAGING);
		}
		CardSpot target;
		List<CardSpot> openSpots = new List<CardSpot> ();
		for (int i = 0; i < bounceToSpots.Count; i++) {
			if (bounceToSpots [i].isEmpty ()) {
				openSpots.Add (bounceToSpots [i]);
			}
		}
		int targetsCounter = 0;
		for (int i = 0; i < mySpecial.myCard.cardData.spellTargets; i++) {
			if (targets.Count > 0) {
				target = null;
				// Each bounce claims the next empty spot in order, so no two bounced cards share a
				// spot.
				if (openSpots.Count > targetsCounter) {
					target = openSpots [targetsCounter];
				}
				targetsCounter++;
				if (target) {
					Card bounceCard = targets [Random.Range (0, targets.Count)];

					mySpecial.PlayTargetEffects (fromSpot, bounceCard.currentCardSpot);
					// The card's current spot is captured now and handed to the coroutine as the
					// move's source.
					StartCoroutine (MoveDelay (bounceCard.currentCardSpot, target));
					mySpecial.hadTargets = true;
					bounceCard.cardData.playTime = bounceCard.cardData.startingPlayTime;
					bounceCard.cardConfigurator.ConfigureStats ();
					bounceCard.NotifySpecials ("OnCardLeftPlay");
					// Removing the bounced card from the list keeps it from being picked twice.
					targets.Remove (bounceCard);
				} else {
					break;
				}
			} else {
				break;
			}
		}
	}

	IEnumerator MoveDelay (CardSpot fromSpot, CardSpot toSpot) {
		yield return new WaitForSeconds (0.5f);	
		CardSpots.instance.MoveCard (fromSpot, toSpot);
	}
}

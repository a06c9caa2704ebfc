/*
 * Clears the board for both players, 0 and 1: every occupied PLAY spot, then every occupied
 * STAGING spot, sends its card to the graveyard. If anything was destroyed, this special's
 * myPlayer takes heroDamage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_DestroyAll : MonoBehaviour {

	public int heroDamage = 5;

	private void ProcessSpecial() {
		Special thisSpecial = GetComponent<Special> ();
		CardSpot thisSpot = thisSpecial.mySpot;
		// Counts destroyed cards so each target effect is staggered by 0.05 s; the fourth card
		// destroyed starts at 0.15 s.
		int i = 0;
		for (int player = 0; player < 2; player ++) {
			List<CardSpot> spots = CardSpots.instance.GetSpots (player, CardSpot.types.PLAY);
			for (int s = 0; s < spots.Count; s++) {
				if (spots [s].isFull ()) {
					thisSpecial.hadTargets = true;
					spots [s].cards [0].MoveToGraveyard (false);
					thisSpecial.PlayTargetEffects (thisSpot, spots [s], i * 0.05f);
					i++;
				}
			}
			spots = CardSpots.instance.GetSpots (player, CardSpot.types.STAGING);
			for (int s = 0; s < spots.Count; s++) {
				if (spots [s].isFull ()) {
					thisSpecial.hadTargets = true;
					spots [s].cards [0].MoveToGraveyard (false);
					thisSpecial.PlayTargetEffects (thisSpot, spots [s], i * 0.05f);
					i++;
				}
			}
		}
		if (thisSpecial.hadTargets) {
			thisSpecial.myPlayer.Damage (heroDamage, 0, false, thisSpecial);
			thisSpecial.PlayTargetEffects (thisSpot, CardSpots.instance.GetOpposingPlayer (thisSpot), 0);
		}
	}
}

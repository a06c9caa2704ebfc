/*
 * Clears a fixed set of debuffs from friendly cards. With singleTarget it clears one random valid
 * target that has a debuff; otherwise it clears every card in its player's play spots that has
 * one. In the all-cards case, effects and refreshes are staggered by 0.15 seconds per spot index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Restoration : MonoBehaviour {

	private Special mySpecial;
	public bool singleTarget;
	private CardSpot mySpot;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}
	
	public void ProcessSpecial () {
		mySpot = mySpecial.mySpot;
		// This list is used only by the all-cards branch.
		List<CardSpot> targets = CardSpots.instance.GetSpots (mySpot.player, CardSpot.types.PLAY);
		if (singleTarget) {
			List<Card> allTargets = mySpecial.GetValidTargets ();
			List<Card> validTargets = new List<Card> ();
			for (int i = 0; i < allTargets.Count; i++) {
				if (allTargets [i].HasDebuff ()) {
					validTargets.Add (allTargets [i]);
				}
			}
			if (validTargets.Count > 0) {
				int target = Random.Range (0, validTargets.Count);
				Card card = validTargets [target];

				RemoveDebuffs (card);
				mySpecial.PlayTargetEffects (mySpot, card.currentCardSpot);
				card.RefreshSpecial (null, 0.4f);
			}
		} else {
			for (int i = 0; i < targets.Count; i++) {
				if (targets [i].isFull ()) {
					// Only the first card in each spot is checked, and this branch does not filter
					// by isValidTarget.
					Card card = targets [i].cards [0];
					if (card.HasDebuff ()) {
						RemoveDebuffs (card);
						mySpecial.PlayTargetEffects (mySpot, targets [i], (i * 0.15f));
						card.RefreshSpecial (null, 0.4f + (i * 0.15f));
					}
				}
			}
		}
	}

	private void RemoveDebuffs (Card card) {
		// hadTargets is set only when RemoveSpecial reports that at least one of the six named
		// specials was removed.
		bool hit = false;
		if (card.RemoveSpecial ("Wounded", true)) {
			hit = true;
		}
		if (card.RemoveSpecial ("Burning", true)) {
			hit = true;
		}
		if (card.RemoveSpecial ("Poisoned", true)) {
			hit = true;
		}
		if (card.RemoveSpecial ("Paralyzed", true)) {
			hit = true;
		}
		if (card.RemoveSpecial ("Corroded", true)) {
			hit = true;
		}
		if (card.RemoveSpecial ("Stunned", true)) {
			hit = true;
		}

		if (hit) {
			mySpecial.hadTargets = true;
		}
	}
}

/*
 * Acts on every (turnSkips + 1)th call. Picks up to numTargets distinct random cards from the
 * special's valid targets and deals each damage equal to its current defense.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_DestroyTargets : MonoBehaviour {
	private Special mySpecial;

	public int numTargets = 0;

	public int turnSkips = 0;
	private int thisTurnSkip;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
		thisTurnSkip = turnSkips;
	}

	public void ProcessSpecial() {
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}
		thisTurnSkip = turnSkips;
		List<Card> validTargets = mySpecial.GetValidTargets();
		if (validTargets != null && validTargets.Count > 0) {
			mySpecial.hadTargets = true;
			// Removing each picked card prevents repeats. With numTargets 3, the effects start at
			// 0, 0.35 and 0.7 s, and the damage lands 0.5 s after each one.
			for (int i = 0; i < numTargets; i++) {
				if (validTargets.Count > 0) {
					int randomInt = Random.Range (0, validTargets.Count);
					mySpecial.PlayTargetEffects (mySpecial.mySpot, validTargets [randomInt].currentCardSpot, 0.35f * i);
					validTargets [randomInt].Damage (validTargets [randomInt].cardData.defense, 0.5f + 0.35f * i, mySpecial);
					validTargets.Remove (validTargets [randomInt]);
				}
			}
		}
	}
}

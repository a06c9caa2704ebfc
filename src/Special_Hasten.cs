/*
 * Acts on every (turnSkips + 1)th call. It finds the card with the highest playTime in the owner's
 * STAGING spots and counts it down, by hastenPct of that playTime when useHastenPct is set,
 * otherwise by hastenMin to hastenMax.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Hasten : MonoBehaviour {
	private Special mySpecial;

	public bool useHastenPct = false;

	public int turnSkips = 0;
	private int thisTurnSkip;

	public int hastenMin = 1;
	public int hastenMax = 1;

	public float hastenPct = .5f;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial() {
		// Awake does not set thisTurnSkip, so it starts at 0 and the first call acts.
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}
		thisTurnSkip = turnSkips;
		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot mySpot = mySpecial.mySpot;
		List<CardSpot> stagingSpots = CardSpots.instance.GetSpots (mySpot.player, CardSpot.types.STAGING);
		CardSpot highestSpot = null;
		// Starting at 0 with a strict comparison skips cards whose playTime is 0 and keeps the
		// first of any tied maxima.
		int highestTurnTime = 0;
		for (int i = 0; i < stagingSpots.Count; i++) {
			if (stagingSpots [i].isFull () && stagingSpots [i].cards [0].cardData.playTime > highestTurnTime) {
				highestSpot = stagingSpots [i];
				highestTurnTime = highestSpot.cards [0].cardData.playTime;
			}
		}
		if (highestSpot != null) {
			mySpecial.hadTargets = true;
			mySpecial.PlayTargetEffects (mySpot, highestSpot, 0f);


			if (useHastenPct) {
				// The value is truncated, then floored at 1: playTime 5 at .5 gives 2, and
				// playTime 1 gives 0, which becomes 1.
				int hastenValue = (int)((float)highestSpot.cards [0].cardData.playTime * hastenPct);
				if (hastenValue < 1) {
					hastenValue = 1;
				}
				highestSpot.cards [0].Countdown (mySpot.player, hastenValue, 0.6f);
			} else {
				highestSpot.cards [0].Countdown (mySpot.player, Random.Range (hastenMin, hastenMax + 1), 0.6f);
			}

		}
	}
}

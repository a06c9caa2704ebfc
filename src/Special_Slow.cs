/*
 * Pushes back the countdown of cards in the opponent's staging spots by a random amount between
 * slowMin and slowMax. It affects either every occupied spot or one random card. With turnSkips
 * above zero it acts only on every (turnSkips + 1)th call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Slow : MonoBehaviour {

	private Special mySpecial;

	public int slowMin = 1;
	public int slowMax = 1;
	public int turnSkips;
	private int thisTurnSkip;

	public bool allTargets;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial () {
		// Example: turnSkips 2 makes it act on the first call, skip the next two calls, then act
		// again.
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}
		thisTurnSkip = turnSkips;

		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot fromSpot = mySpecial.mySpot;
		List<CardSpot> toSpots;
		if (fromSpot.player == 0) {
			toSpots = CardSpots.instance.GetSpots (1, CardSpot.types.STAGING);
		} else {
			toSpots = CardSpots.instance.GetSpots (0, CardSpot.types.STAGING);
		}

		if (allTargets) {
			for (int i = 0; i < toSpots.Count; i++) {
				if (toSpots [i].isFull ()) {
					mySpecial.hadTargets = true;
					mySpecial.PlayTargetEffects (fromSpot, toSpots [i], (i * 0.3f));
					// The rolled amount is negated before being passed to Countdown. Effects and
					// countdowns are staggered by 0.3 seconds per spot index.
					toSpots [i].cards [0].Countdown (fromSpot.player, -Random.Range (slowMin, slowMax + 1), 0.6f + (i * 0.3f));
				}
			}
		} else {
			// Candidates come from occupied staging spots without an isValidTarget check.
			List<Card> potentialTargets = new List<Card> ();
			for (int i = 0; i < toSpots.Count; i++) {
				if (toSpots [i].isFull ()) {
					potentialTargets.Add (toSpots [i].cards [0]);
				}
			}
			if (potentialTargets.Count > 0) {
				Card toSlow = potentialTargets [Random.Range (0, potentialTargets.Count)];
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (fromSpot, toSlow.currentCardSpot);
				toSlow.Countdown (fromSpot.player, -Random.Range (slowMin, slowMax + 1), 0.6f);
			}
		}
	}
}

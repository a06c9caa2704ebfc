/*
 * Acts on every (turnSkips + 1)th call. It washes "Burning" off the owner's cards in play and
 * damages each occupied opposing PLAY spot, clearing "Burning" there too. The spot's player, 0 or
 * 1, decides which side counts as the owner. The rain effect prefab spawns only when hadTargets is
 * true afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Downpour : MonoBehaviour {
	private Special mySpecial;

	public int turnSkips = 0;
	private int thisTurnSkip;

	public int minDamage = 1;
	public int maxDamage = 1;

	public GameObject rainEffectPrefab;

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

		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot mySpot = mySpecial.mySpot;
		List<CardSpot> playerSpots;
		List<CardSpot> opponentSport;
		if (mySpot.player == 0) {
			playerSpots = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
			opponentSport = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
		} else {
			playerSpots = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
			opponentSport = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
		}

		// An own card counts as a target only if it was burning, and no target effect plays toward
		// it.
		for (int i = 0; i < playerSpots.Count; i++) {//reomve burning from yours
			if (playerSpots [i].isFull ()) {
				Card playerCard = playerSpots [i].cards [0];
				if (playerCard.cardData.HasSpecial ("Burning")) {
					playerCard.cardData.RemoveSpecial ("Burning");
					playerCard.RefreshIn (0.5f);
					mySpecial.hadTargets = true;
				}
			}
		}

		for (int i = 0; i < opponentSport.Count; i++) {//damage their units
			if (opponentSport[i].isFull()) {
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (mySpot, opponentSport [i], i * 0.15f);
				// Damage is rolled separately for each spot. The third spot (i = 2) gets its
				// effect at 0.3 s and its damage at 0.9 s.
				opponentSport [i].cards [0].Damage (Random.Range (minDamage, maxDamage + 1), 0.6f + i * 0.15f, mySpecial);

				Card targetCard = opponentSport [i].cards [0];
				if (targetCard.cardData.HasSpecial ("Burning")) {
					targetCard.cardData.RemoveSpecial ("Burning");
					targetCard.RefreshIn (0.5f);
				}
			}
		}

		if (mySpecial.hadTargets) {
			GameObject.Instantiate (rainEffectPrefab);
		}
	}
}

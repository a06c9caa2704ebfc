/*
 * Buffs neighbouring cards with instances of buffSpecialPrefab and tracks them in buffedCards.
 * OnCardEnteredPlay creates the list and buffs current valid neighbours, while
 * OnAllyCardEnteredPlay and OnCondensed add newcomers. OnCardLeftPlay and OnSpecialRemoved strip
 * the buff by name. OnNeighborAttacked shows "Guard!" for each neighbour last hit by a basic
 * attack. OnCardEnteredPlay must run first, because BuffCard, OnCondensed and the removal handlers
 * all use buffedCards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_Guard : MonoBehaviour {
	private Special mySpecial;
	private Card myCard;

	/// <summary>
	/// Created only in OnCardEnteredPlay.
	/// </summary>
	private List<Card> buffedCards;

	public Special buffSpecialPrefab;

	void Start() {
		mySpecial = GetComponent<Special> ();
	}

	void OnNeighborAttacked() {
		// myCard is refreshed here and read again later by Bubble.
		myCard = mySpecial.myCard;
		CardSpot mySpot = myCard.currentCardSpot;
		List<CardSpot> neighbors = CardSpots.instance.GetNeighbors (mySpot);
		bool hadGuarders = false;
		foreach (CardSpot n in neighbors) {
			if (n.isFull()) {
				Card targetCard = n.cards [0];
				if (targetCard.lastDamagedBy && targetCard.lastDamagedBy.basicAttack) {
					StartCoroutine (Bubble (targetCard));
					hadGuarders = true;
				}
			}
		}
		if (hadGuarders) {
			mySpecial.PlaySelfEffects ();
		}
	}

	public void OnCondensed () {
		CardSpot mySpot = mySpecial.mySpot;
		List<CardSpot> neighbors = CardSpots.instance.GetNeighbors (mySpot);
		for (int i = 0; i < neighbors.Count; i++) {
			if (neighbors [i].isFull ()) {
				Card targetCard = neighbors [i].cards [0];
				bool alreadyBuffed = false;
				// The linear scan stops a second buff from landing on a card that is already
				// tracked.
				for (int j = 0; j < buffedCards.Count; j++) {
					if (buffedCards[j] == targetCard) {
						alreadyBuffed = true;
						break;
					}
				}
				if (!alreadyBuffed && mySpecial.isValidTarget(targetCard)) {
					BuffCard (targetCard, mySpot, 0, true);
				}
			}
		}
	}

	/// <summary>
	/// Waits 0.5 s, then shows the text over this guard's own card, using the reference set in
	/// OnNeighborAttacked.
	/// </summary>
	IEnumerator Bubble (Card targetCard) {
		yield return new WaitForSeconds (0.5f);
		GameObject bubbleText = Factory.MakeText ("Guard!");
		bubbleText.transform.position = myCard.centerAnchor.transform.position;
	}

	public void OnCardEnteredPlay() {
		CardSpot mySpot = mySpecial.mySpot;
		List<CardSpot> neighbors = CardSpots.instance.GetNeighbors (mySpot);
		buffedCards = new List<Card> ();
		for (int i = 0; i < neighbors.Count; i++) {
			if (neighbors [i].isFull ()) {
				Card targetCard = neighbors [i].cards [0];
				if (targetCard != mySpecial.myCard && mySpecial.isValidTarget(targetCard) ) {
					// Each neighbour's effect starts 0.15 s after the previous index, so index 2
					// starts at 0.3 s.
					BuffCard (targetCard, mySpot, (float)i * 0.15f, true);
				}
			}
		}
		if (buffedCards.Count > 0) {
			mySpecial.PlaySelfEffects ();
			mySpecial.hadTargets = true;
		}
	}

	void BuffCard (Card targetCard, CardSpot mySpot, float delay, bool showEffect) {
		if (showEffect) {
			mySpecial.PlayTargetEffects (mySpot, targetCard.currentCardSpot, delay);
		}
		Special newSpecial = (Special)Instantiate (buffSpecialPrefab);
		targetCard.AddSpecial (newSpecial);
		newSpecial.playEffects = mySpecial.playEffects;
		if (mySpecial.playEffects) {
			targetCard.RefreshSpecial (newSpecial, .5f);
		}
		buffedCards.Add(targetCard);
	}


	public void OnCardLeftPlay() {
		for (int i = 0; i < buffedCards.Count; i++) {
			// Unity's null check skips cards that were destroyed after being buffed.
			if (buffedCards [i]) {
				buffedCards [i].RemoveSpecial (buffSpecialPrefab.specialName, true);
				buffedCards [i].cardConfigurator.ConfigureStats (null);
			}
		}
		buffedCards.Clear();
	}

	public void OnSpecialRemoved() {
		// Unlike OnCardLeftPlay, this handler keeps the list.
		for (int i = 0; i < buffedCards.Count; i++) {
			if (buffedCards [i]) {
				buffedCards [i].RemoveSpecial (buffSpecialPrefab.specialName, true);
				buffedCards [i].cardConfigurator.ConfigureStats (null);
			}
		}
	}

	public void OnAllyCardEnteredPlay() {
		CardSpot mySpot = mySpecial.mySpot;
		Card enteredCard = GamePlayer.instance.lastCardEntered;
		List<CardSpot> neighbors = CardSpots.instance.GetNeighbors (mySpot);
		for (int i = 0; i < neighbors.Count; i++) {
			// Only a card landing in one of this spot's neighbours is buffed, and without the
			// isValidTarget check used elsewhere.
			if (enteredCard.currentCardSpot == neighbors [i]) {
				BuffCard (enteredCard, mySpot, 0, true);
			}
		}
	}
}

/*
 * Reduces basic-attack damage to its player by a random amount from damageReduction to
 * damageReductionMax, clamped at zero. When the attacking card has Pierce there is no reduction;
 * instead a "Pierce!" text appears at the player's effect position after half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Special_BlockHero : MonoBehaviour {

	public int damageReduction = 1;
	public int damageReductionMax = 1;
	private Special mySpecial;
	private Player myPlayer;

	void Start() {
		mySpecial = GetComponent<Special> ();
	}

	private void OnDamaged() {
		// myPlayer is refreshed on each hit rather than in Start, and Bubble reads the value
		// stored here.
		myPlayer = mySpecial.myPlayer;
		if (myPlayer.lastDamagedBy != null && myPlayer.lastDamagedBy.basicAttack) {
			CardData cardData = myPlayer.lastDamagedBy.GetComponentInParent<CardData> ();
			if (cardData && cardData.HasSpecial ("Pierce")) {
				StartCoroutine (Bubble ());
			} else {
				int newDamageReduction = UnityEngine.Random.Range (damageReduction, damageReductionMax + 1);
				myPlayer.lastDamageAmount -= newDamageReduction;

				if (myPlayer.lastDamageAmount < 0) {
					myPlayer.lastDamageAmount = 0;
				}
				mySpecial.PlaySelfEffects ();
			}
		}
	}

	private IEnumerator Bubble(){
		yield return new WaitForSeconds (0.5f);
		if (myPlayer) {
			GameObject bubbleText = Factory.MakeText ("Pierce!");
			bubbleText.transform.position = myPlayer.GetEffectPos();
		}
	}
}

/*
 * Detonates once when incoming damage would bring the holder's defense to zero or below. Each
 * occupied opposing or adjacent spot's card then takes mindamage to maxDamage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Explode : MonoBehaviour {
	public int mindamage = 1;
	public int maxDamage = 3;

	private bool exploded = false;

	public void OnDamaged() {
		Special mySpecial = GetComponent<Special> ();
		// Defense 3 with lastDamageAmount 4 projects -1, which triggers the blast; the exploded
		// flag blocks a second one.
		int projectedDefense = mySpecial.myCard.cardData.defense - mySpecial.myCard.lastDamageAmount;
		if (projectedDefense <= 0 && !exploded) {
			exploded = true;
			mySpecial.PlaySelfEffects ();
			List<CardSpot> targets = mySpecial.GetOpposingAndAdjacentSpots ();
			if (targets.Count > 0) {
				mySpecial.hadTargets = true;
				for (int i = 0; i < targets.Count; i++) {
					mySpecial.PlayTargetEffects (mySpecial.mySpot, targets [i], 0.5f);
					if (targets [i].isFull ()) { //if have a card
						Card targetCard = targets [i].cards [0];
						targetCard.Damage (Random.Range (mindamage, maxDamage + 1), 1.5f, mySpecial);
					}
				}
			}
		}
	}
}

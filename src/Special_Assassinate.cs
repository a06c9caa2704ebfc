/*
 * After an attack that dealt damage, either kills the target outright or, with doubleDamageOnly,
 * deals its last damage amount again. Targets with Machine or Wall are exempt. With
 * affectsClassOnly, only targets whose class matches the special's targetClass are affected.
 */
using UnityEngine;

public class Special_Assassinate : MonoBehaviour {


	public bool affectsClassOnly;
	public bool doubleDamageOnly;
	private Special mySpecial;

	public void OnAttack() {
		Card myCard = GetComponentInParent<Card> ();
		mySpecial = GetComponent<Special> ();

		Card thisTarget = myCard.lastAttacked;
		if (thisTarget && thisTarget.lastDamageAmount > 0 && !thisTarget.HasSpecial ("Machine") && !thisTarget.HasSpecial ("Wall")) {
			if ((affectsClassOnly && thisTarget.cardData.cardClass == mySpecial.targetClass) || !affectsClassOnly) {
				if (doubleDamageOnly) {
					// Repeats the hit that just landed, so a 3-damage attack adds another 3.
					thisTarget.Damage (thisTarget.lastDamageAmount, 0.5f, mySpecial);
					thisTarget.BubbleText ("x2 damage!", 0.5f);
					thisTarget.RefreshIn (0.6f);
				} else {
					thisTarget.Kill (mySpecial);
					thisTarget.BubbleText ("Killed!", 0.5f);
					thisTarget.RefreshIn (0.5f);
				}
				mySpecial.PlayTargetEffects (mySpecial.mySpot, thisTarget.currentCardSpot,0.5f);
			}
		}
	}
}

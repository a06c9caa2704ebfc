/*
 * When not marked fake, makes an attack on a Poisoned target deal its last damage amount a second
 * time, followed by an "x2 damage!" bubble and a refresh after the hit.
 */
using UnityEngine;

public class Special_Bane : MonoBehaviour {

	public bool fake;
	private Special mySpecial;

	public void OnAttack() {
		if (!fake) {
			Special mySpecial = GetComponent<Special> ();

			Card myCard = mySpecial.myCard;
			if (myCard) {
				Card thisTarget = myCard.lastAttacked;
				if (thisTarget && thisTarget.HasSpecial ("Poisoned")) {
					thisTarget.Damage (thisTarget.lastDamageAmount, 0.5f, mySpecial);
					thisTarget.BubbleText ("\nx2 damage!", 0.5f);
					thisTarget.RefreshIn (0.6f);
				}
			}
		}
	}
}

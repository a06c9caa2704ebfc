/*
 * Works on the holder's card, or on its player when there is no card. If the last damage came from
 * a special whose name appears in ignoreDamageSpecials, the recorded damage amount is set to 0.
 * OnSpecialAdded removes every special named in removeSpecials from the card.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_FireImmunity : MonoBehaviour {
	public List<Special> ignoreDamageSpecials;
	public List<Special> removeSpecials;

	private void OnDamaged() {
		Special mySpecial = GetComponent<Special> ();
		Card myCard = mySpecial.myCard;
		Player myPlayer = mySpecial.myPlayer;
		if (myCard && myCard.lastDamagedBy) {
			string damagedBy = myCard.lastDamagedBy.specialName;
			// The flag turns false on a name match, and a false flag is what zeroes the damage. An
			// empty list leaves the damage unchanged.
			bool nullifyDamage = true;
			for (int i = 0; i < ignoreDamageSpecials.Count; i++) {
				if (ignoreDamageSpecials[i].specialName == damagedBy) {
					nullifyDamage = false;
					break;
				}
			}
			if (!nullifyDamage) {
				myCard.lastDamageAmount = 0;
			}
		} else if (myPlayer && myPlayer.lastDamagedBy) {
			string damagedBy = myPlayer.lastDamagedBy.specialName;
			bool nullifyDamage = true;
			for (int i = 0; i < ignoreDamageSpecials.Count; i++) {
				if (ignoreDamageSpecials [i].specialName == damagedBy) {
					nullifyDamage = false;
					break;
				}
			}
			if (!nullifyDamage) {
				myPlayer.lastDamageAmount = 0;
			}
		}
	}

	public void OnSpecialAdded() {
		Special mySpecial = GetComponent<Special> ();
		Card myCard = mySpecial.myCard;
		for (int i = 0; i < removeSpecials.Count; i++) {
			if (myCard && myCard.HasSpecial (removeSpecials [i].specialName)) {
				myCard.RemoveSpecial (removeSpecials [i].specialName, true);
			}
		}
	}
}

/*
 * When the holding card attacks, puts a new instance of targetDebuffPrefab on the card it last
 * hit, but only if that hit did damage. Cards that already carry a special of the same name, or
 * any special named in protectionSpecials, are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_DebuffOnAttack : MonoBehaviour {
	public Special targetDebuffPrefab;
	private Special newSpecial;

	private Special mySpecial;

	public List<Special> protectionSpecials;

	public void OnAttack() {
		Card myCard = GetComponentInParent<Card> ();
		mySpecial = GetComponent<Special> ();

		Card targetCard = myCard.lastAttacked;
		if (targetCard && targetCard.lastDamageAmount > 0) {
			bool applySpecial = true;
			if (targetCard.HasSpecial (targetDebuffPrefab.specialName)) {
				applySpecial = false;
			}
			for (int i = 0; i < protectionSpecials.Count; i++) {
				if (targetCard.HasSpecial (protectionSpecials [i].specialName)) {
					applySpecial = false;
					break;
				}
			}

			if (applySpecial) {
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (myCard.currentCardSpot, targetCard.currentCardSpot, 0);
				newSpecial = (Special)Instantiate (targetDebuffPrefab);
				targetCard.AddSpecial (newSpecial);
				// The copy inherits playEffects, which also decides whether the target refreshes
				// half a second later.
				newSpecial.playEffects = mySpecial.playEffects;
				if (mySpecial.playEffects) {
					targetCard.RefreshSpecial (newSpecial, .5f);
				}
			}
		}
	}
}

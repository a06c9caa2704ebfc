/*
 * When the holding card is damaged by a special named "Attack" and the hit did damage, the card in
 * the opposing spot gets a new instance of targetDebuffPrefab. Cards that already have a special
 * of that name, or have "Fireproof", are skipped.
 */
using UnityEngine;

public class Special_FireAura : MonoBehaviour {
	public Special targetDebuffPrefab;
	private Special newSpecial;

	private Special mySpecial;
	private Card myCard;

	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = GetComponentInParent<Card> ();
	}

	void OnDamaged() {
		if (myCard.lastDamagedBy.specialName == "Attack") {
			CardSpot myOpposingSpot = CardSpots.instance.GetOpposing (myCard.currentCardSpot);
			if (myOpposingSpot.isFull ()) {
				Card targetCard = myOpposingSpot.cards [0];
				if (myCard.lastDamageAmount > 0 && !targetCard.HasSpecial (targetDebuffPrefab.specialName)
					&& !targetCard.HasSpecial ("Fireproof")) {
					mySpecial.PlayTargetEffects (myCard.currentCardSpot, myOpposingSpot, 0f);
					newSpecial = (Special)Instantiate (targetDebuffPrefab);
					targetCard.AddSpecial (newSpecial);
					// The copy inherits playEffects, which also decides whether the target
					// refreshes.
					newSpecial.playEffects = mySpecial.playEffects;
					if (mySpecial.playEffects) {
						targetCard.RefreshSpecial (newSpecial, .5f);
					}
				}
			}
		}
	}
}

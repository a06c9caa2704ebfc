/*
 * Retaliates against basic attacks. When the holding card takes damage from a special named
 * "Attack", the card in the opposing spot gets a new instance of targetDebuffPrefab. Cards that
 * already carry that debuff, or any special named in protectionSpecials, are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_DebuffWhenAttacked : MonoBehaviour {
	public Special targetDebuffPrefab;
	private Special newSpecial;

	private Special mySpecial;
	private Card myCard;

	public List<Special> protectionSpecials;

	/// <summary>
	/// References are cached once in Start, so an OnDamaged call that arrives before Start falls
	/// through the myCard check and does nothing.
	/// </summary>
	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = GetComponentInParent<Card> ();
	}

	void OnDamaged() {
		
		if (myCard && myCard.lastDamagedBy
			&& myCard.lastDamagedBy.specialName == "Attack") {
			CardSpot myOpposingSpot = CardSpots.instance.GetOpposing (myCard.currentCardSpot);
			if (myOpposingSpot.isFull ()) {
				Card targetCard = myOpposingSpot.cards [0];
				// The damage test reads this card's lastDamageAmount, not the target's, since this
				// card is the one that was hit.
				if (targetCard && myCard.lastDamageAmount > 0) {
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
						newSpecial.playEffects = mySpecial.playEffects;
						if (mySpecial.playEffects) {
							targetCard.RefreshSpecial (newSpecial, .5f);
						}
					}
				}
			}
		}
	}
}

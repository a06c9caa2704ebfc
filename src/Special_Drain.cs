/*
 * After the holding card attacks, heals it by the damage its last target took. The effect flows
 * from the target back to this spot, and both the effect and the heal use a 0.6 s delay.
 */
using UnityEngine;

public class Special_Drain : MonoBehaviour {

	private Special mySpecial;
	private Card myCard;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
	}

	public void OnAttack() {
		if (myCard == null) {
			myCard = mySpecial.myCard;
		}
		Card targetCard = myCard.lastAttacked;
		if (targetCard && targetCard.lastDamageAmount > 0) {
			mySpecial.PlayTargetEffects (targetCard.currentCardSpot, mySpecial.mySpot, 0.6f);
			myCard.Heal (targetCard.lastDamageAmount, 0.6f, mySpecial, false);
		}
	}
}

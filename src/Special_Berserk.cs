/*
 * Raises its card's attack by attackGain, after effectDelay, each time the card takes positive
 * damage, except while the card has Aegis or Stealth.
 */
using UnityEngine;

public class Special_Berserk : MonoBehaviour {

	public int attackGain = 1;
	private Special mySpecial;
	private Card myCard;

	public float effectDelay = 0.75f;

	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = GetComponentInParent<Card> ();
	}

	private void OnDamaged() {
		if (myCard) {
			if (myCard.lastDamageAmount > 0 && !myCard.HasSpecial ("Aegis") && !myCard.HasSpecial ("Stealth")) {
					myCard.ModAttack (attackGain, effectDelay);
					mySpecial.PlaySelfEffects ();
			}
		}
	}
}

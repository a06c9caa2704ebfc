/*
 * Gives the holder a chance to evade damage from "Attack" specials. With evadeChance .5, about
 * half of such hits show "Evade!" and have lastDamageAmount set to zero.
 */
using UnityEngine;

public class Special_Flying : MonoBehaviour {

	private Card myCard;
	public float evadeChance = .5f;

	void Start() {
		myCard = GetComponentInParent<Card> ();
	}

	void OnDamaged() {
		if (myCard.lastDamagedBy.specialName == "Attack" &&
			myCard.lastDamageAmount > 0 && Random.Range (0f, 1f) <= evadeChance) {
			//evade
			GameObject obj = Factory.MakeText ("Evade!");
			obj.transform.position = myCard.centerAnchor.transform.position;
			myCard.lastDamageAmount = 0;
			GetComponent<Special> ().PlaySelfEffects ();
		}
	}
}

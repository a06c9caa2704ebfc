/*
 * Reduces incoming damage by a random amount between damageReductionMin and damageReductionMax,
 * either for a card or, when there is no card, for a player. The reduction is subtracted from
 * lastDamageAmount in place and clamped at zero. A source carrying the Pierce special skips the
 * reduction and instead shows a delayed floating "Pierce!" text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Special_Armored : MonoBehaviour {

	public int damageReductionMin = 1;
	public int damageReductionMax = 1;
	private Special mySpecial;
	private Card myCard;
	private Player myPlayer;

	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = mySpecial.myCard;
		myPlayer = mySpecial.myPlayer;
	}

	private void OnDamaged() {
		if (myCard) {
			// When the damage source has no CardData above it, Pierce is looked up on the source's
			// player. Otherwise it is looked up on the card data, and debuff sources then get no
			// reduction.
			CardData cardData = myCard.lastDamagedBy.GetComponentInParent<CardData> ();
			if (cardData == null) {
				Player player = myCard.lastDamagedBy.myPlayer;
				if (player && player.HasSpecial ("Pierce")) {
					StartCoroutine (Bubble ());
				} else {
					// The +1 makes the max inclusive: min 1 and max 2 roll 1 or 2, so a 3-damage
					// hit drops to 2 or 1.
					int damageReduction = Random.Range (damageReductionMin, damageReductionMax + 1);
					if (damageReduction > 0) {
						mySpecial.PlaySelfEffects ();
						myCard.lastDamageAmount -= damageReduction;
						if (myCard.lastDamageAmount < 0) {
							myCard.lastDamageAmount = 0;
						}
					}
				}
			}else if (cardData && cardData.HasSpecial ("Pierce")) {
				StartCoroutine (Bubble ());
			}
			else if (myCard.lastDamagedBy.debuff == false) {
				int damageReduction = Random.Range (damageReductionMin, damageReductionMax + 1);
				if (damageReduction > 0) {
					mySpecial.PlaySelfEffects ();
					myCard.lastDamageAmount -= damageReduction;
					if (myCard.lastDamageAmount < 0) {
						myCard.lastDamageAmount = 0;
					}
				}
			}
		} else if (myPlayer && myPlayer.lastDamagedBy != null) {
			CardData cardData = myPlayer.lastDamagedBy.GetComponentInParent<CardData> ();
			if (cardData && cardData.HasSpecial ("Pierce")) {
				StartCoroutine (Bubble ());
			}else {
				// Unlike the card branch, player damage is reduced without a debuff check or a
				// zero-roll check, and the effects play every time.
				myPlayer.lastDamageAmount -= Random.Range (damageReductionMin, damageReductionMax + 1);

				if (myPlayer.lastDamageAmount < 0) {
					myPlayer.lastDamageAmount = 0;
				}

				mySpecial.PlaySelfEffects ();
			}
		}
	}

	private IEnumerator Bubble(){
		// Waits half a second before placing the text at the card's center, and places none if the
		// card is gone by then.
		yield return new WaitForSeconds (0.5f);
		if (myCard) {
			GameObject bubbleText = Factory.MakeText ("Pierce!");
			bubbleText.transform.position = myCard.centerAnchor.transform.position;
		}
	}
}

/*
 * Reduces blockable hits on its card by a random amount from damageReductionMin to
 * damageReductionMax, clamping lastDamageAmount at zero, unless Pierce is found. Pierce is looked
 * up on the source's card data when there is one. Otherwise it is looked up on the Player instance
 * for the side of this card's own spot: Player.instance for player 0, Player.opponentInstance for
 * the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Special_Block : MonoBehaviour {

	public int damageReductionMin = 1;
	public int damageReductionMax = 1;
	private Special mySpecial;
	private Card myCard;

	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = GetComponentInParent<Card> ();
	}

	private void OnDamaged() {
		if (myCard) {
			if (myCard.lastDamagedBy && myCard.lastDamagedBy.blockable) {

                bool process = true;

				CardData cardData = myCard.lastDamagedBy.GetComponentInParent<CardData>();
				if (cardData){ 
					if (cardData.HasSpecial ("Pierce")) {
						StartCoroutine(Bubble());
                        process = false;
					}
				}else {
                    bool hasPierce = false;
					if (myCard.currentCardSpot.player == 0) {
						hasPierce = Player.instance.HasSpecial ("Pierce");
					} else {
						hasPierce = Player.opponentInstance.HasSpecial ("Pierce");
					}

                    if (hasPierce) {
                        StartCoroutine(Bubble());
                        process = false;
                    }
				}

                if (process) {
                    // A 4-damage hit with min 1 and max 3 drops to 3, 2 or 1; a 1-damage hit
                    // always drops to 0.
                    myCard.lastDamageAmount -= Random.Range(damageReductionMin, damageReductionMax + 1);
                    if (myCard.lastDamageAmount < 0)
                    {
                        myCard.lastDamageAmount = 0;
                    }
                    mySpecial.PlaySelfEffects();
                }
			}
		}
	}

	private IEnumerator Bubble(){
		// Waits half a second, then places the text at the card's center if the card still exists.
		yield return new WaitForSeconds (0.5f);
		if (myCard) {
			GameObject bubbleText = Factory.MakeText ("Pierce!");
			bubbleText.transform.position = myCard.centerAnchor.transform.position;
		}
	}
}

/*
 * When its card enters play, summons another card with the same name. summoned is set even if the
 * summon fails, so it runs at most once per component.
 */
using UnityEngine;

public class Special_Twin : MonoBehaviour {

	public bool summoned;

	void OnCardEnteredPlay () {
		if (!summoned) {
			Special mySpecial = GetComponent<Special> ();
			Card newCard = GamePlayer.instance.SummonCard (Factory.GetCardData (mySpecial.myCard.cardData.cardName));
			if (newCard != null) {
				mySpecial.PlayTargetEffects (mySpecial.mySpot, newCard.currentCardSpot);
				mySpecial.hadTargets = true;
			}
			summoned = true;
		}
	}
}

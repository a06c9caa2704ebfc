/*
 * Makes its card semi-transparent while in play and cancels the first damage the card takes. On
 * that hit, the damage amount is zeroed, an "Evade!" text appears, and the Stealth special is
 * removed, which fades the card back in.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class Special_Stealth : MonoBehaviour {

	private Card myCard;

	// Use this for initialization
	void Start () {
		myCard = GetComponentInParent<Card> ();
		// This covers a card that is already in a play spot when Start runs.
		if (myCard && myCard.currentCardSpot && myCard.currentCardSpot.type == CardSpot.types.PLAY) {
			OnCardEnteredPlay ();
		}
	}
	
	void OnCardEnteredPlay () {
		if (myCard == null) {
			myCard = GetComponentInParent<Card> ();
		}
		if (myCard) {
			CanvasGroup cg = myCard.GetComponent<CanvasGroup> ();
			if (cg) {
				cg.DOFade (0.5f, 0.5f);
			}
		}

		Special mySpecial = GetComponent<Special> ();
		if (mySpecial) {
			mySpecial.PlaySelfEffects ();
		}
	}

	void OnDamaged () {
		myCard.lastDamageAmount = 0;

		GetComponent<Special> ().PlaySelfEffects ();
		GameObject evadeText = Factory.MakeText ("Evade!");
		evadeText.transform.position = myCard.centerAnchor.transform.position;
		myCard.RemoveSpecial ("Stealth", true);
		myCard.cardConfigurator.ConfigureStats ();
	}

	public void OnSpecialRemoved () {
		if (myCard) {
			myCard.FadeIn ();
		}
	}

	void OnDestroy () {
		// The card also fades back in when this component is destroyed.
		if (myCard) {
			myCard.FadeIn ();
		}
	}
}

/*
 * Consumes one random valid target: removes it from play, then permanently adds healthBonus to the
 * holder's defense and maxDefense and attackBonus to its attack, and refreshes the stat display.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Devour : MonoBehaviour {

	private Card myCard;
	private Special mySpecial;

	public int healthBonus = 4;
	public int attackBonus = 2;

	private void ProcessSpecial() {
		// References are resolved lazily on the first call.
		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
			myCard = mySpecial.myCard;
		}
		List<Card> validTargets = mySpecial.GetValidTargets ();
		if (validTargets.Count > 0) {
			mySpecial.hadTargets = true;
			int randomInt = Random.Range (0, validTargets.Count);

			Card targetCard = validTargets [randomInt];
			CardSpot targetSpot = targetCard.currentCardSpot;

			mySpecial.PlayTargetEffects (mySpecial.mySpot, targetSpot, 0.5f);
			// The removal is timed at 0.75 s, after the 0.5 s target effect has begun.
			GamePlayer.instance.RemoveFromPlay(targetCard, 0.75f, 1, false);

			myCard.cardData.defense += healthBonus;
			myCard.cardData.maxDefense += healthBonus;
			myCard.cardData.attack += attackBonus;
			mySpecial.PlaySelfEffects ();

			myCard.cardConfigurator.ConfigureStats (null);
		}
	}
}

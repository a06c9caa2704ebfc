/*
 * Picks one random valid target, plays the target effects, and appends that card to GamePlayer's
 * attack list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Trigger : MonoBehaviour {

	private Special mySpecial;

	public void ProcessSpecial () {
		mySpecial = GetComponent<Special> ();
		List<Card> validTargets = mySpecial.GetValidTargets ();
		if (validTargets.Count > 0) {
			int randomTarget = Random.Range (0, validTargets.Count);
			Card target = validTargets [randomTarget];
			mySpecial.PlayTargetEffects (mySpecial.mySpot, target.currentCardSpot);
			GamePlayer.instance.AppendAttackList (target);
		}
	}
}

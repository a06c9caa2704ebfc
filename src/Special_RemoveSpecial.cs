/*
 * Removes the special named by toRemove from one random valid target and optionally deals
 * bonusDamage to it. The target's specials display is refreshed after 0.5 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_RemoveSpecial : MonoBehaviour {

	private Special mySpecial;

	public Special toRemove;
	public int bonusDamage;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}
	
	public void ProcessSpecial () {
		// The component is looked up again if this runs before Awake has set the field.
		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot fromSpot = mySpecial.mySpot;
		List<Card> targets = mySpecial.GetValidTargets ();
		if (targets.Count > 0) {
			mySpecial.hadTargets = true;
			int target = Random.Range (0, targets.Count);
			mySpecial.PlayTargetEffects (fromSpot, targets [target].currentCardSpot);
			targets [target].RemoveSpecial (toRemove.specialName, true);
			if (bonusDamage > 0) {
				targets [target].Damage (bonusDamage, 0.2f, mySpecial);
			}
			targets [target].RefreshSpecial (null, 0.5f);
		}
	}
}

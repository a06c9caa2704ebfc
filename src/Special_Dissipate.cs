/*
 * Strips every buff and debuff, plus any special named in enemySpecialsToRemove, from each valid
 * target. Target effects are staggered by 0.2 s per card.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Dissipate : MonoBehaviour {
	public int damage = 0;
	public List<Special> enemySpecialsToRemove;

	private void ProcessSpecial() {
		Special mySpecial = GetComponent<Special> ();

		List<Card> targets = mySpecial.GetValidTargets ();
		for (int i = 0; i < targets.Count; i++) {
			List<Special> specialsToRemove = new List<Special> ();
			for (int s = 0; s < targets [i].cardData.specials.Count; s++) {
				if (targets [i].cardData.specials [s].debuff || targets [i].cardData.specials [s].buff) {
					specialsToRemove.Add (targets [i].cardData.specials [s]);
				}

				// The break limits the name check to one match per special. A buff or debuff that
				// is also named here is queued by both checks.
				for (int j = 0; j < enemySpecialsToRemove.Count; j++) {
					if (targets [i].cardData.specials [s].specialName == enemySpecialsToRemove [j].specialName) {
						specialsToRemove.Add (targets [i].cardData.specials [s]);
						break;
					}
				}
			}
			if (specialsToRemove.Count > 0) {
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (mySpecial.mySpot, targets [i].currentCardSpot, i * 0.2f);
				for (int j = 0; j < specialsToRemove.Count; j++) {
					targets [i].RemoveSpecial (specialsToRemove [j], true);
					// Damage is applied once per removed special, so removing three specials with
					// damage 1 deals 1 three times.
					if (damage > 0) {
						targets [i].Damage (damage, 0.0f, mySpecial);
					}
				}
				targets [i].RefreshIn (0.5f);
			}
		}
	}
}

/*
 * After its card attacks, strips one randomly chosen magic special from the card it last attacked,
 * provided that target took damage, and then raises the attacker's attack and defense by
 * attackGain and healthGain. The removal edits the target's cardData.specials list directly and
 * then reconfigures the target's stats so the change shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_AbsorbMagic : MonoBehaviour {

	public int attackGain = 1;
	public int healthGain = 1;
	private CardSpot mySpot;
	private Special mySpecial;

	public void OnAttack() {
		mySpecial = GetComponent<Special> ();

		Card myCard = mySpecial.myCard;
		Card thisTarget = myCard.lastAttacked;
		mySpot = myCard.currentCardSpot;


		if (thisTarget && thisTarget.lastDamageAmount > 0) {
			List<Special> magicSpecials = thisTarget.cardData.specials;
			List<Special> magicTargets = new List<Special> ();

			if (magicSpecials != null) {
				for (int i = 0; i < magicSpecials.Count; i++) {
					if (magicSpecials [i].magic) {
                        mySpecial.hadTargets = true;
						magicTargets.Add (magicSpecials [i]);
					}
				}
			}

			if (magicTargets.Count > 0) {
				// Integer Random.Range excludes its max, so with 3 magic specials pos is 0, 1 or
				// 2.
				int pos = Random.Range (0, magicTargets.Count);
                mySpecial.PlayTargetEffects (thisTarget.currentCardSpot, mySpot, 0);
				Special targetSpecial = magicTargets [pos];
				thisTarget.cardData.specials.Remove (targetSpecial);
				thisTarget.cardConfigurator.ConfigureStats ();
				myCard.ModAttack (attackGain,0);
				myCard.ModDefense (healthGain,0);
			}
		}
	}
}

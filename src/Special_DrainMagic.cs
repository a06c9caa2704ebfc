/*
 * Acts on every (turnSkips + 1)th call and strikes one valid target, preferring cards with a magic
 * special. Unless the target has "Stealth", one of its magic specials is removed at random and the
 * source gains healthGain, applied to its card's defense or else to the owning player. The target
 * takes random damage either way. With no valid targets and targetEnemyPlayer set, the damage goes
 * to the opposing player instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_DrainMagic : MonoBehaviour {
	private Special mySpecial;

	public int turnSkips = 0;
	private int thisTurnSkips;

	public int minDamage = 1;
	public int maxDamage = 1;

	public int healthGain = 2;

	public bool targetEnemyPlayer = false;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
		thisTurnSkips = turnSkips;
	}

	public void ProcessSpecial() {
		if (thisTurnSkips > 0) {
			thisTurnSkips--;
			return;
		}
		thisTurnSkips = turnSkips;
		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot mySpot = mySpecial.mySpot;
		Card myCard = mySpecial.myCard;
		List<Card> validTargets = mySpecial.GetValidTargets();

		// Rolled before a target is chosen, so the same amount serves either branch.
		int damage = Random.Range (minDamage, maxDamage + 1);

		if (validTargets.Count > 0) {
			mySpecial.hadTargets = true;
			List<Card> magicTargets = new List<Card> ();
			for (int i = 0; i < validTargets.Count; i++) {
				if (validTargets [i].HasMagicSpecial ()) {
					magicTargets.Add (validTargets [i]);
				}
			}
			Card targetCard = null;
			if (magicTargets.Count > 0) {
				targetCard = magicTargets [Random.Range (0, magicTargets.Count)];
			} else {
				targetCard = validTargets [Random.Range (0, validTargets.Count)];
			}

			mySpecial.PlayTargetEffects (mySpot, targetCard.currentCardSpot, 0f);

			if (!targetCard.HasSpecial ("Stealth")) {
				List<Special> specials = targetCard.cardData.specials;
				List<Special> specialsToRemove = new List<Special> ();
				for (int i = 0; i < specials.Count; i++) {
					if (specials [i].magic) {
						specialsToRemove.Add (specials [i]);
					}
				}
				if (specialsToRemove.Count > 0) {
					int randomIndex = Random.Range (0, specialsToRemove.Count);
					Special specialToRemove = specialsToRemove [randomIndex];
					targetCard.cardData.RemoveSpecial (specialToRemove);
					targetCard.cardConfigurator.ConfigureStats (null);

					// A special not attached to a card heals its player instead.
					if (mySpecial.myCard) {
						myCard.ModDefense (healthGain, 0.0f);
					} else {
						mySpecial.myPlayer.Heal (healthGain, 0, false, true);
					}
					mySpecial.PlaySelfEffects ();
				}
			}
			// Stealth only protects the specials; the damage still lands 0.6 s later.
			targetCard.Damage (damage, 0.6f, mySpecial);
		} else if (targetEnemyPlayer) {
			mySpecial.PlayTargetEffects (mySpot, CardSpots.instance.GetOpposingPlayer (mySpot), 0);
			mySpecial.hadTargets = true;
			if (mySpot.player == 0) {
				GamePlayer.instance.DamagePlayer (1, damage, mySpecial);
			} else {
				GamePlayer.instance.DamagePlayer (0, damage, mySpecial);
			}
			// lastAttacked is cleared because this hit went to a player, not a card.
			if (myCard) {
				myCard.lastAttacked = null;
			}
		}
	}
}

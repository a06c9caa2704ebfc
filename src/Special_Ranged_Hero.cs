/*
 * Runs a ranged attack that strikes numAttacks times. When bonusAttack is set and at least
 * bonusAttackThreshold valid targets exist, it strikes once more. Each strike picks a target,
 * either at random from the valid targets or by scanning the opponent's play spots. It then rolls
 * damage between damageMin and damageMax, adds the per-friendly and high-attack bonuses, and
 * damages the target with effect delays that grow by 0.3 seconds per strike. When
 * targetDebuffPrefab is set, a damaged target that lacks both that special and every protection
 * special gets a fresh copy of the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Special_Ranged_Hero : MonoBehaviour {

	private Special mySpecial;

	public int damageMin = 1;
	public int damageMax = 2;
	public int numAttacks = 1;
	public bool targetStrongest;
	public bool targetLeftmost;
	public bool targetWeakest;
	public float damageBonusPerFriendly;
	public bool targetRandom;

	public int highAttackDmgBonus;
	public int highAttackDmgThreshold = 4;

	public bool bonusAttack;
	public int bonusAttackThreshold = 3;

	public Special targetDebuffPrefab;
	public Special[] protectionSpecials;
	private Special newSpecial;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial () {
		Card card = mySpecial.myCard;
		// A missing card skips this check, so the attack also runs for a Special without a card,
		// using mySpot as its origin.
		if (card && card.cardData.attack <= 0) {
			card.lastAttacked = null;
			return;
		}

		CardSpot fromSpot = mySpecial.mySpot;

		List<CardSpot> targetSpots;
		if (fromSpot.player == 0) {
			targetSpots = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
		} else {
			targetSpots = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
		}

		List<Card> targets = mySpecial.GetValidTargets ();

		// Example: numAttacks 1, bonusAttack on, threshold 3 and three valid targets give two
		// strikes.
		int tempNumAttacks = numAttacks;
		if (bonusAttack) {
			if (targets.Count >= bonusAttackThreshold) {
				tempNumAttacks++;
			}
		}
		for (int i = 0; i < tempNumAttacks; i++) {

			Card target = null;
			if (targetRandom) {
				if (targets.Count > 0) {
					target = targets [Random.Range (0, targets.Count)];
				}
		
			} else {
				// The seed value makes the first comparison pass. -1 lets any attack beat it when
				// seeking the strongest; 99 lets any lower defense beat it in the other modes.
				int biggestNumber;
				if (targetStrongest) {
					biggestNumber = -1;
				} else {
					biggestNumber = 99;
				}

				for (int j = 0; j < targetSpots.Count; j++) {
					if (targetSpots[j].isFull()) {
						Card possibleTarget = targetSpots [j].cards [0]; //Currently, this doesn't work with multi-card slots
						// Cards with zero defense are skipped in every scanning mode.
						if (possibleTarget.cardData.defense > 0) {
							// targetLeftmost takes the first occupied spot with positive defense.
							// Unlike the other modes, it does not check isValidTarget.
							if (targetLeftmost){
								target = possibleTarget;
								break;
							}
							if (targetStrongest) {
								if (mySpecial.isValidTarget(possibleTarget) && possibleTarget.cardData.attack > biggestNumber) {
									target = possibleTarget;
									biggestNumber = possibleTarget.cardData.attack;
								}
							} else if (targetWeakest) {
								if (mySpecial.isValidTarget(possibleTarget) && possibleTarget.cardData.defense < biggestNumber) {
									target = possibleTarget;
									biggestNumber = possibleTarget.cardData.defense;
								}
							} else {
								// Without a mode flag the scan uses the lowest defense, the same
								// rule as targetWeakest.
								if (mySpecial.isValidTarget(possibleTarget) && possibleTarget.cardData.defense < biggestNumber) {
									target = possibleTarget;
									biggestNumber = possibleTarget.cardData.defense;
								}
							}
						}
					}
				}
			}
			// Random.Range with int arguments excludes the upper bound, hence the +1. For example,
			// damageMin 1 and damageMax 2 roll 1 or 2.
			int damageAmount = Random.Range (damageMin, damageMax + 1);
			if (damageBonusPerFriendly > 0) {
				float bonus = 0;
				//below we have a list of all our cardspots, not our cards
				//you have to say if it's full, in case a card has no cards in it
				List<CardSpot>mySpots = CardSpots.instance.GetSpots (fromSpot.player, CardSpot.types.PLAY);
				for (int j = 0; j < mySpots.Count; j++) {
					if (mySpots [j].isFull ()) {
						bonus += damageBonusPerFriendly;
					}
				}
				// The float sum is truncated. For example, damageBonusPerFriendly 0.5 with three
				// occupied friendly spots adds 1, not 1.5.
				damageAmount += (int)bonus;
			}

			if (target != null) {
				if (highAttackDmgBonus > 0 && target.cardData.attack >= highAttackDmgThreshold) {
					// Integer division scales the bonus in steps. For example, threshold 4, bonus
					// 1 and target attack 9 give factor 2 and 2 extra damage.
					int factor = target.cardData.attack / highAttackDmgThreshold;
					int bonus = highAttackDmgBonus * factor;
					damageAmount += bonus;
					GameObject bonusText = Factory.MakeText (bonus + " Bonus Damage!");
					bonusText.transform.position = target.centerAnchor.transform.position;
				}
				mySpecial.hadTargets = true;
				mySpecial.PlaySelfEffects ();
				mySpecial.PlayTargetEffects (fromSpot, target.currentCardSpot, 0.3f * i);

				// The debuff is withheld if the target already carries it or carries any of
				// protectionSpecials.
				bool doAdd = true;
				if (targetDebuffPrefab) {
					if (target.HasSpecial (targetDebuffPrefab.specialName)) {
						doAdd = false;
					}
					for (int j = 0; j < protectionSpecials.Length; j++) {
						if (target.HasSpecial (protectionSpecials [j].specialName)) {
							doAdd = false;
							break;
						}
					}
				}

				target.Damage (damageAmount, 0.6f + 0.3f * i, mySpecial);
				if (targetDebuffPrefab) {
					// This check is read after Damage, so a hit whose lastDamageAmount ended at
					// zero attaches no debuff.
					if (doAdd && target.lastDamageAmount > 0) {
						// Each application instantiates its own copy of the prefab. The newSpecial
						// field keeps only the most recent one.
						newSpecial = Instantiate (targetDebuffPrefab) as Special;
						target.AddSpecial (newSpecial);
						newSpecial.playEffects = mySpecial.playEffects;
						if (mySpecial.playEffects) {
							target.RefreshSpecial(newSpecial, (0.3f * i) + 0.5f);
						}
					}
				}
			}
		}
		// After the loop, self effects play once more whenever hadTargets is set.
		if (mySpecial.hadTargets) {
			mySpecial.PlaySelfEffects ();
		}
	}
}

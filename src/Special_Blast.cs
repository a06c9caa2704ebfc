/*
 * Hits every occupied enemy play spot once per active turn, can add a debuff to each, and can also
 * hit the enemy player when the spot opposite is empty. turnSkips sets how many ProcessSpecial
 * calls are skipped between blasts. Damage is the card's attack when useAttackValue is set,
 * otherwise a roll from minDamage to maxDamage. Targets whose startingPlayTime is at most
 * CDamageAt take CDamageBonus extra.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Special_Blast : MonoBehaviour {

    private Special mySpecial;
	public bool useAttackValue;
	public int minDamage = 1;
	public int maxDamage = 1;
	public int CDamageBonus;
	public int CDamageAt = 5;
	public int turnSkips;
	private int thisTurnSkip;
	public Special targetDebuffPrefab;
	public List<Special> negatePrefabs;
	public bool targetEnemyHero;

	void Awake () {
		mySpecial = GetComponent<Special> ();
		thisTurnSkip = turnSkips;
	}
	
	public void ProcessSpecial () {
		// With turnSkips 2 the calls run skip, skip, fire, skip, skip, fire; the counter starts at
		// turnSkips in Awake, so the first blast comes on the third call.
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		} else {
			thisTurnSkip = turnSkips;
		}

		if (mySpecial == null) {
			mySpecial = GetComponent<Special> ();
		}
		CardSpot mySpot = mySpecial.mySpot;
		List<CardSpot> enemySpots;

		if (mySpot.player == 0) {
			enemySpots = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
		} else {
			enemySpots = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
		}
		for (int i = 0; i < enemySpots.Count; i++) {
			if (enemySpots [i].isFull()) {
				Card target = enemySpots[i].cards[0];
				mySpecial.hadTargets = true;
				int damage;
				if (useAttackValue) {
					damage = mySpecial.myCard.cardData.attack;
				} else {
					damage = UnityEngine.Random.Range (minDamage, maxDamage + 1);
				}
				// With CDamageAt 5 and CDamageBonus 2, a target whose startingPlayTime is 3 takes
				// 2 more.
				if (target.cardData.startingPlayTime <= CDamageAt) {
					damage += CDamageBonus;
				}
				// The debuff goes on before the damage, and it is added even when the damage works
				// out to zero.
				if (targetDebuffPrefab) {
					bool process = true;
					// No debuff is added if the target already has it or has any special listed in
					// negatePrefabs.
					if (target.HasSpecial (targetDebuffPrefab.specialName)) {
						process = false;
					}
					for (int j = 0; j < negatePrefabs.Count; j++) {
						if (target.HasSpecial (negatePrefabs [j].specialName)) {
							process = false;
						}
					}
					if (process) {
						Special s = GameObject.Instantiate (targetDebuffPrefab);
						target.AddSpecial (s);
						s.playEffects = mySpecial.playEffects;
						if(mySpecial.playEffects) {
							mySpecial.RefreshSpecial (s, 0.5f);
						}
					}
				}
				if (damage > 0) {
					// Hits and effects are staggered by 0.15 seconds per spot; spot 2's hit lands
					// at 0.9 seconds and its effect starts at 0.3.
					enemySpots [i].cards [0].Damage (damage, 0.6f+(i*0.15f), mySpecial);
					mySpecial.PlayTargetEffects (mySpot, enemySpots [i], (i * 0.15f));
				}
			}
		}
		if (targetEnemyHero) {
			// The hero hit does not get CDamageBonus, and it depends only on the spot directly
			// opposite being empty.
			CardSpot opponentSpot = CardSpots.instance.GetOpposing(mySpot);
			if (opponentSpot.isEmpty()) {
				mySpecial.hadTargets = true;
				mySpecial.PlayTargetEffects (mySpot, CardSpots.instance.GetOpposingPlayer(mySpot),0);
				mySpecial.hadTargets = true;
				int damage = 0;
				if (useAttackValue) {
					damage = mySpecial.myCard.cardData.attack;
				} else {
					damage = UnityEngine.Random.Range (minDamage, maxDamage + 1);
				}
				if (mySpot.player == 0) {
					GamePlayer.instance.DamagePlayer(1, damage, mySpecial);
				}else {
					GamePlayer.instance.DamagePlayer(0, damage, mySpecial);
				}
				if (mySpecial.myCard) {
					mySpecial.myCard.lastAttacked = null;
				}
			}
		}
	}
}

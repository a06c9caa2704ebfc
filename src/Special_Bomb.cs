/*
 * Each active turn, damages one random valid target and splash-damages the occupied neighbouring
 * spots, then can give each damaged card a debuff. With no valid targets and targetEnemyPlayer
 * set, it damages the enemy player instead. turnSkips counts down the ProcessSpecial calls skipped
 * between detonations. damageTargets holds the main target first and then each occupied neighbour,
 * and it drives the debuff loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_Bomb : MonoBehaviour {

    private Special mySpecial;
	public int minDamage = 1;
	public int maxDamage = 2;
	public int splashMinDamage = 1;
	public int splashMaxDamage = 1;
	public Special debuffPrefab;
	public List<Special> blockingSpecials;
	public bool playEffectsOnAll;
	public bool targetEnemyPlayer = true;
	public int turnSkips;
	private int thisTurnSkip;

	void Awake () {
		mySpecial = GetComponent<Special> ();
		thisTurnSkip = turnSkips;
	}
	
	public void ProcessSpecial () {
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		} else {
			thisTurnSkip = turnSkips;
		}
		if (mySpecial == null) {
            mySpecial = GetComponent<Special>();
		}
		CardSpot mySpot = mySpecial.mySpot;
		List<Card> targets = mySpecial.GetValidTargets ();
		List<Card> damageTargets = new List<Card> ();

		if (targets.Count > 0) {
			// The main hit rolls minDamage to maxDamage inclusive: with the defaults 1 and 2 that
			// is 1 or 2, while each neighbour takes 1 with the splash defaults.
			int targetPos = Random.Range (0, targets.Count);
			mySpecial.hadTargets = true;
			targets [targetPos].Damage (Random.Range (minDamage, maxDamage + 1), 0.6f, mySpecial);
			mySpecial.PlayTargetEffects (mySpot, targets[targetPos].currentCardSpot, 0f);
			damageTargets.Add (targets[targetPos]);
			List<CardSpot> neighbors = CardSpots.instance.GetNeighbors (targets [targetPos].currentCardSpot);
			for (int i = 0; i < neighbors.Count; i++) {
				if (neighbors [i].isFull()) {
					neighbors [i].cards [0].Damage (Random.Range (splashMinDamage, splashMaxDamage + 1), 0.6f, mySpecial);
					if (playEffectsOnAll) {
						// Neighbour effects are staggered by 0.3 seconds each when
						// playEffectsOnAll is set. The second target effect prefab plays on every
						// neighbour at 0.6 regardless, which needs targetEffectPrefabs to have at
						// least two entries.
						mySpecial.PlayTargetEffects (mySpot, neighbors [i], (i+1) * 0.3f);
					}
					mySpecial.PlayOtherEffect (mySpecial.targetEffectPrefabs[1], mySpot, neighbors [i], 0.6f);
					damageTargets.Add (neighbors [i].cards [0]);
				}
			}
			if (debuffPrefab) {
				for (int i = 0; i < damageTargets.Count; i++) {
					bool process = true;
					// The zero-damage check sits inside the blockingSpecials loop, so it only
					// applies when that list has entries.
					if (damageTargets [i].HasSpecial (debuffPrefab)) {
						process = false;
					}else{
						for (int j = 0; j < blockingSpecials.Count; j++) {
							if (damageTargets [i].HasSpecial(blockingSpecials[j]) || damageTargets[i].lastDamageAmount == 0) {
								process = false;
								break;
							}
						}
					}
					if (process) {
						Special s = GameObject.Instantiate (debuffPrefab);
						damageTargets [i].AddSpecial (s);
						s.playEffects = mySpecial.playEffects;
						if(mySpecial.playEffects) {
							damageTargets[i].RefreshSpecial (s, 1f);
						}
					}
				}
			}
		}else if(targetEnemyPlayer){
			mySpecial.PlayTargetEffects (mySpot, CardSpots.instance.GetOpposingPlayer(mySpot), 0);
			mySpecial.hadTargets = true;
			if (mySpot.player == 0) {
				// The player hit rolls its own damage in the same range; afterwards lastAttacked
				// is cleared on the card, if there is one.
				GamePlayer.instance.DamagePlayer(1, Random.Range (minDamage, maxDamage + 1), mySpecial);
			}else {
				GamePlayer.instance.DamagePlayer(0, Random.Range (minDamage, maxDamage + 1), mySpecial);
			}
			if (mySpecial.myCard) {
				mySpecial.myCard.lastAttacked = null;
			}
		}
	}
}

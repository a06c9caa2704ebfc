/*
 * Lets a card hit the first enemy play spot, and with twoTargets the second one too, for a fixed
 * or random amount, then places debuff specials on each damaged target. A debuff is skipped when
 * the target has Stealth, took no damage, already has that debuff, or has any of
 * protectionSpecials. newSpecials is reset at the start of each ProcessSpecial call and collects
 * the debuffs added during it. Half a second later the target's stats are reconfigured and each
 * new special gets a ShowEffects message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Special_Attack_Hero : MonoBehaviour {
    private Special mySpecial;
	public int attackValue = 1;
	public int attackMax;
	public bool twoTargets;
	private CardSpot mySpot;
	public Special[] targetDebuffPrefabs;
	public Special[] protectionSpecials;
	private List<Special> newSpecials;

	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	public void ProcessSpecial(){
		Card myCard = mySpecial.myCard;
		newSpecials = new List<Special> ();

		// The myCard check lets the special run without a card, in which case the attack gate is
		// skipped.
		if (myCard && myCard.cardData.attack <= 0) {
			myCard.lastAttacked = null;
			return;
		}

		mySpot = mySpecial.mySpot;

		List<CardSpot> enemySpots;
		if (mySpot.player == 0) {
			enemySpots = CardSpots.instance.GetSpots (1, CardSpot.types.PLAY);
		} else {
			enemySpots = CardSpots.instance.GetSpots (0, CardSpot.types.PLAY);
		}

		// Requires GetSpots to return at least two play spots; index 0 is treated as the top and 1
		// as the bottom.
		CardSpot topSpot = enemySpots [0];
		CardSpot bottomSpot = enemySpots [1];


		if (topSpot.isFull () && mySpecial.isValidTarget(topSpot.cards[0])) {
			DamageOpponent (topSpot);
		} 

		if (twoTargets) {
			if (bottomSpot.isFull () && mySpecial.isValidTarget(bottomSpot.cards[0])) {
				DamageOpponent (bottomSpot);
			}
		}
	}

	private void DamageOpponent(CardSpot opponentSpot){
		Card opponent = opponentSpot.cards [0];
		mySpecial.PlayTargetEffects (mySpot, opponentSpot, 0);
        mySpecial.PlaySelfEffects();
        mySpecial.hadTargets = true;
		// Stealth is read before Damage runs, so the debuff decision uses the target's state from
		// before this hit.
		bool stealth = opponent.HasSpecial ("Stealth");
		int damageAmount = 0;
		// attackMax 0 means fixed damage; attackValue 1 with attackMax 3 rolls 1, 2 or 3.
		if (attackMax > 0) {
			damageAmount = UnityEngine.Random.Range (attackValue, attackMax+1);
		} else {
			damageAmount = attackValue;
		}

		opponent.Damage (damageAmount, 0.8f, mySpecial);
		if (!stealth && opponent.lastDamageAmount > 0) {
			for (int i = 0; i < targetDebuffPrefabs.Length; i++) {
				bool process = true;
				if (opponent.HasSpecial (targetDebuffPrefabs [i].specialName)) {
					process = false;
				}
				for(int j = 0; j < protectionSpecials.Length; j++) {
					if (opponent.HasSpecial (protectionSpecials [j].specialName)) {
						process = false;
						break;
					}
				}
				if(process){
					Special newSpecial = Instantiate (targetDebuffPrefabs [i]);
					opponent.AddSpecial (newSpecial);
					newSpecials.Add (newSpecial);
					newSpecial.playEffects = mySpecial.playEffects;
				}
			}
		}

		// The list is passed by reference and is not cleared between the two targets, so each
		// coroutine started in this call sees every debuff added during the call.
		if (newSpecials.Count > 0) {
			StartCoroutine (AddStatus (opponent, newSpecials));
		}
	}

	private IEnumerator AddStatus(Card opponent, List<Special> specials){
		yield return new WaitForSeconds (0.5f);
		opponent.cardConfigurator.ConfigureStats ();

		for (int i = 0; i < specials.Count; i++) {
			specials [i].SendMessage ("ShowEffects", SendMessageOptions.DontRequireReceiver);
		}
	}

}

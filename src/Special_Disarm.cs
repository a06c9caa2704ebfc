/*
 * Reacts when an enemy card enters play. A card with "Stealth" loses that special and shows
 * "Evaded!" instead of taking damage. Otherwise every special named in specialsToRemove is
 * stripped. If any was removed, the card gains replaceSpecial, its attack type becomes ATTACK,
 * "Disarmed!" shows, and it takes disarm damage; if none was, it takes base damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_Disarm : MonoBehaviour {
	public int baseDamageMin = 2;
	public int baseDamageMax = 3;

	public int disarmDamageMin = 2;
	public int disarmDamageMax = 3;

	public Special[] specialsToRemove;
	public Special replaceSpecial;
	public Special extraAttackSpecial;

	public void OnEnemyCardEnteredPlay() {
		Special mySpecial = GetComponent<Special> ();
		CardSpot mySpot = mySpecial.mySpot;

		Card enemyCard = GamePlayer.instance.lastCardEntered;

		if (enemyCard.HasSpecial ("Stealth")) {
			//evade
			mySpecial.PlayTargetEffects (mySpot, enemyCard.currentCardSpot, 0);
			enemyCard.RemoveSpecial ("Stealth", true);
			StartCoroutine (EffectDelay (enemyCard, "Evaded!"));
			enemyCard.RefreshIn (0.6f);
		} else {
			// Read before the removal loop so it reflects the card as it entered, not after
			// specialsToRemove are stripped.
			bool numAttacksChanged = enemyCard.HasSpecial ("ExtraAttack");

			bool specialsRemoved = false;
			for (int s = 0; s < specialsToRemove.Length; s++) {
				if (enemyCard.RemoveSpecial (specialsToRemove[s].specialName, true)) {
					specialsRemoved = true;
				}
			}

			int totalDamage;
			Special newSpecial;
			if (specialsRemoved) {
				// A card that had an extra attack gets a fresh extraAttackSpecial instance, so it
				// keeps that attack after being disarmed.
				if (numAttacksChanged) {
					enemyCard.RemoveSpecial ("ExtraAttack", true);
					newSpecial = (Special)Instantiate (extraAttackSpecial);
					enemyCard.AddSpecial (newSpecial);
				}
				newSpecial = (Special)Instantiate (replaceSpecial);
				enemyCard.AddSpecial (newSpecial);
				totalDamage = Random.Range (disarmDamageMin, disarmDamageMax + 1);
				StartCoroutine (EffectDelay (enemyCard, "Disarmed!"));
				enemyCard.cardData.attackType = CardData.attackTypes.ATTACK;
			} else {
				totalDamage = Random.Range (baseDamageMin, baseDamageMax + 1);
			}
			mySpecial.PlayTargetEffects (mySpot, enemyCard.currentCardSpot, 0);
			enemyCard.RefreshAllIn (0.6f);
			enemyCard.Damage (totalDamage, 0.5f, mySpecial);
		}
	}

	/// <summary>
	/// The 0.5 s wait lines the bubble text up with the damage, which is also delayed 0.5 s.
	/// </summary>
	IEnumerator EffectDelay(Card enemyCard, string text) {
		yield return new WaitForSeconds (0.5f);
		GameCanvas.BubbleText (text, enemyCard.centerAnchor.transform.position, 0f);
	}
}

/*
 * Hits the opposing player directly on every (turnSkips + 1)th call. The damage is the holding
 * card's attack when useAttackValue is set and a card exists; otherwise it is a random amount from
 * minDamage to maxDamage inclusive.
 */
using UnityEngine;

public class Special_DirectAttack : MonoBehaviour {
	private Special mySpecial;

	public bool useAttackValue = false;

	public int turnSkips = 1;
	private int thisTurnSkip;

	public int minDamage = 1;
	public int maxDamage = 1;

	private void Awake() {
		mySpecial = GetComponent<Special> ();
		thisTurnSkip = turnSkips;
	}

	public void ProcessSpecial() {
		if (thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}
		thisTurnSkip = turnSkips;
		int totalDamage = 0;
		if (mySpecial.myCard && useAttackValue) {
			totalDamage = mySpecial.myCard.cardData.attack;
		} else {
			// The int overload of Random.Range excludes its upper bound, hence the +1: with 1 and
			// 3 the result is 1, 2 or 3.
			totalDamage = Random.Range (minDamage, maxDamage + 1);
		}

		CardSpot mySpot = mySpecial.mySpot;
		mySpecial.PlayTargetEffects (mySpot, CardSpots.instance.GetOpposingPlayer (mySpot), 0);
		if (mySpot.player == 0) {
			GamePlayer.instance.DamagePlayer (1, totalDamage, mySpecial);
		} else {
			GamePlayer.instance.DamagePlayer (0, totalDamage, mySpecial);
		}
		mySpecial.hadTargets = true;
	}
}

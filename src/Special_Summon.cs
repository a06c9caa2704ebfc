/*
 * Summons numToSummon random cards from possibleCards, acting only on every (turnSkips + 1)th
 * call. With summonOnce it summons only on the summonTurn-th acting call. A failed summon sets
 * skippedSummon, so the next call retries without waiting out the skip.
 */
using UnityEngine;

public class Special_Summon : MonoBehaviour {

	public int numToSummon = 1;
	public int turnSkips;
	private int turnCounter;
	private int thisTurnSkip;
	public bool summonOnce;
	public int summonTurn;
	public bool forceTurnSkip;
	private bool skippedSummon;

	public CardData[] possibleCards;

	// Use this for initialization
	void Awake () {
		// With forceTurnSkip, the first turnSkips calls are skipped before the first action.
		if (forceTurnSkip) {
			thisTurnSkip = turnSkips;
		}
	}

	public void ProcessSpecial () {
		if (!skippedSummon && thisTurnSkip > 0) {
			thisTurnSkip--;
			return;
		}

		thisTurnSkip = turnSkips;
		turnCounter++;
		// turnCounter counts acting calls only. For example, summonTurn 2 with turnSkips 1 summons
		// on the third call.
		if (summonOnce && turnCounter != summonTurn) {
			return;
		}
		for (int i = 0; i < numToSummon; i++) {
			int random = Random.Range (0, possibleCards.Length);
			CardData newCardData = possibleCards [random];
			Card newCard = GamePlayer.instance.SummonCard (newCardData);
			if (newCard != null) {
				Special mySpecial = GetComponent <Special> ();
				mySpecial.PlayTargetEffects (mySpecial.mySpot, newCard.currentCardSpot);
				mySpecial.hadTargets = true;
				skippedSummon = false;

				// Summoned cards join the attack list unless the summoner is a spell card, which
				// is instead drawn on top.
				if (mySpecial.myCard == null || mySpecial.myCard.cardData.cardType != CardData.cardTypes.SPELL) {
					GamePlayer.instance.AppendAttackList (newCard);
				} else {
					mySpecial.myCard.transform.SetAsLastSibling ();
				}
			} else {
				skippedSummon = true;
			}
		}
	}
}

/*
 * Buffs allied cards when ProcessSpecial runs, with turnSkips idle calls between activations. It
 * gathers its own side's occupied play spots, excluding its own spot, and filters them by class,
 * required and ignored specials, existing buff, dead cards and the highlander rule. It then picks
 * up to numTargets distinct random targets, rolls attack and defense changes, and attaches an
 * instance of buffPrefab. In highlander mode, previousBuff and previousBuffCard carry the last
 * placed instance across calls, and that instance is removed before new buffs go out.
 */
#define USE_LOGS
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

#region Buff
public class Special_Buff : MonoBehaviour
{
    /// <summary>
    /// thisTurnSkip starts at 0, so the first call activates. With turnSkips 2 the pattern is:
    /// activate, skip, skip, activate.
    /// </summary>
    public int turnSkips = 0;
    int thisTurnSkip = 0;

    public int numTargets = 1;

    public int buffAttackMin = 0;
    public int buffAttackMax = 0;
    public int buffDefenseMin = 0;
    public int buffDefenseMax = 0;

    public bool allTargets = true;
    public CardData.cardClasses targetClass = CardData.cardClasses.MAX;
    public CardData.cardClasses secondClass = CardData.cardClasses.MAX;

    /// <summary>
    /// When this list is non-empty, a random entry replaces buffPrefab on each activation, and the
    /// pick stays in the field afterwards.
    /// </summary>
    public List<Special> randomBuffs;
    public Special buffPrefab;
    public bool highlander = false;
    Special previousBuff = null;
    Card previousBuffCard = null;

    public bool overdrive = false;

    public bool buffNoAttackCards = true;

    Special mySpecial;

    void Awake()
    {

        mySpecial = GetComponent<Special>();

    }
    public void ProcessSpecial()
    {
        if (thisTurnSkip > 0)
        {
            thisTurnSkip--;
            return;
        }
        else
        {
            thisTurnSkip = turnSkips;
        }

        CardSpot mySpot = mySpecial.mySpot;

        if (randomBuffs.Count > 0)
        {
            buffPrefab = randomBuffs[Random.Range(0, randomBuffs.Count)];
        }

        List<CardSpot> playSpots;
        // Both branches select the buffing card's own side.
        if (mySpot.player == 0)
        {
            playSpots = CardSpots.instance.GetSpots(p: 0, t: CardSpot.types.PLAY);
        }
        else
        {
            playSpots = CardSpots.instance.GetSpots(p: 1, t: CardSpot.types.PLAY);
        }

		// When hasTargetSpecial is set, only cards that already carry that special qualify.
		Special ignoreBuffTarget = mySpecial.hasTargetSpecial;
        List<CardSpot> validTargets = new List<CardSpot>();

        for (var i = 0; i < playSpots.Count; i++)
        {
            if (mySpot != playSpots[i] && playSpots[i].isFull())
            {
                Card c = playSpots[i].cards[0];

                bool validTarget = false;
                if (allTargets)
                {

                    validTarget = true;
                }
                else
                {
                    // IGNORECLASS inverts the class test: every class except targetClass
                    // qualifies, and secondClass is not consulted.
                    if (mySpecial.targetType == Special.targetTypes.IGNORECLASS)
                    {
                        if (c.cardData.cardClass != targetClass)
                        {
                            validTarget = true;
                        }
                    }
                    else
                    {
                        if (c.cardData.cardClass == targetClass || c.cardData.cardClass == secondClass)
                        {
                            validTarget = true;
                        }
                    }
                }

                if (validTarget)
                {
                    bool passedCheck = true;
					if (ignoreBuffTarget != null && !c.HasSpecial(ignoreBuffTarget.specialName))
					{
						passedCheck = false;
					}
                    else if (!buffNoAttackCards && c.cardData.noAttack)
                    {
                        passedCheck = false;
                    }

                    // Any match in the Special's ignore list excludes the card.
                    for (var j = 0; j < mySpecial.ingoreTargetSpecials.Count; j++)
                    {
                        if (c.HasSpecial(mySpecial.ingoreTargetSpecials[j].specialName))
                        {
                            passedCheck = false;
                            break;
                        }
                    }

                    // Each of these checks only clears passedCheck, so the else-if order does not
                    // change the outcome.
                    if (buffPrefab && c.HasSpecial(buffPrefab.specialName))
                    {
                        passedCheck = false;
                    }
                    else if (!mySpecial.targetDeadCards && c.cardData.defense <= 0)
                    {
                        passedCheck = false;
                    }
                    else if (highlander && c == previousBuffCard)
                    {
                        passedCheck = false;
                    }

                    if (passedCheck)
                    {
                        validTargets.Add(playSpots[i]);
                    }

                }
            }
        }

		// The previous instance is removed silently and the card refreshes at once, before any new
		// buff is placed.
		if (highlander && previousBuffCard != null && previousBuff != null)
        {
            previousBuffCard.RemoveSpecial(previousBuff, true);
            previousBuffCard.RefreshIn(0f);
            previousBuff = null;
            previousBuffCard = null;
        }

        bool successfulBuff = false;
        // Each pass removes its pick from validTargets, so no card is chosen twice. Passes beyond
        // the available targets do nothing.
        for (var n = 0; n < numTargets; n++)
        {
            if (validTargets.Count > 0)
            {
 
				int targetIndex = Random.Range(0, validTargets.Count);

				mySpecial.PlayTargetEffects(mySpot, validTargets[targetIndex], 0f);

				Card buffTarget = validTargets[targetIndex].cards[0];

				// A roll happens only when min + max is nonzero. The range includes max: min 1,
				// max 2 gives +1 or +2.
				if (buffAttackMin + buffAttackMax != 0)
				{
				    buffTarget.ModAttack(Random.Range(buffAttackMin, buffAttackMax + 1), 0.5f);
				}
				if (buffDefenseMin + buffDefenseMax != 0)
				{
				    buffTarget.ModDefense(Random.Range(buffDefenseMin, buffDefenseMax + 1), 0.5f);
				}

				if (buffPrefab != null)
				{
				    // hadTargets and successfulBuff are set only when a prefab is attached, not
				    // for stat-only buffs.
				    mySpecial.hadTargets = true;
				    MyUtils.Log("Buffing target = " + buffTarget, false);
				    Special newBuff = Instantiate(buffPrefab) as Special;
				    // With numTargets above 1, only the last instance placed is remembered for
				    // highlander removal.
				    previousBuff = newBuff;
				    previousBuffCard = buffTarget;

				    buffTarget.AddSpecial(newBuff);
				    newBuff.playEffects = mySpecial.playEffects;
				    if (mySpecial.playEffects)
				    {
				        buffTarget.RefreshSpecial(newBuff, .5f);
				    }


				    if (overdrive)
				    {
				        GamePlayer.instance.Overdrive(buffTarget);
				    }
				        

				    successfulBuff = true;
				}

                validTargets.RemoveAt(targetIndex);
            }
        }

        // If nothing was attached, highlander forgets the previous card so it can be chosen again
        // next time.
        if (!successfulBuff && highlander)
	    {
	        previousBuffCard = null;
	    }
    }
}
#endregion

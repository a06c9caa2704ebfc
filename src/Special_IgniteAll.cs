/*
 * Damages every occupied play spot on the opposing side and sets burning-style debuffs on cards
 * that took damage. It can skip turns: after firing, it waits turnSkips calls before firing again.
 * Effects and damage are staggered by the spot index. A debuff is added only when the target lacks
 * it, is not Fireproof, and really lost defense.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_IgniteAll : MonoBehaviour {
    Special mySpecial;
    public int minDamage = 1;
    public int maxDamage = 1;
    public Special targetDebuffPrefab;

    public int turnSkips;
    /// <summary>
    /// This counts down the remaining skips. Awake seeds it from turnSkips, and each firing resets
    /// it.
    /// </summary>
    private int thisTurnSkip;

    void Awake () {
        mySpecial = GetComponent<Special>();
        thisTurnSkip = turnSkips;
    }

    public void ProcessSpecial () {
        // With turnSkips 2, the first two calls are skipped, the third fires, and the cycle
        // repeats every three calls.
        if (thisTurnSkip > 0)
        {
            thisTurnSkip--;
            return;
        }
        else
        {
            thisTurnSkip = turnSkips;
        }
        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot checkSpot = mySpecial.mySpot;
        List<CardSpot> validTargets;
        // Only the opponent's PLAY spots are targeted, whichever side owns this special.
        if (checkSpot.player == 0)
        {
            validTargets = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
        } else
        {
            validTargets = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
        }

        for (int i = 0; i < validTargets.Count; i++)
        {
            if (validTargets[i].isFull())
            {
                mySpecial.hadTargets = true;
                mySpecial.PlayTargetEffects(checkSpot, validTargets[i], i * 0.15f);
                // Random.Range with maxDamage + 1 makes maxDamage inclusive; the delay grows by
                // 0.15s per spot index.
                validTargets[i].cards[0].Damage(Random.Range(minDamage, maxDamage + 1), 0.6f + i * 0.15f, mySpecial);
                Card targetCard = validTargets[i].cards[0];
                // lastDamageAmount is read after Damage, so a hit reduced to 0 leaves the card
                // without the debuff.
                if (!targetCard.HasSpecial(targetDebuffPrefab.specialName) && !targetCard.HasSpecial("Fireproof") && targetCard.lastDamageAmount > 0)
                {
                    Special newSpecial = Instantiate(targetDebuffPrefab);
                    targetCard.AddSpecial(newSpecial);
                    newSpecial.playEffects = mySpecial.playEffects;
                    if (mySpecial.playEffects)
                    {
                        targetCard.RefreshSpecial(newSpecial, 0.5f);
                    }
                }
            }
        }
    }
}

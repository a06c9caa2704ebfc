/*
 * Heals either the owning hero or up to two friendly cards, choosing whichever is more hurt. Among
 * the valid targets it picks the damaged card with the lowest defense, and a second one if
 * twoTargets is set. If a slot is still empty, it falls back to cards carrying a debuff. It then
 * compares the hero's missing health with the first card's missing defense and heals the larger.
 * HealTarget applies the random heal and, if enabled, strips debuffs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_Heal : MonoBehaviour {
    Special mySpecial;
    public int minHeal = 1;
    public int maxHeal = 2;
    public bool twoTargets;
    public bool healHero;
    public bool removeDebuffs = true;
    CardSpot mySpot;
    Player myPlayer;

	void Awake () {
        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial () {
        mySpot = mySpecial.mySpot;
        myPlayer = mySpecial.myPlayer;
        List<Card> validTargets = mySpecial.GetValidTargets();
        // This is the hero's missing health, which is compared against the card's missing defense
        // below; it is not the amount actually healed.
        int healAmount = myPlayer.maxHealth - myPlayer.health;
        Card lowestTarget = null;
        Card secondTarget = null;
        // 99 acts as a starting maximum, so any damaged card with defense below 99 can be picked.
        int lowestHealth = 99;

        for (int i = 0; i < validTargets.Count; i++)
        {
            // Only cards below their max defense count as hurt; a tie keeps the earlier card
            // because the test is strictly less than.
            if (validTargets[i].cardData.defense < validTargets[i].cardData.maxDefense)
            {
                if (validTargets[i].cardData.defense < lowestHealth)
                {
                    lowestTarget = validTargets[i];
                    lowestHealth = lowestTarget.cardData.defense;
                }
            }
        }

        if (twoTargets)
        {
            lowestHealth = 99;
            // The second pass repeats the search while skipping the first pick, giving the next
            // most damaged card.
            for (int i = 0; i < validTargets.Count; i++)
            {
                if (lowestTarget != validTargets[i])
                {
                    if (validTargets[i].cardData.defense < validTargets[i].cardData.maxDefense)
                    {
                        if (validTargets[i].cardData.defense < lowestHealth)
                        {
                            secondTarget = validTargets[i];
                            lowestHealth = secondTarget.cardData.defense;
                        }
                    }
                }
            }
        }

        int cardHealAmount = 0;

        // Empty slots are filled with debuffed cards so that a heal can still cleanse them; the
        // inequality checks stop one card from filling both slots.
        if (lowestTarget == null || secondTarget == null)
        {
            for (int i = 0; i < validTargets.Count; i++)
            {
                if (validTargets[i].HasDebuff())
                {
                    if (lowestTarget == null && secondTarget != validTargets[i])
                    {
                        lowestTarget = validTargets[i];
                    } else if (secondTarget == null && lowestTarget != validTargets[i])
                    {
                        secondTarget = validTargets[i];
                    }
                    if (lowestTarget != null && secondTarget != null)
                    {
                        break;
                    }
                }
            }
        }
        if (lowestTarget != null)
        {
            // A debuffed card at full defense gives 0 here, so any hurt hero wins the comparison
            // below.
            cardHealAmount = lowestTarget.cardData.maxDefense - lowestTarget.cardData.defense;
        }

        // Example: hero missing 4, lowest card missing 2, so the hero is healed. With twoTargets
        // set, the lowest card is also healed and the second card is skipped.
        if (healHero && healAmount > cardHealAmount)
        {
            mySpecial.hadTargets = true;
            mySpecial.PlayTargetEffects(mySpot, mySpot, 0f);
            // Adding 1 makes maxHeal inclusive: min 1 and max 2 give 1 or 2.
            myPlayer.Heal(Random.Range(minHeal, maxHeal + 1), 1f, false, false);
            if (twoTargets && lowestTarget != null)
            {
                HealTarget(lowestTarget);
            }
        }
        else 
        {
            if (lowestTarget != null)
            {
                HealTarget(lowestTarget);
            }
            if (twoTargets && secondTarget != null)
            {
                HealTarget(secondTarget);
            }
        }
    }

    void HealTarget (Card target)
    {
        mySpecial.hadTargets = true;
        mySpecial.PlayTargetEffects(mySpot, target.currentCardSpot, 0f);
        target.Heal(Random.Range(minHeal, maxHeal + 1), 1f, mySpecial, false);
        if (removeDebuffs)
        {
            target.RemoveDebuffs();
        }
    }
}

/*
 * Applies a mass buff or debuff when ProcessSpecial runs, after a turnSkips countdown. It collects
 * the enemy, friendly or both sides' play spots. For each occupied spot it damages the card or
 * raises its defense by healthMod, changes attack by attackMod on cards that can attack, and
 * attaches buffOrDebuffPrefab unless that is blocked. Effects are staggered by the spot index.
 * hadTargets and target effects fire only for cards that were actually affected.
 */
using UnityEngine;
using System.Collections.Generic;

#region Buff / Debuff

public class Special_BuffDebuffAll : MonoBehaviour
{
    public enum targetTypes
    {
        ENEMY, FRIENDLY, ALL
    }

    public Special buffOrDebuffPrefab;
    public List<Special> negatePrefabs;

    public Special_BuffDebuffAll.targetTypes targetType;
    public int turnSkips = 0;
    public int healthMod = 0;

    public int attackMod = 0;

    /// <summary>
    /// Awake sets this to turnSkips, so the first activation is delayed. With turnSkips 1 the
    /// pattern is: skip, activate, skip, activate.
    /// </summary>
    int thisTurnSkip = 0;

    Special mySpecial;

    void Awake()
    {

        mySpecial = GetComponent<Special>();

        thisTurnSkip = turnSkips;
    }

    public void ProcessSpecial()
    {
        if (thisTurnSkip > 0)
        {
            thisTurnSkip--;
            return;
        }

        thisTurnSkip = turnSkips;

        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot mySpot = mySpecial.mySpot;

        // Stays null only for a value outside the three enum members, which the loop below would
        // not survive.
        List<CardSpot> targetSpots = null;

        switch (targetType)
        {
            case Special_BuffDebuffAll.targetTypes.ENEMY:
                {
                    if (mySpot.player == 0)
                    {
                        targetSpots = CardSpots.instance.GetSpots(p: 1, t: CardSpot.types.PLAY);
                    }
                    else
                    {
                        targetSpots = CardSpots.instance.GetSpots(p: 0, t: CardSpot.types.PLAY);
                    }
                    break;
                }

            case Special_BuffDebuffAll.targetTypes.FRIENDLY:
                {
                    if (mySpot.player == 0)
                    {
                        targetSpots = CardSpots.instance.GetSpots(p: 0, t: CardSpot.types.PLAY);
                    }
                    else
                    {
                        targetSpots = CardSpots.instance.GetSpots(p: 1, t: CardSpot.types.PLAY);
                    }
                    break;
                }

            case Special_BuffDebuffAll.targetTypes.ALL:
                {
                    targetSpots = new List<CardSpot>(CardSpots.instance.GetSpots(p: 0, t: CardSpot.types.PLAY));
                    // The ALL case adds to a copy of player 0's list, so the index i, and
                    // with it each card's delay, keeps counting across both sides.
                    targetSpots.AddRange(CardSpots.instance.GetSpots(p: 1, t: CardSpot.types.PLAY));
                    break;
                }

            default://Do nothing
                break;
        }

        for (var i = 0; i < targetSpots.Count; i++)
        {
            if (targetSpots[i].isFull())
            {
                bool hadAffect = false;
                Card c = targetSpots[i].cards[0];

                // A negative healthMod damages by its size, so -2 becomes Damage(2). A positive
                // value raises defense instead.
                if (healthMod < 0)
                {
                    // The delay is 0.6 + 0.15·i: spot 0 gets 0.6, spot 3 gets 1.05.
                    c.Damage(-healthMod, .6f + (i * .15f), mySpecial);
                    hadAffect = true;
                }
                else if (healthMod > 0)
                {
                    c.ModDefense(healthMod, .6f + (i * .15f));
                    hadAffect = true;
                }

                // Cards flagged noAttack are skipped for the attack change only.
                if (!c.cardData.noAttack)
                {
                    if (attackMod != 0)
                    {
                        c.ModAttack(attackMod, .6f + (i * .15f));
                        hadAffect = true;
                    }
                }

                if (buffOrDebuffPrefab)
                {
                    bool addBuff = true;
                    if (c.HasSpecial(buffOrDebuffPrefab.specialName))
                    {
                        addBuff = false;
                    }

                    // Stealth matters only in ENEMY mode with a prefab set. The card loses
                    // Stealth, shows an evade message and gets no prefab, yet still counts as
                    // affected.
                    if ((targetType == targetTypes.ENEMY) && c.HasSpecial("Stealth"))
                    {
                        c.RemoveSpecial("Stealth", true);
                        GameObject msg = Factory.MakeText("Evade!");
                        msg.transform.position = c.centerAnchor.transform.position;
                        addBuff = false;
                        hadAffect = true;
                    }

                    // There is no break, but any single match is enough to block the prefab.
                    for (var j = 0; j < negatePrefabs.Count; j++)
                    {
                        if (c.HasSpecial(negatePrefabs[j].specialName))
                        {
                            addBuff = false;
                        }
                    }

                    // When the effect deals damage, the prefab is attached only if the hit above
                    // actually dealt some.
                    if (healthMod < 0)
                    {
                        if (c.lastDamageAmount <= 0)
                        {
                            addBuff = false;
                        }
                    }

                    if (addBuff)
                    {
                        hadAffect = true;
                        Special newSpecial = Instantiate(buffOrDebuffPrefab) as Special;
                        // Instances not already marked as debuffs are flagged as buffs.
                        if (!newSpecial.debuff)
                        {
                            newSpecial.buff = true;
                        }
                        c.AddSpecial(newSpecial);
                        newSpecial.playEffects = mySpecial.playEffects;
                        if (mySpecial.playEffects)
                        {
                            c.RefreshSpecial(newSpecial, .5f);
                        }
                    }
                }

                if (hadAffect)
                {
                    mySpecial.hadTargets = true;
                    // The effect delay is i·0.15 with no 0.6 offset, so visuals lead the stat
                    // changes.
                    mySpecial.PlayTargetEffects(mySpot, targetSpots[i], (i * 0.15f));
                }
            }
        }
    }
}
#endregion

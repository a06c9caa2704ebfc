/*
 * Deals breath damage when ProcessSpecial runs. It takes the opposing card from the sibling
 * Special, plus adjacent cards when splashDamage is set. Each target is damaged by the card's
 * attack value or by a random roll. A debuff prefab may then be attached unless the target already
 * has it, took no damage, or carries a protection special. If there is no opposing card and
 * targetEnemyPlayer is set, the opposing player is damaged instead.
 */
using UnityEngine;
using System.Collections.Generic;

#region BreathAttack
public class Special_BreathAttack : MonoBehaviour
{
    /// <summary>
    /// Sibling Special that supplies the spot, the card, the targeting helpers and the effects. It
    /// is fetched in Awake and fetched again in ProcessSpecial if it is still null.
    /// </summary>
    Special mySpecial;
    public bool useAttackValue;

    public int minDamage = 1;
    public int maxDamage = 1;

    public bool splashDamage;
    public bool targetEnemyPlayer;

    public Special targetDebuffPrefab;
    Special newSpecial;

    public Special[] protectionSpecials;

    void Awake()
    {

        mySpecial = GetComponent<Special>();



    }

    public void ProcessSpecial()
    {
        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot mySpot = mySpecial.mySpot;
        Card myCard = mySpecial.myCard;

        // With useAttackValue, a card with 0 attack does nothing at all, not even the player
        // damage below.
        if (useAttackValue && myCard.cardData.attack == 0)
        {
            return;
        }

        List<Card> splashTargets;
        // The opposing target is read before the branch because the player-damage path at the end
        // also uses it.
        Card target = mySpecial.GetOpposingTarget();

        if (splashDamage)
        {
            splashTargets = mySpecial.GetOpposingAndAdjacentTargets(false);
        }
        else
        {
            // Without splash the list holds at most the single opposing card, so the loop below
            // runs zero or one time.
            splashTargets = new List<Card>();
            if (target)
            {
                splashTargets.Add(target);
            }
        }

        if (splashTargets.Count > 0)
        {
            mySpecial.hadTargets = true;
            for (int i = 0; i < splashTargets.Count; i++)
            {
                int damageAmount = 0;
                if (useAttackValue)
                {
                    damageAmount = myCard.cardData.attack;
                }
                else
                {
                    // Adding 1 makes maxDamage reachable: min 1, max 3 yields 1, 2 or 3.
                    damageAmount = Random.Range(minDamage, maxDamage + 1);//Returns an integer from min (inclusive) to max (exclusive)
                }

                Card targetCard = splashTargets[i];

                if (damageAmount > 0)
                {
                    // The delay grows by 0.3 per target: 0.6, 0.9 and 1.2 for three splash
                    // targets.
                    targetCard.Damage(damageAmount, (((float)i) * 0.3f) + 0.6f, mySpecial);

                    mySpecial.PlayTargetEffects(mySpot, targetCard.currentCardSpot, 0f);

                    if (targetDebuffPrefab != null)
                    {
                        bool addDebuff = true;
                        // lastDamageAmount is read right after Damage, so a hit that dealt 0 gets
                        // no debuff, and an existing debuff is never stacked.
                        if (targetCard.HasSpecial(targetDebuffPrefab.specialName) || targetCard.lastDamageAmount == 0)
                        {
                            addDebuff = false;
                        }

                        // Any one protection special blocks the debuff. The array is indexed
                        // directly, so it must be assigned whenever a debuff prefab is set.
                        for (int j = 0; j < protectionSpecials.Length; j++)
                        {
                            if (targetCard.HasSpecial(protectionSpecials[j].specialName))
                            {
                                addDebuff = false;
                                break;
                            }
                        }

                        if (addDebuff)
                        {
                            // The newSpecial field is overwritten for each target and keeps only
                            // the last instance.
                            newSpecial = Instantiate(targetDebuffPrefab) as Special;
                            targetCard.AddSpecial(newSpecial);

                            newSpecial.playEffects = mySpecial.playEffects;

                            if (mySpecial.playEffects)
                            {
                                // The refresh delay is 0.5 + 0.3·i, which is 0.1s before the
                                // damage delay of the same target.
                                targetCard.RefreshSpecial(newSpecial, (((float)i) * 0.3f) + (0.5f));
                            }
                        }
                    }
                }
            }
        }

        //Target enemy player directly (if there are no other targets)
        if (targetEnemyPlayer && target == null)
        {
            // This uses the same damage rule as the card targets: the attack value or an inclusive
            // random roll.
            int damageAmount = 0;
            if (useAttackValue)
            {
                damageAmount = myCard.cardData.attack;
            }
            else
            {
                damageAmount = Random.Range(minDamage, maxDamage + 1);//Returns an integer from min (inclusive) to max (exclusive)
            }

            mySpecial.PlayTargetEffects(mySpot, CardSpots.instance.GetOpposingPlayer(mySpot), 0f);

            mySpecial.hadTargets = true;
            // Player indices are flipped: a card on side 0 hits player 1, and any other side hits
            // player 0.
            if (mySpot.player == 0)
            {
                GamePlayer.instance.DamagePlayer(1, damageAmount, mySpecial);
            }
            else
            {
                GamePlayer.instance.DamagePlayer(0, damageAmount, mySpecial);
            }

            // lastAttacked is cleared after a player hit; the null check lets this path run with
            // no card.
            if (myCard)
                myCard.lastAttacked = null;
        }
    }
}
#endregion

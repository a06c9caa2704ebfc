/*
 * Fires bolts at up to numTargets distinct random valid targets after a turnSkips countdown. Each
 * bolt deals the attack value or a random roll. It gains hasDebuffExtraDamage when the target
 * already has the debuff and lacks protection, and is doubled under the Bane and Poisoned rule.
 * Unless the target had Stealth, the bolt may heal, weaken and attach the debuff. When no card
 * targets remain, the enemy player is hit only if no card was hit earlier in this call.
 */
using UnityEngine;
using System.Collections.Generic;

#region Debuff Bolt
public class Special_DebuffBolt : MonoBehaviour
{

    Special mySpecial;

    public int turnSkips = 0;
    int thisTurnSkip = 0;

    public int hasDebuffExtraDamage = 0;
    /// <summary>
    /// Reset for every bolt and set only when the target already carries the debuff.
    /// </summary>
    bool extraDamage;
    public bool healForDamage;
    public bool overheal;
    

    public int weakenAmount = 0;
    public bool useAttackValue;

    public int minDamage = 1;
    public int maxDamage = 1;

    public int numTargets = 1;

    public int weakenMax = 1;

    public bool targetEnemyPlayer;
    public bool baneDamage = false ;

    public Special targetDebuffPrefab;
    Special newSpecial;

    public Special[] protectionSpecials;

    void Awake()
    {

        mySpecial = GetComponent<Special>();

        // The first activation is delayed: with turnSkips 2, the third call fires.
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
        Card myCard = mySpecial.myCard;

        // With useAttackValue, a card with 0 attack does nothing, including the player bolt.
        if (useAttackValue && myCard.cardData.attack == 0)
        {
            return;
        }

        List<Card> validTargets = mySpecial.GetValidTargets();

        bool alreadyDamagedPlayerTarget = false;

        // Damage is rolled per bolt, including a bolt aimed at the player.
        for (var n = 0; n < numTargets; n++)
        {
            int damageAmount = 0;

            if (useAttackValue)
            {
                damageAmount = myCard.cardData.attack;
            }
            else
            {
                damageAmount = Random.Range(minDamage, maxDamage + 1);//Returns an integer from min (inclusive) to max (exclusive)
            }

            if (validTargets.Count > 0)
            {

                int targetIndex = Random.Range(0, validTargets.Count);



                mySpecial.hadTargets = true;

                mySpecial.PlayTargetEffects(mySpot, validTargets[targetIndex].currentCardSpot, (n * .3f));

                Card targetCard = validTargets[targetIndex];

                bool addDebuff = true;

                extraDamage = false;
                if (targetDebuffPrefab)
                {
                    // A target that is already debuffed is not re-debuffed but takes bonus damage.
                    // Any protection special cancels both.
                    if (targetCard.HasSpecial(targetDebuffPrefab.specialName))
                    {
                        addDebuff = false;
                        extraDamage = true;
                    }


                    for (var i = 0; i < protectionSpecials.Length; i++)
                    {
                        if (targetCard.HasSpecial(protectionSpecials[i].specialName))
                        {
                            addDebuff = false;
                            extraDamage = false;
                            break;
                        }
                    }
                }
                

                if (extraDamage)
                {
                    damageAmount += hasDebuffExtraDamage;
                }

                // Stealth is sampled before the hit and gates every after-effect below.
                bool targetHasStealth = targetCard.HasSpecial("Stealth");


                if (baneDamage)
                {
                    if (myCard.HasSpecial("Bane"))
                    {
                        if (targetCard.HasSpecial("Poisoned"))
                        {
                            // Extra damage is added before doubling: 3 + 2 = 5 becomes 10.
                            damageAmount *= 2;//double damage

                            GameCanvas.BubbleText("x2 damage!", targetCard.centerAnchor.transform.position, 0.5f);
                        }
                    }
                }

                // The hit delay is 0.3·n + 0.6: 0.6 for the first bolt, 0.9 for the second.
                targetCard.Damage(damageAmount, (n * .3f) + 0.6f, mySpecial);

                if (!targetHasStealth)
                {


                    if (healForDamage)
                    {
                        // The heal uses the computed damage, not lastDamageAmount.
                        int healAmount = damageAmount;

                        // Heals the owning card when there is one, otherwise the owning player.
                        if (mySpecial.myCard)
                        {
                            myCard.Heal(healAmount, (n * .3f) + 0.6f, mySpecial, overheal);
                        }
                        else
                        {
                            mySpecial.myPlayer.Heal(healAmount, (n * .3f) + 0.6f, false, overHeal: overheal);
                        }
                    }


                    if (weakenAmount > 0)
                    {
                        // The weaken roll includes weakenMax: weakenAmount 1, weakenMax 3 removes
                        // 1 to 3 attack.
                        int weakenValue = Random.Range(weakenAmount, weakenMax + 1);

                        targetCard.ModAttack(-weakenValue, (n * .3f) + 0f);
                    }


                    if (targetDebuffPrefab)
                    {
                        if (addDebuff)
                        {
                            // The debuff is attached only if the hit actually dealt damage.
                            if (targetCard.lastDamageAmount > 0)
                            {
                                newSpecial = Instantiate(targetDebuffPrefab) as Special;
                                targetCard.AddSpecial(newSpecial);

                                newSpecial.playEffects = mySpecial.playEffects;

                                if (mySpecial.playEffects)
                                {
                                    targetCard.RefreshSpecial(newSpecial, (n * .3f) + 0.5f);
                                }
                            }

                        }
                    }
                }
                // Once any card is hit, later bolts in this call cannot fall through to the
                // player.
                alreadyDamagedPlayerTarget = true;
                // Removing the hit target keeps the bolts on distinct cards.
                validTargets.Remove(validTargets[targetIndex]);
            }
            else if (targetEnemyPlayer && !alreadyDamagedPlayerTarget)
            {
                alreadyDamagedPlayerTarget = true;

                mySpecial.PlayTargetEffects(mySpot, CardSpots.instance.GetOpposingPlayer(mySpot), (n * .3f));

                mySpecial.hadTargets = true;
                // Player indices are flipped: side 0 hits player 1, and any other side hits player
                // 0.
                if (mySpot.player == 0)
                {
                    GamePlayer.instance.DamagePlayer(1, damageAmount, mySpecial);
                }
                else
                {
                    GamePlayer.instance.DamagePlayer(0, damageAmount, mySpecial);
                }

                if (myCard)
                    myCard.lastAttacked = null;
            }
        }
    }

}
#endregion

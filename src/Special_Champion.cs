/*
 * Aura that buffs its own side. OnCardEnteredPlay, also reached through OnSpecialAdded, buffs
 * every valid ally in play, and OnAllyCardEnteredPlay buffs each newcomer. Every buffed card is
 * recorded in buffedCards. OnCardLeftPlay and OnSpecialRemoved subtract the bonuses from the
 * recorded cards, remove the granted special, and clear the list. On leaving play, the special
 * stays if another ally still carries this Special.
 */
using UnityEngine;
using System.Collections.Generic;

#region BUFF ON ENTRY
public class Special_Champion : MonoBehaviour
{

    public int attackBonus = 0;
    public int healthBonus = 0;
    public Special buffSpecialPrefab;
    public bool targetSelf;

    Special mySpecial;

    /// <summary>
    /// Cards that currently hold the bonus. It is the undo list for both removal handlers.
    /// </summary>
    List<Card> buffedCards;

    void Awake()
    {

        mySpecial = GetComponent<Special>();
        buffedCards = new List<Card>();
    }

    public void OnCardEnteredPlay()
    {

        CardSpot mySpot = mySpecial.mySpot;
        List<CardSpot> allySpots = CardSpots.instance.GetSpots(p: mySpot.player, t: CardSpot.types.PLAY);

        for (var i = 0; i < allySpots.Count; i++)
        {
            if (allySpots[i].isFull())
            {
                Card c = allySpots[i].cards[0];

                if (mySpecial.isValidTarget(c))
                {
                    // With targetSelf off, the champion's own card is skipped.
                    if (!targetSelf && c == mySpecial.myCard)
                    {
                        continue;  
                    }

                    // Effects are staggered 0.15s per spot index.
                    mySpecial.PlayTargetEffects(mySpot, allySpots[i], (i * 0.15f));

                    if (attackBonus != 0)
                    {
                        c.ModAttack(attackBonus, 0.5f);
                    }
                    if (healthBonus != 0)
                    {
                        c.ModDefense(healthBonus, 0.5f);
                    }
                    if (buffSpecialPrefab != null)
                    {
                        // The special is not duplicated, but the stat bonus is still applied and
                        // the card is still recorded.
                        if (!c.HasSpecial(buffSpecialPrefab.specialName))
                        {
                            Special newSpecial = Instantiate(buffSpecialPrefab) as Special;
                            c.AddSpecial(newSpecial);
                            c.cardConfigurator.ConfigureStats(null);
                        }
                    }

                    buffedCards.Add(c);
                }
            }
        }

        // The list is not cleared here, so cards recorded earlier also count toward playing the
        // self effect.
        if (buffedCards.Count > 0)
        {
            mySpecial.PlaySelfEffects();
            mySpecial.hadTargets = true;
        }
    }

    public void OnCardLeftPlay()
    {
        // True when any other occupied ally spot holds a card with this Special's name; only
        // checked when a special is granted.
        bool hasSimilarSpecialAlive = false;
        if (buffSpecialPrefab != null)
        {
            List<CardSpot> allySpots = CardSpots.instance.GetAllies(mySpecial.mySpot);

            CardSpot mySpot = mySpecial.mySpot;

            for (var i = 0; i < allySpots.Count; i++)
            {
                CardSpot allySpot = allySpots[i];
                if (allySpot != mySpot && allySpot.isFull() && allySpots[i].cards[0].HasSpecial(mySpecial.specialName))
                {
                    hasSimilarSpecialAlive = true;
                    break;
                }
            }
        }

        for (var i = 0; i < buffedCards.Count; i++)
        {
            Card c = buffedCards[i];
            // Destroyed cards test as false in Unity and are skipped.
            if (c)
            {
                // The negated bonus is applied with no delay; a bonus of 0 changes nothing.
                c.ModAttack(-attackBonus, 0f);
                c.ModDefense(-healthBonus, 0f);
                if (buffSpecialPrefab != null)
                {
                    if (!hasSimilarSpecialAlive)
                    {
                        c.RemoveSpecial(buffSpecialPrefab.specialName, true);
                    }
                }
            }

        }
        buffedCards.Clear();
    }

    /// <summary>
    /// Unlike leaving play, this always removes the granted special, whether or not another
    /// champion remains.
    /// </summary>
    public void OnSpecialRemoved()
    {
        //all cards must stop receiving buff
        for (var i = 0; i < buffedCards.Count; i++)
        {
            Card c = buffedCards[i];
            if (c)
            {
                c.ModAttack(-attackBonus, 0f);
                c.ModDefense(-healthBonus, 0f);
                if (buffSpecialPrefab != null)
                {
                    c.RemoveSpecial(buffSpecialPrefab.specialName, true);
                }
            }
        }
        buffedCards.Clear();
    }

    public void OnSpecialAdded()
    {
        OnCardEnteredPlay();
    }

    /// <summary>
    /// The newcomer gets no self check, unlike the full-board pass above.
    /// </summary>
    public void OnAllyCardEnteredPlay()
    {
       
        CardSpot mySpot = mySpecial.mySpot;

        Card c = GamePlayer.instance.lastCardEntered;

        if (mySpecial.isValidTarget(c))
        {
            mySpecial.PlayTargetEffects(mySpot, c.currentCardSpot, 0f);

            if (attackBonus != 0)
            {
                c.ModAttack(attackBonus, 0.5f);
            }
            if (healthBonus != 0)
            {
                c.ModDefense(healthBonus, 0.5f);
            }
            if (buffSpecialPrefab != null)
            {
                if (!c.HasSpecial(buffSpecialPrefab.specialName))
                {
                    Special newSpecial = Instantiate(buffSpecialPrefab) as Special;
					c.AddSpecial(newSpecial);
                    c.cardConfigurator.ConfigureStats(null);
                }
            }

            buffedCards.Add(c);
        }
    }
}
#endregion

/*
 * When an ally enters play and the Special accepts it as a target, it adds attackBonus and
 * healthBonus with a 0.5s delay and records the card in buffedCards.
 */
using UnityEngine;
using System.Collections.Generic;

#region BUFF ON ENTRY
public class Special_Champion_Hero : MonoBehaviour
{

    public int attackBonus = 0;
    public int healthBonus = 0;

    Special mySpecial;

    List<Card> buffedCards;

    void Awake()
    {

        mySpecial = GetComponent<Special>();
        buffedCards = new List<Card>();
    }

    public void OnAllyCardEnteredPlay()
    {
        CardSpot mySpot = mySpecial.mySpot;

        Card c = GamePlayer.instance.lastCardEntered;

        if (mySpecial.isValidTarget(c))
        {
            mySpecial.PlayTargetEffects(mySpot, c.currentCardSpot, 0f);

            // A bonus of 0 is skipped entirely.
            if (attackBonus != 0)
            {
                c.ModAttack(attackBonus, 0.5f);
            }
            if (healthBonus != 0)
            {
                c.ModDefense(healthBonus, 0.5f);
            }

            buffedCards.Add(c);
        }
    }
}
#endregion

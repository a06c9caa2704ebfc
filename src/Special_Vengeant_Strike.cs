/*
 * Deals a random damageMin to damageMax (inclusive) to the first occupied opposing play spot,
 * searching from the last index down. It strikes twice when its owner is at half strength or less.
 * For a card owner this compares defense with maxDefense; with no card, the player's health with
 * maxHealth. With no enemy card found and targetEnemyHero set, the damage goes to the opposing
 * player. A card whose attack is zero or less does nothing and clears lastAttacked.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Vengeant_Strike : MonoBehaviour
{
  private Special mySpecial;
  private Card myCard;
  private Player myPlayer;

  public bool targetEnemyHero = false;
  public int damageMin = 1;
  public int damageMax = 2;

  public void ProcessSpecial()
  {
    int repeatCount = 1;

    if(mySpecial == null)
    {
      mySpecial = GetComponent<Special>();
      myCard = mySpecial.myCard;
    }
    CardSpot mySpot = mySpecial.mySpot;

    if(myCard == null)
    {
      myPlayer = mySpecial.myPlayer;
      // Integer division: maxHealth 25 gives 12, so the double strike needs health 12 or less.
      if(myPlayer.health <= myPlayer.maxHealth / 2)
      {
        repeatCount = 2;
      }
    }
    else if(myCard.cardData.defense <= myCard.cardData.maxDefense / 2)
    {
      repeatCount = 2;
    }

    if(myCard && myCard.cardData.attack <= 0)
    {
      myCard.lastAttacked = null;
      return;
    }

    List<CardSpot> targetSpots;
    if(mySpot.player == 0)
    {
      targetSpots = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
    }
    else
    {
      targetSpots = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
    }

    // Each pass searches the spots again. The second pass delays its effects and damage 0.3 s more
    // than the first.
    for(int j = 0; j < repeatCount; j++)
    {
      Card target = null;
      int i;
      for(i = targetSpots.Count - 1; i >= 0; i--)
      {
        if(targetSpots[i].isFull())
        {
          target = targetSpots[i].cards[0];
          break;
        }
      }

      // Random.Range with ints excludes the maximum, hence the +1.
      int damageAmt = Random.Range(damageMin, damageMax + 1);

      if(target != null)
      {
        mySpecial.PlaySelfEffects();
        mySpecial.PlayTargetEffects(mySpot, target.currentCardSpot, j*0.3f);
        mySpecial.hadTargets = true;
        target.Damage(damageAmt, 0.6f + j*0.3f, mySpecial);
      }
      else
      {
        if(targetEnemyHero)
        {
          mySpecial.PlaySelfEffects();
          mySpecial.PlayTargetEffects(mySpot, CardSpots.instance.GetOpposingPlayer(mySpot), 0f);
          mySpecial.hadTargets = true;

          if(mySpot.player == 0)
          {
            GamePlayer.instance.DamagePlayer(1, damageAmt, mySpecial);
          }
          else
          {
            GamePlayer.instance.DamagePlayer(0, damageAmt, mySpecial);
          }
          if(mySpecial.myCard)
          {
            mySpecial.myCard.lastAttacked = null;
          }
        }
      }
    }
  }


}

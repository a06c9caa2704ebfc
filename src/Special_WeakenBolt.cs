/*
 * Hits up to numTargets distinct valid targets, choosing randomly among cards with attack above
 * zero before any others. Unless the target has Stealth, each hit lowers attack by a roll from
 * weakenAmount to weakenMax; damage from minDamage to maxDamage is dealt either way. The caster
 * heals drainHealthBuff when the weakened target had attack. Every pass that finds no card hits
 * the opposing player when targetEnemyPlayer is set, so spare passes each strike the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_WeakenBolt : MonoBehaviour
{
  private Special mySpecial;

  public int drainHealthBuff = 0;
  public int minDamage = 1;
  public int maxDamage = 1;
  public int weakenAmount = 1;
  public int weakenMax = 1;
  public int numTargets = 1;

  public bool targetEnemyPlayer = true;

  private void Awake()
  {
    mySpecial = GetComponent<Special>();
  }

  public void ProcessSpecial()
  {
    if(mySpecial == null)
    {
      mySpecial = GetComponent<Special>();
    }
    CardSpot mySpot = mySpecial.mySpot;

    List<Card> targets = mySpecial.GetValidTargets();
    List<Card> attackCards = new List<Card>();
    //first we find the ones with attack, to weaken
    for(int k = 0; k < targets.Count; k++)
    {
      if(targets[k].cardData.attack > 0)
        attackCards.Add(targets[k]);
    }
    //then, remove them from normal targeting so we don't get double
    for(int l = 0; l < attackCards.Count; l++)
    {
      // Splitting the lists, then removing each pick from its own list, keeps a card from being
      // chosen twice.
      targets.Remove(attackCards[l]);
    }

    for(int i = 0; i < numTargets; i++)
    {
      Card target = null;
      // The weaken roll is made each pass, even when no target is found.
      int curWeakenAmt = Random.Range(weakenAmount, weakenMax + 1);

      if(attackCards.Count > 0)
      {
        // With numTargets 3, two attackers and one other card, both attackers are picked first,
        // then the other.
        target = attackCards[Random.Range(0, attackCards.Count)];
        attackCards.Remove(target);
      }
      else if(targets.Count > 0)
      {
        target = targets[Random.Range(0, targets.Count)];
        targets.Remove(target);
      }

      if(target)
      {
        mySpecial.hadTargets = true;
        mySpecial.PlayTargetEffects(mySpot, target.currentCardSpot);
        if(!target.HasSpecial("Stealth"))
        {
          if(target.cardData.attack > 0 && drainHealthBuff > 0)
            mySpecial.myCard.Heal(drainHealthBuff, 0.5f, mySpecial);
          target.ModAttack(-curWeakenAmt, 0.25f);
        }
        target.Damage(Random.Range(minDamage, maxDamage+1), 0.6f, mySpecial);
      }
      else
      {
        if(targetEnemyPlayer)
        {
          mySpecial.PlayTargetEffects(mySpot, CardSpots.instance.GetOpposingPlayer(mySpot));
          mySpecial.hadTargets = true;

          if(mySpot.player == 0)
          {
            GamePlayer.instance.DamagePlayer(1, Random.Range(minDamage, maxDamage+1), mySpecial);
          }
          else
          {
            GamePlayer.instance.DamagePlayer(0, Random.Range(minDamage, maxDamage+1), mySpecial);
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

/*
 * Gives its card attackBonus and healthBonus for each other card tagged targetTag in its side's
 * play spots. On entering play, or when the special is added, it counts the current packmates.
 * After that it adds or removes one bonus as tagged allies enter or leave. OnSpecialRemoved
 * subtracts the bonus for every packmate still in play. No count is stored, so the totals only
 * balance while these calls stay paired.
 */
using UnityEngine;

public class Special_Wolfpack : MonoBehaviour
{
  private Special mySpecial;

  public string targetTag = "wolf";
  public int attackBonus = 0;
  public int healthBonus = 0;

  private void Awake()
  {
    mySpecial = GetComponent<Special>();
  }

  public void OnCardEnteredPlay()
  {
    CardSpot mySpot = mySpecial.mySpot;
    System.Collections.Generic.List<CardSpot> targetSpots = CardSpots.instance.GetSpots(mySpot.player, CardSpot.types.PLAY);
    int health = 0;
    int attack = 0;
    for(int i = 0; i < targetSpots.Count; i++)
    {
      if(targetSpots[i].isFull())
      {
        Card target = targetSpots[i].cards[0];
        if(target != mySpecial.myCard && target.cardData.HasTag(targetTag))
        {
          health += healthBonus;
          attack += attackBonus;
        }
      }
    }
    // With no packmates, no effects play and hadTargets stays unset.
    if(health > 0 || attack > 0)
    {
      mySpecial.PlaySelfEffects();
      Card myCard = mySpecial.myCard;
      if(attack > 0)
        myCard.ModAttack(attack);
      if(health > 0)
        myCard.ModDefense(health);

      mySpecial.hadTargets = true;
    }
  }

  public void OnAllyCardEnteredPlay()
  {
    Card targetCard = GamePlayer.instance.lastCardEntered;
    Card myCard = mySpecial.myCard;
    if(targetCard != myCard && targetCard.cardData.HasTag(targetTag))
    {
      mySpecial.PlaySelfEffects();
      if(attackBonus > 0)
        myCard.ModAttack(attackBonus, 0.5f);
      if(healthBonus > 0)
        myCard.ModDefense(healthBonus, 0.5f);
    }
  }

  public void OnAllyCardLeftPlay()
  {
    Card targetCard = GamePlayer.instance.lastCardLeft;
    Card myCard = mySpecial.myCard;
    if(targetCard != myCard && targetCard.cardData.HasTag(targetTag))
    {
      if(attackBonus > 0)
        myCard.ModAttack(-attackBonus, 0.5f);
      if(healthBonus > 0)
        myCard.ModDefense(-healthBonus, 0.5f);
      // Stats are reconfigured only on this removal path, not when bonuses are added.
      myCard.cardConfigurator.ConfigureStats();
    }
  }

  public void OnSpecialAdded()
  {
    OnCardEnteredPlay();
  }

  public void OnSpecialRemoved()
  {
    CardSpot mySpot = mySpecial.mySpot;
    Card myCard = mySpecial.myCard;
    System.Collections.Generic.List<CardSpot> targetSpots = CardSpots.instance.GetSpots(mySpot.player, CardSpot.types.PLAY);
    int health = 0;
    int attack = 0;
    for(int i = 0; i < targetSpots.Count; i++)
    {
      if(targetSpots[i].isFull())
      {
        Card target = targetSpots[i].cards[0];
        if(target != myCard && target.cardData.HasTag(targetTag))
        {
          health -= healthBonus;
          attack -= attackBonus;
        }
      }
    }
    // Both modifiers are applied here even if one of them is zero.
    if(health < 0 || attack < 0)
    {
      myCard.ModAttack(attack);
      myCard.ModDefense(health);
    }
  }

}

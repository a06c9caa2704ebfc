/*
 * After an attack that dealt damage, lowers the attacked card's attack by weakenAmount after 0.5
 * s.
 */
using UnityEngine;

public class Special_Weaken : MonoBehaviour
{
  public int weakenAmount = 1;

  private CardSpot mySpot;
  private Special mySpecial;

  public void OnAttack()
  {
    mySpecial = GetComponent<Special>();
    Card myCard = mySpecial.myCard;

    Card target = myCard.lastAttacked;
    mySpot = myCard.currentCardSpot;
    // A hit fully absorbed to zero damage does not weaken.
    if(target && target.lastDamageAmount > 0)
    {
      mySpecial.hadTargets = true;
      mySpecial.PlayTargetEffects(mySpot, target.currentCardSpot);
      target.ModAttack(-weakenAmount, 0.5f);
    }
  }
}

/*
 * Damages up to numTargets distinct random valid targets. Each takes a roll from damageMin to
 * damageMax plus the shared Special_StaticField.zapBonusDamage. Each target is removed once hit,
 * so passes beyond the number of targets do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Special_Zap : MonoBehaviour
{
  private Special mySpecial;

  public int damageMin = 1;
  public int damageMax = 2;
  public int numTargets = 1;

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
    for(int i = 0; i < numTargets; i++)
    {
      if(targets.Count > 0)
      {
        mySpecial.hadTargets = true;
        int random = Random.Range(0, targets.Count);

        mySpecial.PlayTargetEffects(mySpot, targets[random].currentCardSpot);

        int damage = Random.Range(damageMin, damageMax + 1);

        // A roll of 2 with a bonus of 1 deals 3.
        damage = damage + Special_StaticField.zapBonusDamage;

        targets[random].Damage(damage, 0.6f, mySpecial);
        targets.Remove(targets[random]);
      }
    }
  }

}

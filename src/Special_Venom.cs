/*
 * After an attack that dealt damage, adds one copy of the debuff prefab to the attacked card. This
 * is skipped if the card already has a special of that name or is a Wall or Machine. The new
 * special inherits the effects flag, and the refresh plays only when effects are on.
 */
using UnityEngine;

public class Special_Venom : MonoBehaviour
{
  public Special targetDebuffPrefab;
  private Special newSpecial;
  private Special mySpecial;

  public void OnAttack()
  {
    Card myCard = GetComponentInParent<Card>();
    mySpecial = GetComponent<Special>();
    Card target = myCard.lastAttacked;
    if(target && target.lastDamageAmount > 0 && !target.HasSpecial(targetDebuffPrefab.specialName) && !target.HasSpecial("Wall") && !target.HasSpecial("Machine"))
    {
      mySpecial.hadTargets = true;
      mySpecial.PlayTargetEffects(myCard.currentCardSpot, target.currentCardSpot);
      newSpecial = Instantiate(targetDebuffPrefab);
      target.AddSpecial(newSpecial);
      newSpecial.playEffects = mySpecial.playEffects;
      if(mySpecial.playEffects)
        target.RefreshSpecial(newSpecial, 0.5f);
    }
  }

}

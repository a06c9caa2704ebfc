/*
 * Each run of ProcessSpecial deals damageAmount to its own card with no delay. When effects are
 * enabled it also spawns a flare on the card's centre. The self effects play only on the first
 * run, tracked by effectActivated.
 */
using UnityEngine;

public class Special_Wounded : MonoBehaviour
{
  public EffectGroup woundedFlarePrefab;

  public int damageAmount = 1;

  private Card myCard;
  private bool effectActivated;

  private void ProcessSpecial()
  {
    ShowEffects();
    if(myCard == null)
    {
      myCard = GetComponentInParent<Card>();
    }

    if(GetComponent<Special>().playEffects)
    {
      EffectGroup flare = Instantiate(woundedFlarePrefab);
      flare.transform.SetParent(myCard.centerAnchor.transform, false);
    }

    myCard.Damage(damageAmount, 0f, GetComponent<Special>());
  }

  private void ShowEffects()
  {
    if( !effectActivated )
    {
      effectActivated = true;
      GetComponent<Special>().PlaySelfEffects();
    }
  }


}

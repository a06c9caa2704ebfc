/*
 * Reduces ranged, non-magic damage to its owner by a roll from minDamageReduction to
 * maxDamageReduction, lowering lastDamageAmount and clamping at zero. The owner is its card or,
 * failing that, a Player found in the parent tree, else Player.instance; it is looked up on the
 * first call and cached. An attacker with Pierce skips the reduction and instead triggers a
 * "Pierce!" text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_WindShield : MonoBehaviour
{
  private Special mySpecial;
  private Card myCard;
  private Player myPlayer;

  public int minDamageReduction = 1;
  public int maxDamageReduction = 2;

  private void OnDamaged()
  {
    if(mySpecial == null)
    {
      mySpecial = GetComponent<Special>();
      myCard = mySpecial.myCard;//can't put this in on card entered play, because it's not set yet there
      if(myCard == null)
      {
        myPlayer = (Player)MyUtils.GetComponentInParentTree("Player", gameObject);
        if(myPlayer == null)
        {
          myPlayer = Player.instance;
        }
      }
    }

    if(myCard)
    {
      if( !myCard.lastDamagedBy.ranged )
        return;
      if( myCard.lastDamagedBy.magic )
        return;//return if damage is melee or magic

      Card attackCard = myCard.lastDamagedBy.myCard;
      if(attackCard && attackCard.HasSpecial("Pierce"))
      {
        StartCoroutine(Bubble());
      }
      else
      {
        // A 3-damage hit with a roll of 2 leaves 1; a roll above the damage clamps to 0.
        myCard.lastDamageAmount -= Random.Range(minDamageReduction, maxDamageReduction+1);
        if(myCard.lastDamageAmount < 0)
          myCard.lastDamageAmount = 0;
        mySpecial.PlaySelfEffects();
      }
    }
    else
    {
      if(myPlayer.lastDamagedBy == null)
        return;

      if( !myPlayer.lastDamagedBy.ranged )
        return;
      if( myPlayer.lastDamagedBy.magic )
        return;//return if damage is melee or magic

      CardData attackCard = myPlayer.lastDamagedBy.GetComponentInParent<CardData>();
      if(attackCard && attackCard.HasSpecial("Pierce"))
      {
        StartCoroutine(Bubble());
      }
      else
      {
        myPlayer.lastDamageAmount -= Random.Range(minDamageReduction, maxDamageReduction+1);
        if(myPlayer.lastDamageAmount < 0)
          myPlayer.lastDamageAmount = 0;
        mySpecial.PlaySelfEffects();
      }
    }
  }

  /// <summary>
  /// The text appears only for a card owner after half a second; for a player owner the Pierce path
  /// shows nothing.
  /// </summary>
  private IEnumerator Bubble()
  {
    yield return new WaitForSeconds(0.5f);
    if(myCard)
    {
      GameObject bubbleText = Factory.MakeText("Pierce!");
      bubbleText.transform.position = myCard.centerAnchor.transform.position;
    }

  }

}

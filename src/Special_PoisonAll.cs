/*
 * Gives a poison debuff to each occupied enemy PLAY spot whose card lacks that debuff and does not
 * have Poison Immunity. It finds its own card by walking up the object tree and targets the side
 * opposite that card's spot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_PoisonAll : MonoBehaviour {
    Special mySpecial;
    Special newSpecial;
    public Special targetDebuffPrefab;

    void Awake () {
        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial () {
        // The source card's spot, not mySpecial.mySpot, decides which side is the enemy.
        Card myCard = (Card)MyUtils.GetComponentInParentTree("Card", gameObject);
        CardSpot checkSpot = myCard.currentCardSpot;
        List<CardSpot> validTargets;

        if (checkSpot.player == 0)
        {
            validTargets = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
        } else {
            validTargets = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
        }
        for (int i = 0; i < validTargets.Count; i++)
        {
            if (validTargets[i].isFull())
            {
                Card cardToPoison = validTargets[i].cards[0];
                CardSpot targetSpot = validTargets[i];
                if (!cardToPoison.HasSpecial(targetDebuffPrefab.specialName) && !cardToPoison.HasSpecial("Poison Immunity"))
                {
                    mySpecial.hadTargets = true;
                    mySpecial.PlayTargetEffects(myCard.currentCardSpot, targetSpot, 0f);
                    MyUtils.Log("noxious playing target effects on card " + targetSpot);
                    newSpecial = Instantiate(targetDebuffPrefab);
                    cardToPoison.AddSpecial(newSpecial);
                    // Each copy takes this special's playEffects flag, and its visual refresh runs
                    // only when that flag is set.
                    newSpecial.playEffects = mySpecial.playEffects;
                    if (mySpecial.playEffects)
                    {
                        cardToPoison.RefreshSpecial(newSpecial, 0.5f);
                    }
                }
            }
        }
    }
}

/*
 * Confuses one enemy card, either a random valid target or the card in the opposing spot. Each
 * occupied neighbor of that card then takes damage equal to the confused card's attack. With
 * randomTarget, a target with Stealth takes 1 damage and is not confused. Bolt and confuse effects
 * play from this card to the target.
 */
using UnityEngine;
using System.Collections.Generic;

#region Confuse

public class Special_Confuse : MonoBehaviour
{

    Special mySpecial;

    public EffectGroup confuseEffectPrefab;
    public EffectGroup boltEffectPrefab;
    public bool randomTarget;

    public float confuseEffectDelay = 0f;

    CardSpot mySpot;
    Card myCard;

    void Awake()
    {

        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial()
    {
        myCard = mySpecial.myCard;
        // The spot comes from the card's current position, and Confuse uses it as the effect
        // origin.
        mySpot = myCard.currentCardSpot;

        if (randomTarget)
        {
            List<Card> validTargets = mySpecial.GetValidTargets();

            if (validTargets.Count > 0)
            {
                int targetIndex = Random.Range(0, validTargets.Count);
                Card targetCard = validTargets[targetIndex];

                if (targetCard.HasSpecial("Stealth"))
                {
                    targetCard.Damage(1, .5f, mySpecial);
                }
                else
                {
                    Confuse(targetCard);
                }
            }
        }
        else
        {
            // The opposing-card path has no Stealth check.
            CardSpot oppSpot = CardSpots.instance.GetOpposing(mySpot);

            if (oppSpot.isFull())
            {
                Confuse(oppSpot.cards[0]);
            }
        }
    }

    void Confuse(Card targetCard)
    {
        mySpecial.hadTargets = true;

        CardSpot targetCardSpot = targetCard.currentCardSpot;

        mySpecial.PlayOtherEffect(boltEffectPrefab, mySpot, targetCardSpot, 0f);
        mySpecial.PlayOtherEffect(confuseEffectPrefab, mySpot, targetCardSpot, confuseEffectDelay);

        // With 0 or negative attack no neighbor is hurt, but hadTargets is set and the effects
        // still play.
        int damage = targetCard.cardData.attack;

        if (damage > 0)
        {
            List<CardSpot> neighbors = CardSpots.instance.GetNeighbors(targetCardSpot);
            for (var i = 0; i < neighbors.Count; i++)
            {
                if (neighbors[i].isFull())
                {
                    // Effects run from the confused card to each neighbor, since that card is the
                    // source of the hits.
                    mySpecial.PlayTargetEffects(targetCardSpot, neighbors[i], confuseEffectDelay);
                    // Every neighbor is hit with the same 1.4s delay.
                    neighbors[i].cards[0].Damage(damage, 1.4f, mySpecial);
                }
            }
        }

    }
}
#endregion

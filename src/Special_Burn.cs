/*
 * Burns one random occupied enemy play spot for a random amount. It then attaches
 * targetDebuffPrefab unless the target already has it, carries Fireproof, or took no damage. The
 * prefab is dereferenced without a null check, so it must be assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region BURN
public class Special_Burn : MonoBehaviour
{
    Special mySpecial;

    public int minDamage = 1;
    public int maxDamage = 1;

    public Special targetDebuffPrefab;
    Special newSpecial;

    void Awake()
    {

        mySpecial = GetComponent<Special>();



    }

    public void ProcessSpecial()
    {
        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot mySpot = mySpecial.mySpot;

        List<CardSpot> oppSpots;

        // Targets come from the side opposite the burning card.
        if (mySpot.player == 0)
        {
            oppSpots = CardSpots.instance.GetSpots(p: 1, t: CardSpot.types.PLAY);
        }
        else
        {
            oppSpots = CardSpots.instance.GetSpots(p: 0, t: CardSpot.types.PLAY);
        }

        List<CardSpot> validSpots = new List<CardSpot>();

        for (var i = 0; i < oppSpots.Count; i++)
        {
            if (oppSpots[i].isFull())
            {
                validSpots.Add(oppSpots[i]);
            }
        }

        if (validSpots.Count > 0)
        {
            // Random is qualified because the System import makes the bare name ambiguous.
            int targetIndex = UnityEngine.Random.Range(0, validSpots.Count);

            mySpecial.hadTargets = true;
            mySpecial.PlayTargetEffects(mySpot, validSpots[targetIndex], 0f);

            Card targetCard = validSpots[targetIndex].cards[0];
            // The inclusive roll means min 1, max 3 deals 1, 2 or 3.
            targetCard.Damage(UnityEngine.Random.Range(minDamage, maxDamage + 1), .6f, mySpecial);

            // lastDamageAmount reflects the Damage call just above, so an absorbed hit applies no
            // debuff.
            if (!targetCard.HasSpecial(targetDebuffPrefab.specialName) && !targetCard.HasSpecial("Fireproof") && targetCard.lastDamageAmount > 0)
            {
                newSpecial = Instantiate(targetDebuffPrefab) as Special;
                targetCard.AddSpecial(newSpecial);

                newSpecial.playEffects = mySpecial.playEffects;

                if (mySpecial.playEffects)
                {
                    targetCard.RefreshSpecial(newSpecial, .5f);
                }
            }
        }
    }
}
#endregion

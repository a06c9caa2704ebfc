/*
 * Reacts when the owning card takes positive damage from the special named "Attack". It attaches a
 * debuff prefab to the card in the opposing spot unless that card carries a protection special or
 * already has the debuff. The owning card and Special are looked up in Start.
 */
using UnityEngine;

#region Corrosive Aura
public class Special_Corrosive_Aura : MonoBehaviour
{
    public Special targetDebuffPrefab;
    public Special[] protectionSpecials;

    Special newSpecial;

    Special mySpecial;
    Card myCard;

    void Start()
    {
        mySpecial = GetComponent<Special>();
        myCard = GetComponentInParent<Card>();
    }

    void OnDamaged()
    {
        // Damage from any special not named "Attack" is ignored.
        if (myCard && myCard.lastDamagedBy && myCard.lastDamagedBy.specialName == "Attack")
        {
            CardSpot oppSpot = CardSpots.instance.GetOpposing(myCard.currentCardSpot);

            if (oppSpot && oppSpot.isFull())
            {
                Card targetCard = oppSpot.cards[0];

                // A hit that dealt 0 applies no debuff.
                if (myCard.lastDamageAmount > 0)
                {
                    bool addDebuff = true;
                    for (var i = 0; i < protectionSpecials.Length; i++)
                    {
                        if (targetCard.HasSpecial(protectionSpecials[i].specialName))
                        {
                            addDebuff = false;
                            break;
                        }
                    }

                    // The effect plays only when the debuff is actually added.
                    if (addDebuff && !targetCard.HasSpecial(targetDebuffPrefab.specialName))
                    {
                        mySpecial.PlayTargetEffects(myCard.currentCardSpot, oppSpot, 0f);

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
    }
}
#endregion

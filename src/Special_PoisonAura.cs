/*
 * When its card takes damage from a special named "Attack", it poisons the card in the opposing
 * spot. That card must not already be poisoned, must not be a Wall or Machine, and the hit must
 * have dealt damage.
 */
using UnityEngine;

public class Special_PoisonAura : MonoBehaviour {
    public Special targetDebuffPrefab;
    Special newSpecial;
    Special mySpecial;
    Card myCard;

    void Start () {
        mySpecial = GetComponent<Special>();
        myCard = GetComponentInParent<Card>();
    }

    void OnDamaged()
    {
        // Only the special named "Attack" triggers the aura, so other damage sources are ignored.
        if (myCard.lastDamagedBy.specialName == "Attack")
        {
            CardSpot oppSpot = CardSpots.instance.GetOpposing(myCard.currentCardSpot);
            if (oppSpot.isFull())
            {
                Card target = oppSpot.cards[0];
                // The condition uses this card's damage taken, not damage dealt to the opponent.
                if (myCard.lastDamageAmount > 0 && !target.HasSpecial(targetDebuffPrefab.specialName) && !target.HasSpecial("Wall") && !target.HasSpecial("Machine"))
                {
                    mySpecial.PlayTargetEffects(myCard.currentCardSpot, oppSpot, 0f);
                    newSpecial = Instantiate(targetDebuffPrefab);
                    target.AddSpecial(newSpecial);
                    newSpecial.playEffects = mySpecial.playEffects;
                    if (mySpecial.playEffects)
                    {
                        target.RefreshSpecial(newSpecial, 0.5f);
                    }
                }
            }
        }
    }
}

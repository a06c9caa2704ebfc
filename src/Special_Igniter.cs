/*
 * On attack, adds a copy of targetDebuffPrefab to the last card attacked, if the hit did damage.
 * The target must not already have that debuff and must not be Fireproof.
 */
using UnityEngine;

public class Special_Igniter : MonoBehaviour {
    public Special targetDebuffPrefab;
    Special newSpecial;
    Special mySpecial;
    public void OnAttack()
    {
        Card myCard = GetComponentInParent<Card>();
        mySpecial = GetComponent<Special>();
        Card target = myCard.lastAttacked;
        // The null check covers attacks that did not hit a card.
        if (target && target.lastDamageAmount > 0 && !target.HasSpecial(targetDebuffPrefab.specialName) && !target.HasSpecial("Fireproof"))
        {
            mySpecial.PlayTargetEffects(myCard.currentCardSpot, target.currentCardSpot, 0f);
            newSpecial = Instantiate(targetDebuffPrefab);
            target.AddSpecial(newSpecial);
            // The copy inherits this special's playEffects flag, and only then is it refreshed
            // with visuals.
            newSpecial.playEffects = mySpecial.playEffects;
            if (mySpecial.playEffects)
            {
                target.RefreshSpecial(newSpecial, 0.5f);
            }
        }
    }
}

/*
 * On attack, paralyzes the last card attacked if the hit did damage and the target is not a Wall
 * or Machine. The paralysis debuff is added only if it is not already present.
 */
using UnityEngine;

public class Special_Paralyze : MonoBehaviour {
    public Special targetDebuffPrefab;
    Special newSpecial;
    Special mySpecial;

    public void OnAttack()
    {
        Card myCard = GetComponentInParent<Card>();
        mySpecial = GetComponent<Special>();
        Card target = myCard.lastAttacked;
        if (target && target.lastDamageAmount > 0 && !target.HasSpecial("Wall") && !target.HasSpecial("Machine"))
        {
            // hadTargets is set even when the target is already paralyzed and nothing new is
            // added.
            mySpecial.hadTargets = true;
            if (!target.HasSpecial(targetDebuffPrefab.specialName))
            {
                mySpecial.PlayTargetEffects(myCard.currentCardSpot, target.currentCardSpot, 0f);
                newSpecial = Instantiate(targetDebuffPrefab);
                target.AddSpecial(newSpecial);
                newSpecial.playEffects = mySpecial.playEffects;
                if (mySpecial.playEffects)
                {
                    target.RefreshSpecial(newSpecial, 0.3f);
                }
            }
        }
    }
}

/*
 * Deals damageAmount to its host card each time it is processed. The self effect plays on the
 * first call only, and a flare is shown each turn when playEffects is set.
 */
using UnityEngine;

public class Special_Poisoned : MonoBehaviour {
    public EffectGroup poisonedFlarePrefab;
    public int damageAmount = 1;
    Card myCard;
    bool effectActivated = false;

    void ProcessSpecial()
    {
        ShowEffects();
        if (myCard == null)
        {
            myCard = GetComponentInParent<Card>();
        }
        if (GetComponent<Special>().playEffects)
        {
            EffectGroup poisonedFlare = Instantiate(poisonedFlarePrefab);
            poisonedFlare.transform.SetParent(myCard.centerAnchor.transform, false);
        }
        // The damage is immediate (delay 0) and credits this special, so OnDamaged handlers see it
        // as the damage source.
        myCard.Damage(damageAmount, 0f, GetComponent<Special>());
    }

    void ShowEffects ()
    {
        if (!effectActivated)
        {
            effectActivated = true;
            Special mySpecial = GetComponent<Special>();
            mySpecial.PlaySelfEffects();
        }
    }
}

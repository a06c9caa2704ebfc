/*
 * Damage-over-time effect: each ProcessSpecial deals damageAmount to the owning card at once. Self
 * effects play only once. When effects are enabled, a flare is spawned under the card's center
 * anchor, and the last referenced flare is destroyed along with this component.
 */
using UnityEngine;

#region BURNING
public class Special_Burning : MonoBehaviour
{
    public EffectGroup burningFlarePrefab;

    public int damageAmount = 1;
    Card myCard;

    Special mySpecial;
    EffectGroup flare;
    bool effectActivated;

    void Start()
    {
        mySpecial = GetComponent<Special>();
        myCard = mySpecial.myCard;
    }

    void ProcessSpecial()
    {
        ShowEffects();

        // The card cached in Start may be null, so it falls back to the parent Card.
        if (myCard == null)
        {
            myCard = GetComponentInParent<Card>();
        }
        
        if (GetComponent<Special>().playEffects)
        {
            flare = Instantiate(burningFlarePrefab) as EffectGroup;
            flare.transform.SetParent(myCard.centerAnchor.transform, false);
        }
        myCard.Damage(damageAmount, 0f, GetComponent<Special>());

    }

    /// <summary>
    /// effectActivated limits PlaySelfEffects to once per component.
    /// </summary>
    void ShowEffects()
    {
        if (!effectActivated)
        {
            effectActivated = true;
            GetComponent<Special>().PlaySelfEffects();
        }
    }

    void OnDestroy()
    {
        if (flare)
            Destroy(flare.gameObject);
    } 
}
#endregion

/*
 * Each ProcessSpecial silently strips the first corrodable special from the owning card's specials
 * and, if one was found, refreshes the card after 0.5s. Removing this special stops its effects.
 */
using UnityEngine;

#region Corroded
public class Special_Corroded : MonoBehaviour
{
    Card myCard;
    bool effectActivated;

    void ProcessSpecial()
    {
        if (myCard == null)
        {
            myCard = GetComponentInParent<Card>();
        }

        bool foundCorrodable = false;
        var specials = myCard.cardData.specials;
        // The break after the first match removes only one special per call and stops iteration
        // right after the list is modified.
        for (var i = 0; i < specials.Count; i++)
        {
            if (specials[i].corrodable)
            {
                myCard.RemoveSpecial(specials[i], false);//silent remove
                foundCorrodable = true;
                break;
            }
        }

        if (foundCorrodable)
        {
            myCard.RefreshIn(.5f);
        }
    }

    public void OnSpecialRemoved()
    {
        GetComponent<Special>().StopEffects();
    }

    /// <summary>
    /// Plays the self effects only once per component.
    /// </summary>
    void ShowEffects()
    {
        if (!effectActivated)
        {
            effectActivated = true;
            GetComponent<Special>().PlaySelfEffects();
        }
    }
}
#endregion

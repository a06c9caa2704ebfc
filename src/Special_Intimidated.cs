/*
 * Lowers the host card's attack while the special is attached and gives back exactly what was
 * taken when it is removed. effectApplied guards both directions so neither can run twice in a
 * row. A separate flag makes the self effect play only once.
 */
using UnityEngine;

public class Special_Intimidated : MonoBehaviour {
    /// <summary>
    /// Tracks whether the visual has played; it is separate from effectApplied, which tracks the
    /// stat change.
    /// </summary>
    bool effectActivated = false;
    Special mySpecial;
    public int attackLoss = 2;
    bool effectApplied = false;
    int appliedLoss = 0;

    void Awake()
    {
        mySpecial = GetComponent<Special>();
    }

    private void OnSpecialAdded()
    {
        ShowEffects();
        if (!effectApplied)
        {
            CardData myCardData = mySpecial.myCard.cardData;
            // The clamp to zero is recorded in appliedLoss, so the later restore returns only what
            // was actually taken, e.g. 1 becomes 0 and is restored to 1.
            int attackBefore = myCardData.attack;
            myCardData.attack -= attackLoss;
            if (myCardData.attack < 0)
            {
                myCardData.attack = 0;
            }
            appliedLoss = attackBefore - myCardData.attack;
            mySpecial.myCard.cardConfigurator.ConfigureStats();
            effectApplied = true;
        }
    }

    private void OnSpecialRemoved()
    {
        if (effectApplied)
        {
            CardData myCardData = mySpecial.myCard.cardData;
            // Only the stored amount is returned, so a clamped loss cannot raise attack above its
            // earlier value.
            myCardData.attack += appliedLoss;
            if (myCardData.attack < 0)
            {
                myCardData.attack = 0;
            }
            mySpecial.myCard.cardConfigurator.ConfigureStats();
            effectApplied = false;
        }
    }

    void ShowEffects()
    {
        if (!effectActivated)
        {
            effectActivated = true;
            Special mySpecial = GetComponent<Special>();
            mySpecial.PlaySelfEffects();
        }
    }
}

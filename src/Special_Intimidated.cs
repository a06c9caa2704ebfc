using UnityEngine;

/// <summary>
/// Lowers attack by attackLoss while present; effectApplied keeps the add and the restore to one
/// each.
/// </summary>
public class Special_Intimidated : MonoBehaviour {
    bool effectActivated = false;
    Special mySpecial;
    public int attackLoss = 2;
    bool effectApplied = false;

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
            // A clamp to zero can make the later restore raise attack above where it started, e.g.
            // 1 becomes 0 and is restored to 2.
            myCardData.attack -= attackLoss;
            if (myCardData.attack < 0)
            {
                myCardData.attack = 0;
            }
            mySpecial.myCard.cardConfigurator.ConfigureStats();
            effectApplied = true;
        }
    }

    private void OnSpecialRemoved()
    {
        if (effectApplied)
        {
            CardData myCardData = mySpecial.myCard.cardData;
            myCardData.attack += attackLoss;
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

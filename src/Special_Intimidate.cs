/*
 * Keeps at most one intimidate debuff on the card in the opposing spot. Before the opponent
 * processes its turn, it debuffs the opposing card, skipping dragons. On its own ProcessSpecial
 * call, or when its card leaves play, it removes the debuff it placed. intimidatedCard and debuff
 * record the current victim so each new application first undoes the previous one.
 */
using UnityEngine;

public class Special_Intimidate : MonoBehaviour {
    Special mySpecial;
    public Special intimidatePrefab;
    Special debuff;
    public Special[] protectionSpecials;
    public Card intimidatedCard;

    /// <summary>
    /// When true, DRAGON-class opponents are never intimidated.
    /// </summary>
    bool ignoreDragons = true;

    void Awake()
    {
        mySpecial = GetComponent<Special>();
    }

    void ProcessSpecial()
    {
        // The debuff lasts from the opponent's turn until this special is processed, when it is
        // removed and the stats are redrawn.
        if (intimidatedCard && debuff)
        {
            intimidatedCard.RemoveSpecial(debuff, true);
            intimidatedCard.cardConfigurator.ConfigureStats();
        }
        intimidatedCard = null;
        debuff = null;
    }

    void PreOpponentProcessTurn()
    {
        CardSpot mySpot = mySpecial.mySpot;
        CardSpot opposing = CardSpots.instance.GetOpposing(mySpot);

        if (opposing.isFull())
        {
            Card oppCard = opposing.cards[0];
            if (!ignoreDragons || oppCard.cardData.cardClass != CardData.cardClasses.DRAGON)
            {
                AddSpecial(oppCard);
            }
        }
    }

    void OnCardLeftPlay()
    {
        if (intimidatedCard && debuff)
        {
            intimidatedCard.RemoveSpecial(debuff, true);
            intimidatedCard.cardConfigurator.ConfigureStats();
        }
    }

    public void AddSpecial(Card targetCard)
    {
        CardSpot mySpot = mySpecial.mySpot;
        CardSpot opposing = CardSpots.instance.GetOpposing(mySpot);
        mySpecial.PlayTargetEffects(mySpot, opposing, 0f);
        // Removes any earlier application first, so there is never more than one active debuff
        // from this source.
        if (intimidatedCard && debuff)
        {
            intimidatedCard.RemoveSpecial(debuff, true);
        }
        intimidatedCard = null;
        debuff = null;

        bool canDebuff = true;
        // A card already carrying the intimidate special gets no second copy, so the effects don't
        // stack.
        if (targetCard.HasSpecial(intimidatePrefab.specialName))
        {
            canDebuff = false;
        }
        else 
        {
            for (int i = 0; i < protectionSpecials.Length; i++)
            {
                if (targetCard.HasSpecial(protectionSpecials[i].specialName))
                {
                    canDebuff = false;
                    break;
                }
            }
        }
        if (canDebuff)
        {
            intimidatedCard = targetCard;
            // The instance is kept in debuff so RemoveSpecial can later target this exact copy.
            debuff = Instantiate(intimidatePrefab);
            targetCard.AddSpecial(debuff);
            targetCard.cardConfigurator.ConfigureStats();
        }
    }
}

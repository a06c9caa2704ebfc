/*
 * Reacts to cards entering play. A friendly card that enters gains attackBuff attack. An enemy
 * card that enters receives a copy of debuffPrefab unless it already has one of the
 * protectionSpecials. Both handlers act on GamePlayer's lastCardEntered.
 */
using UnityEngine;

public class Special_Hellfire : MonoBehaviour{
    Special mySpecial;
    public Special debuffPrefab;
    public Special[] protectionSpecials;
    public int attackBuff = 1;

    void Awake()
    {
        mySpecial = GetComponent<Special>();
    }

    void OnAllyCardEnteredPlay()
    {
        Card targetCard = GamePlayer.instance.lastCardEntered;
        mySpecial.PlayTargetEffects(mySpecial.mySpot, targetCard.currentCardSpot, 0f);
        targetCard.ModAttack(attackBuff, 0.5f);
    }

    void OnEnemyCardEnteredPlay()
    {
        Card targetCard = GamePlayer.instance.lastCardEntered;
        mySpecial.PlayTargetEffects(mySpecial.mySpot, targetCard.currentCardSpot, 0f);
        ApplyDebuff(targetCard);
    }

    void ApplyDebuff(Card targetCard)
    {
        bool canDebuff = true;
        // A single matching protection special is enough to block the debuff, so the loop stops at
        // the first match.
        for (int i = 0; i < protectionSpecials.Length; i++)
        {
            if (targetCard.HasSpecial(protectionSpecials[i].specialName))
            {
                canDebuff = false;
                break;
            }
        }
        if (canDebuff)
        {
            Special newSpecial = Instantiate(debuffPrefab);
            targetCard.AddSpecial(newSpecial);
            // The delayed refresh lets the target effect play before the card shows its new
            // special.
            targetCard.RefreshIn(0.6f);
        }
    }
}

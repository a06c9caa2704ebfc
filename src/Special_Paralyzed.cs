/*
 * Marks its host card as paralyzed on start and clears the flag when it is destroyed. The
 * paralysis breaks on damage unless the damage was 0, came from Web, came from an attacker with
 * Paralyzing Bite, or the card has Aegis.
 */
using UnityEngine;

public class Special_Paralyzed : MonoBehaviour {
    Card myCard;
    void Start ()
    {
        myCard = GetComponentInParent<Card>();
        myCard.paralyzed = true;
        Special mySpecial = GetComponent<Special>();
        mySpecial.PlaySelfEffects();
    }

    void OnDamaged()
    {
        myCard = GetComponentInParent<Card>();
        bool bypass = false;
        Card attacker = myCard.lastDamagedBy.myCard;
        // Hits from a card with Paralyzing Bite keep the target paralyzed.
        if (attacker && attacker.HasSpecial("Paralyzing Bite"))
            {
            bypass = true;
        }
        if (myCard.lastDamageAmount > 0 && !bypass && myCard.lastDamagedBy.specialName != "Web" && !myCard.HasSpecial("Aegis"))
        {
            myCard.paralyzed = false;
            myCard.RemoveSpecial("Paralyzed", true);
            myCard.cardConfigurator.ConfigureStats();
        }
    }

    void OnDestroy()
    {
        // The parent card is looked up again, and the null check lets destruction proceed when no
        // card is found.
        myCard = GetComponentInParent<Card>();
        if (myCard)
        {
            myCard.paralyzed = false;
        }
    }
}

/*
 * Reduces magic damage that has just hit its holder by a random amount, clamped at zero. It works
 * on a card when it sits under one; otherwise it works on the owning player. It edits the holder's
 * lastDamageAmount inside the OnDamaged notification.
 */
using UnityEngine;

public class Special_MagicShield : MonoBehaviour
{

    Special mySpecial;
    Card myCard;
    Player myPlayer;
    public int minDamageReduction = 1;
    public int maxDamageReduction = 2;
    void Start()
    {
        mySpecial = GetComponent<Special>();
        myCard = GetComponentInParent<Card>();
        // Without a parent Card, this special belongs to a player, so the player branch is used.
        if (myCard == null)
        {
            myPlayer = mySpecial.myPlayer;
        }
    }

    void OnDamaged()
    {
        if (myCard)
        {
            if (myCard.lastDamagedBy.magic)
            {
                // Example: 3 magic damage minus a roll of 2 leaves 1; 1 minus 2 would be -1 and is
                // clamped to 0.
                myCard.lastDamageAmount -= Random.Range(minDamageReduction, maxDamageReduction + 1);
                if (myCard.lastDamageAmount < 0)
                {
                    myCard.lastDamageAmount = 0;
                }
                mySpecial.PlaySelfEffects();
            }
        } else if (myPlayer)
        {
            // The player path checks lastDamagedBy for null first; the card path does not.
            if (myPlayer.lastDamagedBy && myPlayer.lastDamagedBy.magic)
            {
                myPlayer.lastDamageAmount -= Random.Range(minDamageReduction, maxDamageReduction + 1);
                if (myPlayer.lastDamageAmount < 0)
                {
                    myPlayer.lastDamageAmount = 0;
                }
                mySpecial.PlaySelfEffects();
            }
        }
    }
}

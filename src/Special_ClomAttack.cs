/*
 * Strikes one random valid target for a share of the owning player's health, then heals that
 * player by the same amount, allowing overheal.
 */
using UnityEngine;
using System.Collections.Generic;

#region ClomAttack
public class Special_ClomAttack : MonoBehaviour
{
    Special mySpecial;

    public float damagePerHealth = .1f;

    void Awake()
    {

        mySpecial = GetComponent<Special>();

    }

    public void ProcessSpecial()
    {
        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot mySpot = mySpecial.mySpot;

        List<Card> validTargets = mySpecial.GetValidTargets();

        if (validTargets.Count > 0)
        {
            mySpecial.hadTargets = true;
            int targetIndex = Random.Range(0, validTargets.Count);

            mySpecial.PlayTargetEffects(mySpot, validTargets[targetIndex].currentCardSpot, 0f);

            Card targetCard = validTargets[targetIndex];

            int playerHealth = mySpecial.myPlayer.health;
            // The product is truncated: 0.1 × 37 = 3.7 gives 3, and health 5 gives 0.5, which
            // becomes 0 and is then raised to 1.
            int damageAmount = (int)(damagePerHealth * (float)playerHealth);
            if (damageAmount < 1)
            {
                damageAmount = 1;
            }

            targetCard.Damage(damageAmount, 0f, mySpecial);

            int healAmount = damageAmount;
            if (healAmount > 0)
            {
                // The heal lands 0.6s later and may exceed the player's normal maximum.
                mySpecial.myPlayer.Heal(healAmount, .6f, false, overHeal: true);
            }
        }
    }
}
#endregion

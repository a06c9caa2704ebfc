/*
 * Fires numTargets rays, each at a different randomly chosen valid card. Each hit deals the same
 * damage and may add one random debuff from targetDebuffPrefabs. The debuff is blocked when the
 * card has Stealth, already has that debuff, or has an immunity listed for that debuff's name.
 * Once no cards are left and targetEnemyPlayer is set, the remaining rays hit the enemy hero.
 * Every effect and hit is staggered by 0.3 seconds per ray.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_PrismaticRay : MonoBehaviour {
    Special mySpecial;
    public int minDamage = 1;
    public int maxDamage = 1;
    public int numTargets = 1;
    public int hasDebuffExtraDamage = 0;
    public bool targetEnemyPlayer = false;
    public Special[] targetDebuffPrefabs;
    Special newSpecial;

    void Awake ()
    {
        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial()
    {
        if (mySpecial == null)
        {
            mySpecial = GetComponent<Special>();
        }
        CardSpot checkSpot = mySpecial.mySpot;
        Card attacker = mySpecial.myCard;
        List<Card> validTargets = mySpecial.GetValidTargets();
        // Damage is rolled once, so every ray in this call deals the same amount.
        int damageAmount = UnityEngine.Random.Range(minDamage, maxDamage + 1);

        for (int i = 0; i < numTargets; i++)
        {
            if (validTargets.Count > 0)
            {
                // A random index among the targets that remain; hit cards are removed at the end
                // of each ray, so no card is hit twice.
                int targetIndex = UnityEngine.Random.Range(0, validTargets.Count);
                mySpecial.hadTargets = true;
                mySpecial.PlayTargetEffects(checkSpot, validTargets[targetIndex].currentCardSpot, i * 0.3f);
                Card validCard = validTargets[targetIndex];
                // Each ray rolls its own debuff, so two targets can get different ones.
                int debuffIndex = UnityEngine.Random.Range(0, targetDebuffPrefabs.Length);
                bool canDebuff = true;

                if (validCard.HasSpecial("Stealth"))
                {
                    canDebuff = false;
                }
                else if (validCard.HasSpecial(targetDebuffPrefabs[debuffIndex].specialName))
                {
                    canDebuff = false;
                }
                // These checks use the prefab's specialName: Burning is blocked by Fireproof;
                // Paralyzed and Wounded by Wall or Machine; Poisoned by Wall, Machine or Acid
                // Blood; Corroded by Acid Blood; Stunned by Wall.
                if (targetDebuffPrefabs[debuffIndex].specialName == "Burning" && validCard.HasSpecial("Fireproof"))
                {
                    canDebuff = false;
                }
                if (targetDebuffPrefabs[debuffIndex].specialName == "Paralyzed" && (validCard.HasSpecial("Wall") || validCard.HasSpecial("Machine")))
                {
                    canDebuff = false;
                }
                if (targetDebuffPrefabs[debuffIndex].specialName == "Wounded" && (validCard.HasSpecial("Wall") || validCard.HasSpecial("Machine")))
                {
                    canDebuff = false;
                }
                if (targetDebuffPrefabs[debuffIndex].specialName == "Poisoned" && (validCard.HasSpecial("Wall") || validCard.HasSpecial("Machine") || validCard.HasSpecial("Acid Blood")))
                {
                    canDebuff = false;
                }
                if (targetDebuffPrefabs[debuffIndex].specialName == "Corroded" && (validCard.HasSpecial("Acid Blood")))
                {
                    canDebuff = false;
                }
                if (targetDebuffPrefabs[debuffIndex].specialName == "Stunned" && (validCard.HasSpecial("Wall")))
                {
                    canDebuff = false;
                }
                // Damage is applied before the debuff check, so a hit reduced to 0 adds no debuff.
                validCard.Damage(damageAmount, i * 0.3f + 0.6f, mySpecial);
                if (canDebuff && validCard.lastDamageAmount > 0)
                {
                    newSpecial = Instantiate(targetDebuffPrefabs[debuffIndex]);
                    validCard.AddSpecial(newSpecial);
                    newSpecial.playEffects = mySpecial.playEffects;
                    if (mySpecial.playEffects)
                    {
                        // The visual refresh comes 0.1s before the 0.6s damage delay of the same
                        // ray; for ray 1 that is 0.8s and 0.9s.
                        validCard.RefreshSpecial(newSpecial, (i * 0.3f) + 0.5f);
                    }
                }
                validTargets.Remove(validTargets[targetIndex]);
            } else if (targetEnemyPlayer)
            {
                mySpecial.PlayTargetEffects(checkSpot, CardSpots.instance.GetOpposingPlayer(checkSpot), i * 0.3f);
                mySpecial.hadTargets = true;
                // The enemy hero's index is the player other than the source spot's.
                if (checkSpot.player == 0)
                {
                    GamePlayer.instance.DamagePlayer(1, damageAmount, mySpecial);
                } else
                {
                    GamePlayer.instance.DamagePlayer(0, damageAmount, mySpecial);
                }
                if (attacker)
                {
                    // Clearing lastAttacked leaves no card recorded for handlers that read it
                    // after a hero hit.
                    attacker.lastAttacked = null;
                }
            }
        }
    }
}

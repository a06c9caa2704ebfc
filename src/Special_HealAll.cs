/*
 * Heals every valid target by a random amount and can also remove their debuffs. Each target's
 * effect and heal are staggered by 0.15 seconds per index. hadTargets is set only when at least
 * one target exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Special_HealAll : MonoBehaviour {
    Special mySpecial;
    public int minHeal = 1;
    public int maxHeal = 2;
    public bool removeDebuffs;

	void Awake () {
        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial () {
        CardSpot checkSpot = mySpecial.mySpot;
        List<Card> validTargets = mySpecial.GetValidTargets();

        if (validTargets.Count > 0)
        {
            mySpecial.hadTargets = true;
        }

        for (int i = 0; i < validTargets.Count; i++)
        {
            mySpecial.PlayTargetEffects(checkSpot, validTargets[i].currentCardSpot, i * 0.15f);
            // For the third target (i = 2) the effect starts at 0.3s and the heal at 0.9s.
            validTargets[i].Heal(Random.Range(minHeal, maxHeal + 1), 0.6f + i * 0.15f, mySpecial, false);
            if (removeDebuffs) validTargets[i].RemoveDebuffs();
        }
    }
}

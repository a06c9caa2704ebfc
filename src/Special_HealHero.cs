/*
 * Heals the owning hero by a random amount between minHeal and maxHeal, but only when the hero is
 * below max health. The effect is drawn to the first PLAYER spot on the same side as the source
 * spot.
 */
using UnityEngine;

public class Special_HealHero : MonoBehaviour {
    Special mySpecial;
    public int minHeal = 1;
    public int maxHeal = 2;
    CardSpot mySpot;
    Player myPlayer;

	void Awake () {
        mySpecial = GetComponent<Special>();
    }

    public void ProcessSpecial () {
        mySpot = mySpecial.mySpot;
        myPlayer = mySpecial.myPlayer;
        // The first PLAYER-type spot of the source's side is used only as the visual effect's
        // destination.
        CardSpot validTarget = CardSpots.instance.GetSpots(mySpot.player, CardSpot.types.PLAYER)[0];

        if (myPlayer.health < myPlayer.maxHealth)
        {
            mySpecial.hadTargets = true;
            mySpecial.PlayTargetEffects(mySpot, validTarget, 0f);
            myPlayer.Heal(Random.Range(minHeal, maxHeal + 1), 1f, false, false);
        }
    }
}

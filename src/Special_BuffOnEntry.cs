/*
 * When an ally enters play and the Special accepts it as a target, it gets one random buff from
 * possibleBuffs plus random attack and health increases, and the card then refreshes after 0.6s.
 */
using UnityEngine;

#region Buff on entry
public class Special_BuffOnEntry : MonoBehaviour
{
    public Special[] possibleBuffs;
    public int minAtkBuff = 0;
    public int maxAtkBuff = 0;
    public int minHPBuff = 0;
    public int maxHPBuff = 0;

    public void OnAllyCardEnteredPlay()
    {

        Special mySpecial = GetComponent<Special>();
        Card c = GamePlayer.instance.lastCardEntered;

        if (mySpecial.isValidTarget(c))
        {
            mySpecial.PlayTargetEffects(mySpecial.mySpot, c.currentCardSpot, 0f); 

            Special chosenBuff = null;
            // Up to five random draws look for a buff the card lacks. If all five hit buffs it
            // already has, the last draw is added anyway. possibleBuffs must be non-empty.
            for (var i = 0; i < 5; i++)
            {
                chosenBuff = possibleBuffs[Random.Range(0, possibleBuffs.Length)];
                if (!c.HasSpecial(chosenBuff.specialName))//Found a valid buff
                {
                    break;
                }
            }

            Special newSpecial = Instantiate(chosenBuff) as Special;
            newSpecial.buff = true;
            c.AddSpecial(newSpecial);

            int attackMod = Random.Range(minAtkBuff, maxAtkBuff + 1);
            int healthMod = Random.Range(minHPBuff, maxHPBuff + 1);
            // Only positive rolls apply: with min 0 and max 2, a roll of 0 leaves the stat
            // unchanged.
            if (attackMod > 0)
            {
                c.ModAttack(attackMod, 0.5f);
            }

            if (healthMod > 0)
            {
                c.ModDefense(healthMod, 0.5f);
            }

            c.RefreshAllIn(.6f);
        }
    }
}
#endregion

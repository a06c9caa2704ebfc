/*
 * Clears specials from every card in the chosen PLAY spots: enemy, friendly or both sides. A
 * target effect plays only for cards where ClearSpecials reports a change. Every occupied spot
 * still has its stats redrawn by a coroutine 0.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Special_MagicVortex : MonoBehaviour {
    public enum targetTypes { ENEMY, FRIENDLY, ALL };
    public targetTypes targetType;
    Special mySpecial;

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
        List<CardSpot> validTargets = null;
        // ENEMY picks the side other than the source's, FRIENDLY picks the source's own side, and
        // ALL takes both.
        switch (targetType)
        {
            case targetTypes.ENEMY:
                if (checkSpot.player == 0)
                {
                    validTargets = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
                }
                else
                {
                    validTargets = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
                }
                break;
            case targetTypes.FRIENDLY:
                if (checkSpot.player == 0)
                {
                    validTargets = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
                }
                else
                {
                    validTargets = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
                }
                break;
            case targetTypes.ALL:
                validTargets = new List<CardSpot>(CardSpots.instance.GetSpots(0, CardSpot.types.PLAY));
                // For ALL, a copy of player 0's spots comes first, so the effect delays keep running on into
                // player 1's.
                validTargets.AddRange(CardSpots.instance.GetSpots(1, CardSpot.types.PLAY));
                break;
        }
        for (int i = 0; i < validTargets.Count; i++)
        {
            if (validTargets[i].isFull())
            {
                Card validCard = validTargets[i].cards[0];
                // Its return value decides whether this card counts as a target and shows the
                // effect.
                if (validCard.ClearSpecials(true))
                {
                    // The delay is 0.05s per index; in the ALL list, with four spots per side,
                    // player 1's first spot gets 0.2s.
                    mySpecial.PlayTargetEffects(checkSpot, validTargets[i], i * 0.05f);
                    mySpecial.hadTargets = true;
                }
                // The redraw runs for every occupied spot, even when nothing was cleared.
                StartCoroutine(Configure(validCard, 0.5f));
            }
        }
    }

    /// <summary>
    /// Waits the given time before redrawing stats, so the display updates after the effects.
    /// </summary>
    IEnumerator Configure (Card target, float delay)
    {
        yield return new WaitForSeconds(delay);
        target.cardConfigurator.ConfigureStats();
    }
}

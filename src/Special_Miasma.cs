/*
 * Whenever an enemy card enters play, it unconditionally adds a copy of debuffPrefab to it, plays
 * the target effect and refreshes the card after half a second.
 */
using UnityEngine;

public class Special_Miasma : MonoBehaviour {
    public Special debuffPrefab;

    public void OnEnemyCardEnteredPlay()
    {
        Special mySpecial = GetComponent<Special>();
        CardSpot checkSpot = mySpecial.mySpot;
        Card targetCard = GamePlayer.instance.lastCardEntered;
        Special newSpecial = Instantiate(debuffPrefab);
        targetCard.AddSpecial(newSpecial);
        mySpecial.PlayTargetEffects(checkSpot, targetCard.currentCardSpot, 0f);
        targetCard.RefreshIn(0.5f);
    }
}

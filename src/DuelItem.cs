/*
 * Fills one row of a duel history list from its DuelData: the attacker's hero portrait, a sentence
 * with the attacker's alias and shown rating, and the revenge reward taken from DuelsManager. Its
 * handlers pass the duel to QuickbattleManager for a replay or revenge match, or delete it from
 * the server, DuelsManager and the events popup in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DuelItem : MonoBehaviour
{

    public DuelData duelData;

    public TextMeshProUGUI descriptionText;

    public SimpleButton revengeButton;

    public Image portraitBack;
    public Image portraitFront;

    public void Configure()
    {
        // The shown rating is attackerElo minus 400, so an Elo of 1600 displays as 1200.
        int attackerRating = duelData.attackerElo - 400;

        HeroData hero = duelData.attackerHero;
        hero.CheckImages();
        portraitBack.sprite = hero.heroBG;
        portraitFront.sprite = hero.heroFG;

        // When winResult is true the row says the attacker defeated you; when it is false the row
        // says you won.
        if ( duelData.winResult )
        {
            descriptionText.text = duelData.attackerNameAlias + " (" + attackerRating + "<sprite=9>) <color=red>defeated you </color>in a battle.";
        }
        else
        {
            descriptionText.text = "You were attacked by " + duelData.attackerNameAlias+" (" + attackerRating + "<sprite=9>) and <color=green>won</color>!";
        }

        revengeButton.GetComponentInChildren<TextMeshProUGUI>().text = "<color=white>Get Revenge!</color>  Reward: " + DuelsManager.instance.revengeGoldReward + " <sprite=2> + " + DuelsManager.instance.revengeXPReward + " <sprite=3>";

    }

    public void ReplayButton()
    {
        QuickbattleManager.instance.StartReplay(duelData);
    }

    public void RevengeButton()
    {
        QuickbattleManager.instance.StartRevenge(duelData);
    }

    public void DeleteButton()
    {
        ServerManager.instance.DeleteDuel(duelData.duelID);
        DuelsManager.instance.RemoveDuel(duelData);
        EventsPopup.instance.DeleteDuel(this);
    }
}

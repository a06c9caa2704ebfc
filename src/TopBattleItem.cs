/*
 * Fills one ranked row of the top-battles list from a DuelData and starts its replay when played.
 */
using TMPro;
using UnityEngine;

public class TopBattleItem : MonoBehaviour
{
	public TextMeshProUGUI rankText;
	public TextMeshProUGUI descriptionText;
	public DuelData duelData;

	public void Configure(int rank, DuelData myDuel)
	{
		duelData = myDuel;
		rankText.text = rank.ToString();

		string nameA = duelData.attackerNameAlias;
		string nameB = duelData.defenderNameAlias;
		// Both displayed ratings are the stored ratings minus 400.
		int eloA = duelData.attackerElo - 400;
		int eloB = duelData.defenderElo - 400;

		// winResult true names the attacker as the winner; otherwise the defender is listed first
		// as the winner.
		if (myDuel.winResult)
		{
			descriptionText.text =
				"<color=white>" + nameA + "</color>"
				+ " (" + eloA + "<sprite=9>)"
				+ " defeats "
				+ "<color=white>" + nameB + "</color>"
				+ " (" + eloB + "<sprite=9>)";
		} else
		{
			descriptionText.text =
				"<color=white>" + nameB + "</color>"
				+ " (" + eloB + "<sprite=9>)"
				+ " defeats "
				+ "<color=white>" + nameA + "</color>"
				+ " (" + eloA + "<sprite=9>)";
		}

	}

	public void PlayButton()
	{
		QuickbattleManager.instance.StartReplay(duelData);
	}

}

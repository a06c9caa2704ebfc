/*
 * Shows the tourney's player count, prize pool and a payout table. Each fraction in payouts gives
 * one row with an amount and its percentage.
 */
using UnityEngine;
using TMPro;

public class TourneyPayoutsDialog : MonoBehaviour
{
	public float[] payouts;

	public TextMeshProUGUI payoutPlayersText;
	public TextMeshProUGUI payoutPrizePoolText;
	public TextMeshProUGUI payoutPctText;
	public TextMeshProUGUI payoutAmountsText;

	public void Show()
	{
		GetComponent<PanelHideShow>().ShowAll();
		payoutPlayersText.text = "players:<color=white>" + TourneyManager.instance.numPlayers + "</color>";
		payoutPrizePoolText.text = "prize pool:<color=white>" + TourneyManager.instance.prizePool + " <sprite=4></color>";
		// The prize pool is truncated to an int before the fractions are applied; each amount is
		// then rounded. Example: pool 1000.9 and fraction 0.25 give 250 (25%).
		int prizeInt = (int)TourneyManager.instance.prizePool;
		string amounts = string.Empty;
		string percents = string.Empty;

		bool showReturn = false;
		for (int i = 0; i < payouts.Length; i++)
		{
			int payoutAmount = (int)Mathf.Round((prizeInt * payouts[i]));
			// A newline is added only between rows, so the amount and percent columns stay aligned
			// line for line.
			if (showReturn)
			{
				amounts += "\n";
				percents += "\n";
			}
			amounts += "<color=white>" + payoutAmount + " <sprite=4></color>";
			percents += "(" + (payouts[i] * 100) + "%)";
			showReturn = true;
		}
		payoutAmountsText.text = amounts;
		payoutPctText.text = percents;
	}

}

/*
 * Modal summary of a crew's most recent battle, built from the stored previous-offense or
 * previous-defense fields of CrewData: a result line, both sides' win counts and the rating
 * change. The offBattle flag picks which set of fields is read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameBuilder;

public class CrewBattleResults : MonoBehaviour
{
	public TextMeshProUGUI resultText;
	public TextMeshProUGUI winsText;
	public TextMeshProUGUI eloText;

	public void Show(CrewData crew, bool offBattle)
	{
		GetComponent<PanelHideShow>().Show();
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

		int eloChange = 0;
		int wins = 0;
		int opponentWins = 0;
		string opponentName = string.Empty;
		bool won = false;

		if (offBattle)
		{
			resultText.text = "<color=white>" + crew.crew_name + "</color> attacked\n<color=white>" + crew.prevOffCrew + "</color>\n";

			// For an attack, a prevOffResult of 1 means this crew won; any other value counts as a
			// loss.
			if (crew.prevOffResult == 1)
			{
				won = true;
				resultText.text += "and was <color=green>victorious</color>!";
			} else
			{
				resultText.text += "and was <color=red>defeated</color>!";
				won = false;
			}

			eloChange = crew.prevOffEloChange;
			wins = crew.prevOffWins;
			opponentWins = crew.prevOffOpponentWins;
			opponentName = crew.prevOffCrew;
		} else
		{
			opponentName = crew.defCrew;
			resultText.text = "<color=white>" + crew.crew_name + "</color> was attacked by\n<color=white>" + crew.prevDefCrew + "</color>\n";

			// For a defense the test differs: a prevDefResult of 0 counts as this crew's win.
			if (crew.prevDefResult == 0)
			{
				won = true;
				resultText.text += "<color=white>" + crew.crew_name + "</color> was <color=green>victorious</color>!";
			}
			else
			{
				resultText.text += "<color=white>" + crew.crew_name + "</color> was <color=red>defeated</color>.";
				won = false;
			}

			wins = crew.prevDefWins;
			opponentWins = crew.prevDefOpponentWins;
			eloChange = crew.prevDefEloChange;
			opponentName = crew.prevDefCrew;
		}

		winsText.text = "<color=white>" + crew.crew_name + "</color> wins:" + wins + "\n";
		winsText.text += "<color=white>" + opponentName + "</color> wins:" + opponentWins;

		if (won)
		{
			eloText.text = "<color=white>" + crew.crew_name + "</color> earned " + eloChange + " <sprite=6>!";
		}
		else
		{
			// On a loss the stored change is negated for display, so a change of -25 reads as lost
			// 25.
			eloText.text = "<color=white>" + crew.crew_name + "</color> lost " + -eloChange + " <sprite=6>.";
		}

	}

	public void Close()
	{
		// Hides the panel and the shared modal block raised in Show.
		GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide();
	}

}

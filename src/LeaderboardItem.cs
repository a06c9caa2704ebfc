/*
 * Holds one leaderboard row's values; the caller sets the public fields and then calls Configure,
 * which writes them into the TextMeshPro labels.
 */
using UnityEngine;
using TMPro;

public class LeaderboardItem : MonoBehaviour {
	public enum rewardTypes {GEM,GOLD,TEXT};
	public int rank;
	public int score;
	public int size;
	public int maxSize;
	public string playerName;
	public int gemReward = -1;
	public int skullReward;
	public int honorReward;
	public string text = string.Empty;
	public bool highlight;
	public rewardTypes rewardType = rewardTypes.GEM;

	public TMPro.TextMeshProUGUI rankText;
	public TMPro.TextMeshProUGUI scoreText;
	public TMPro.TextMeshProUGUI nameText;
	public TMPro.TextMeshProUGUI rewardText;
	public TMPro.TextMeshProUGUI sizeText;
	public GameObject highlightObject;

	public void Configure() {
		rankText.text = rank.ToString();
		scoreText.text = score.ToString();
		nameText.text = playerName;
		switch (rewardType) {
		// A gemReward of -1 means no amount is known, so "TBD" is shown. GOLD also reads
		// gemReward, only with a different sprite.
		case rewardTypes.GEM:
			if (gemReward != -1)
				rewardText.text = gemReward.ToString () + " <sprite=4>";
			else
				rewardText.text = "TBD <sprite=4>";
			break;
		case rewardTypes.GOLD:
			if (gemReward != -1)
				rewardText.text = gemReward.ToString () + " <sprite=2>";
			else
				rewardText.text = "TBD <sprite=2>";
			break;
		case rewardTypes.TEXT:
			rewardText.text = text;
			break;
		}
		// Skull and honor rewards are appended only when positive, e.g. "50 <sprite=4> + 3
		// <sprite=5>".
		if (skullReward > 0)
			rewardText.text += " + " + skullReward + " <sprite=5>";
		if (honorReward > 0)
			rewardText.text += " + " + honorReward + " <sprite=1>";
		// Configure only switches the highlight on and never off.
		if (highlight) {
			highlightObject.SetActive (true);
		}
		if (sizeText != null) {
			sizeText.text = size + "/" + maxSize;
		}
	}
	public void ViewCrewButton() {
		if (CrewSceneManager.instance) {
			// Opens the crew whose name is displayed on this row.
			CrewSceneManager.instance.ViewCrew (nameText.text);
		}
	}
}

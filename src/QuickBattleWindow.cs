/*
 * Shows a trophy count derived from the player's rating when the window starts.
 */
using UnityEngine;
using TMPro;

public class QuickBattleWindow : MonoBehaviour {

    public TextMeshProUGUI trophyText;
    public TextMeshProUGUI awardText;

	// Use this for initialization
	void Start () {
        // A rating of 1250 shows x 850.
        int maxTrophies = (int)Player.instance.eloScore - 400;
        trophyText.text = "x " + maxTrophies;
	}

    public void StartBattle() {
    }
}

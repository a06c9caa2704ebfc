/*
 * Fills one challenge row from its Challenge. Configure must run after myChallenge is assigned and
 * writes the description, reward line and progress bar. SpecialButtonPressed hands special
 * challenges to the challenge's own processing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestItem : MonoBehaviour {

    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI rewardText;
    public Slider progressSlider;
    public TextMeshProUGUI sliderText;
    public GameObject completeOverlay;

    public Challenge myChallenge;

    public SimpleButton specialButton;
    public GameObject specialGroup;

    public void Configure () {
        // Clamps to the last reward level once every level is passed; for example, currentLevel 3
        // with three levels gives index 2.
        int index = myChallenge.currentLevel;
        if (index >= myChallenge.rewardLevels.Length)
            index = myChallenge.rewardLevels.Length - 1;
        // Special challenges show their own group and leave descriptionText as it was.
        if (myChallenge.challengeType == Challenge.challengeTypes.SPECIAL) {
            specialGroup.gameObject.SetActive (true);
        } else {
            descriptionText.text = myChallenge.missionPrefix + " <color=white>" + myChallenge.rewardLevels[index] + "</color> " + myChallenge.missionPostfix;
            specialGroup.gameObject.SetActive (false);
        }
        // Reward types other than gems and gold leave rewardText unchanged.
        switch (myChallenge.rewardType) {
            case Challenge.rewardTypes.GEMS:
                rewardText.text = "Reward: " + myChallenge.GetReward(-1) + " <sprite=4>";
                break;
            case Challenge.rewardTypes.GOLD:
                rewardText.text = "Reward: " + myChallenge.GetReward(-1) + " <sprite=2>";
                break;
            }

        // The bar runs from zero to the current level's target, so 7 steps against a target of 10
        // shows (7/10).
        progressSlider.maxValue = myChallenge.rewardLevels[index];
        progressSlider.value = myChallenge.stepsCompleted;
        sliderText.text = "(" + myChallenge.stepsCompleted + "/" + myChallenge.rewardLevels[index] + ")";
        if (myChallenge.allCompleted) {
            progressSlider.gameObject.SetActive (false);
            completeOverlay.gameObject.SetActive (true);
            rewardText.gameObject.SetActive (false);
        }
    }

    public void SpecialButtonPressed () {
        // Disabled before processing so a second press can't start it again.
        specialButton.Disable();
        myChallenge.SpecialProcess ();
    }
}

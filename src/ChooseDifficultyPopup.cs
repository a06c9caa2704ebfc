/*
 * Lets the player pick a star difficulty from 0 up to the group's completeRank before a mission
 * starts. Each change is passed straight to the MissionGroup and the star icons are redrawn. Start
 * hands control to MissionDetail. Cancel restores the group's default difficulty.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChooseDifficultyPopup : MonoBehaviour {

    int maxDifficulty;
    int selectedDifficulty;
    public GameObject[] completeStars;
    MissionGroup group;
    public TextMeshProUGUI starsText;

    public void Show (MissionData currentMission, MissionGroup missionGroup) {
        selectedDifficulty = maxDifficulty = missionGroup.completeRank;
        group = missionGroup;

        ModalBlock.instance.transform.SetAsLastSibling ();
        transform.SetAsLastSibling ();

        starsText.text = "Max " + maxDifficulty.ToString () + " stars";
        GetComponent<PanelHideShow>().Show ();
        Refresh ();
    }

    void Refresh () {
        // There are always three stars. Star i is lit when selectedDifficulty > i, so difficulty 2
        // lights stars 0 and 1. completeStars needs at least three entries.
        for (int i = 0; i < 3; i++) {
            if (selectedDifficulty > i)
                completeStars[i].SetActive (true);
            else
                completeStars[i].SetActive (false);
        }

    }

    public void IncreaseDifficulty () {
        selectedDifficulty ++;
        if (selectedDifficulty > maxDifficulty) {
            selectedDifficulty = maxDifficulty;
        }
        // The group is updated at once rather than on Start, which is why ButtonCancel has to call
        // DefaultDifficulty.
        group.SetDifficulty (selectedDifficulty);
        Refresh ();
    }

    public void DecreaseDifficulty () {
        selectedDifficulty --;
        if (selectedDifficulty < 0) {
            selectedDifficulty = 0;
        }
        group.SetDifficulty (selectedDifficulty);
        Refresh ();
    }

    public void ButtonStart () {
        GetComponent<PanelHideShow>().Hide ();
        ModalBlock.instance.Hide ();
        MissionDetail.instance.StartMission ();
    }

    public void ButtonCancel () {
        GetComponent<PanelHideShow>().Hide ();
        MissionDetail.instance.ChooseDifficultyClosed ();
        group.DefaultDifficulty ();
    }
}

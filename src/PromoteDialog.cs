/*
 * Modal rank picker for one crew member. Show stores the target, places the panel above a modal
 * block and pre-selects the toggle for the member's current privilege. OkButton then sends the
 * chosen rank to CrewManager. The reply arrives through PromoteSuccess, which refreshes the crew
 * and closes, or PromoteFailed, which shows the error.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PromoteDialog : MonoBehaviour {

    public static PromoteDialog instance;

    public TextMeshProUGUI rankText;
    MissionData myPlayer;

    public ToggleButton mateButton;
    public ToggleButton quarterButton;
    public ToggleButton captainButton;
    public SimpleButton okButton;

    public void Show(MissionData player) {
        instance = this;
        myPlayer = player;
        GetComponent<PanelHideShow>().Show();
        GameCanvas.instance.ShowModalBlock();
        // The block is moved to the end first and the dialog after it, so the dialog draws above
        // the block.
        ModalBlock.instance.transform.SetAsLastSibling();
        transform.SetAsLastSibling();
        rankText.text = "Select rank for <color=white>" + player.opponentDisplayName + "</color>:";

        CrewMember currentMember = CrewSceneManager.instance.FindCrew(myPlayer.opponentName);
        // All toggles are cleared first so only one shows as selected; any privilege other than
        // captain or quartermaster selects mate.
        captainButton.SetState(false);
        mateButton.SetState(false);
        quarterButton.SetState(false);
        switch (currentMember.privledge) {
            case CrewMember.privledges.CAPTAIN:
                captainButton.SetState(true);
                break;
            case CrewMember.privledges.QUARTERMASTER:
                quarterButton.SetState(true);
                break;
            default:
                mateButton.SetState(true);
                break;
        }
        okButton.Enable();
    }

    public void OkButton() {
        // Quartermaster is tested before captain, so if both toggles are on, quartermaster wins;
        // with neither on, the rank stays mate.
        CrewMember.privledges newRank = CrewMember.privledges.MATE;
        if (quarterButton.currentState)
            newRank = CrewMember.privledges.QUARTERMASTER;
        else if (captainButton.currentState)
            newRank = CrewMember.privledges.CAPTAIN;

        CrewManager.instance.ChangePrivilege(myPlayer.opponentName, (int)newRank);
        // Stays disabled until PromoteFailed re-enables it, so a pending request can't be sent
        // twice.
        okButton.Disable();
    }

    public void PromoteSuccess() {
        CrewSceneManager.instance.RefreshCrew();
        Close(); 
    }

    public void PromoteFailed(string errorMessage) {
        rankText.text = "<color=red>" + errorMessage + "</color>";
        okButton.Enable();
    }

    public void Close() {
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }
}

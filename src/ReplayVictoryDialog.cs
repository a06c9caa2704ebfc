/*
 * End-of-replay dialog that shows the winning side's hero art and name above a modal block;
 * closing it exits the battle through GamePlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReplayVictoryDialog : MonoBehaviour {

    public Image heroForeground;
    public Image heroBackground;
    public TextMeshProUGUI heroNameText;

    public void Show(bool playerWins) {
        GameCanvas.instance.ShowModalBlock();
        // Block first, then the dialog, so the dialog sits above the block.
        ModalBlock.instance.transform.SetAsLastSibling();
        GetComponent<PanelHideShow>().Show();
        transform.SetAsLastSibling();
        // When playerWins is true, the local player's hero and name are shown; otherwise the
        // opponent's.
        if (playerWins) {
            heroForeground.sprite = Player.instance.selectedHero.heroFG;
            heroBackground.sprite = Player.instance.selectedHero.heroBG;
            heroNameText.text = Player.instance.displayName;
        } else {
            heroForeground.sprite = Player.opponentInstance.selectedHero.heroFG;
            heroBackground.sprite = Player.opponentInstance.selectedHero.heroBG;
            heroNameText.text = Player.opponentInstance.displayName;
        }
    }

    public void DialogClosed() {
        GamePlayer.instance.ExitBattle();
    }
	
}

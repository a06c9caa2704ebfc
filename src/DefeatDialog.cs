/*
 * Shows the defeat screen after a battle and leads the player out of it. Show picks the buttons
 * from the game mode: missions get retry and exit, every other mode gets OK, and arena or gauntlet
 * and tourney modes also show their icons. It removes the skull effect when skulls are disabled
 * and hides the rating group when the rating did not change. OK and Exit clean up the skull effect
 * and leave the battle, Exit also reporting a mission loss, while Retry hides the dialog and
 * restarts the battle.
 */
using UnityEngine;
using TMPro;

public class DefeatDialog : MonoBehaviour {
	/// <summary>
	/// Looked up in Show and destroyed there when skulls are disabled, so each later use checks it
	/// first.
	/// </summary>
	InstantiateObject skullMaker;
	public GameObject okButton, retryButton, exitButton;
	public TextMeshProUGUI loseDialogRating, loseDialogText;
	public GameObject loseDialogEloGroup;
	public GameObject loseDialogBountyIcon;
	public GameObject loseDialogGauntletIcon;
	public TextMeshProUGUI skullReplacementText;
	public string loseTextOverride = string.Empty;

	GamePlayer.gameModes gameMode;

	public void Show (GamePlayer.gameModes mode, int eloDiff) {
		gameMode = mode;
		skullMaker = GetComponent<InstantiateObject> ();

		if (@global.skullDisabled) {
			Destroy (skullMaker);
			skullReplacementText.gameObject.SetActive (true);

		} else {
			skullReplacementText.gameObject.SetActive (false);
		}
		gameObject.SetActive (true);
		GameCanvas.instance.ShowModalBlock ();
		ModalBlock.instance.transform.SetAsLastSibling ();
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling ();

		// Any non-empty override removes the random quote and puts the out-of-cards message in its
		// place.
		if (loseTextOverride != string.Empty) {
			Destroy (loseDialogText.GetComponent<RandomQuote>());
			loseDialogText.text = "You ran out of cards and were defeated.";
		}

		if (eloDiff != 0) {
			loseDialogRating.text = eloDiff.ToString ();
		} else {
			loseDialogEloGroup.SetActive (false);
			if (skullMaker) {
				// When the rating group is hidden, the skull effect's vertical offset is set to
				// -1.
				skullMaker.offset.y = -1f;
			}
		}

		// All three buttons start hidden, so the switch below only turns on the ones each mode
		// needs.
		okButton.SetActive (false);
		retryButton.SetActive (false);
		exitButton.SetActive (false);

		switch (mode) {
			case GamePlayer.gameModes.ARENA:
				loseDialogBountyIcon.SetActive (true);
				loseDialogGauntletIcon.SetActive (false);
				okButton.SetActive (true);
				okButton.GetComponent<SimpleButton> ().Enable();
				break;
			case GamePlayer.gameModes.GAUNTLET:
			case GamePlayer.gameModes.TOURNEY:
				loseDialogBountyIcon.SetActive (false);
				loseDialogGauntletIcon.SetActive (true);
				okButton.SetActive (true);
				okButton.GetComponent<SimpleButton> ().Enable();
				break;
			case GamePlayer.gameModes.MISSION:
				okButton.SetActive (false);
				retryButton.SetActive (true);
				exitButton.SetActive (true);
				retryButton.GetComponent<SimpleButton> ().Enable();
				exitButton.GetComponent<SimpleButton> ().Enable();
				break;
			default:
				okButton.SetActive (true);
				okButton.GetComponent<SimpleButton> ().Enable();
				break;
		} // end switch
	} // end Show()

	public void OkButton () {
		if (skullMaker) {
			skullMaker.CleanUp ();
		}
		// All buttons are disabled before leaving, so another press cannot call ExitBattle again.
		okButton.GetComponent<SimpleButton> ().Disable ();
		retryButton.GetComponent<SimpleButton> ().Disable ();
		exitButton.GetComponent<SimpleButton> ().Disable ();

		GamePlayer.instance.ExitBattle ();
	} // end OkButton

	public void RetryButton () {
		okButton.GetComponent<SimpleButton> ().Disable ();
		retryButton.GetComponent<SimpleButton> ().Disable ();
		exitButton.GetComponent<SimpleButton> ().Disable ();

		GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide ();
		GamePlayer.instance.RestartBattle ();
	} // end RetryButton

	public void ExitButton () {
		if (skullMaker) {
			skullMaker.CleanUp ();
		}
		okButton.GetComponent<SimpleButton> ().Disable ();
		retryButton.GetComponent<SimpleButton> ().Disable ();
		exitButton.GetComponent<SimpleButton> ().Disable ();

		// Only a mission loss is reported to MissionManager; in other modes Exit just leaves the
		// battle.
		if (gameMode == GamePlayer.gameModes.MISSION) {
			MissionManager.instance.NotifyLoss ();
		}
		GamePlayer.instance.ExitBattle ();
	}
} // end class

/*
 * Lets the player change their crew's privacy and tagline, leave the crew, or open the invite
 * dialog. Show reads the crew from ShowCrewPanel, sets the two toggles from its stored privacy,
 * and records that privacy so OkButton can tell whether anything changed. OkButton sends only real
 * changes to CrewManager and disables itself. The reply comes back through CrewOptionsSuccess,
 * which writes the new values into the crew and closes, or through CrewOptionsFailed, which shows
 * the message and re-enables OK.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CrewOptions : MonoBehaviour {

	public static CrewOptions instance;
	public InvitePlayersDialog invitePlayers;
	CrewData myCrew;

	public ToggleButton publicButton, privateButton;
	public SimpleButton okButton;
	public Text tagText;
	public InputField tagInput;
	public TextMeshProUGUI errorText;

	/// <summary>
	/// Privacy as it was when Show ran, compared in OkButton to detect a change.
	/// </summary>
	bool startingPriv;

	public void Show () {
		instance = this;
		okButton.Enable ();
		myCrew = ShowCrewPanel.instance.myCrew;
		if (myCrew.crew_private) {
			privateButton.SetState (true);
			publicButton.SetState (false);
		} else {
			privateButton.SetState (false);
			publicButton.SetState (true);
		}
		if (myCrew.tagline != string.Empty) {
			tagText.text = myCrew.tagline;
		}
		startingPriv = myCrew.crew_private;
		GetComponent<PanelHideShow> ().Show ();
		GameCanvas.instance.ShowModalBlock ();
		// The modal block is raised first and the panel after it, so the panel ends up above the
		// block that covers the rest of the screen.
		ModalBlock.instance.transform.SetAsLastSibling ();
		transform.SetAsLastSibling ();
	} // end Show()

	public void AbandonCrewButton () {
		NotifyPopup.instance.ShowConfirmation ("Leave Crew?", "Are you sure you wish to leave<color=white> " + myCrew.crew_name + "</color>?", this.gameObject, "AbandonYes");
	}

	public void AbandonYes () {
		Close ();
		CrewSceneManager.instance.LeaveCrew ();
	}

	public void InviteButton () {
		Close ();
		invitePlayers.gameObject.SetActive (true);
		invitePlayers.Show ();
	}

	public void OkButton () {
		bool privateSelected = privateButton.currentState;
		// An empty tag field means keep the current tagline, so only a privacy switch or new text
		// counts as a change.
		if (privateSelected != startingPriv || tagInput.text != string.Empty) { // change is hit
			string badWord = BadWords.ContainsBadWord (tagInput.text);
			if (badWord != string.Empty) {
				errorText.text = "<color=red>Crew name cannot contain the word '" + badWord + "'!</color>";
				return;
			}
			// For example, if privacy is switched but the tag field is left empty, the existing
			// tagline is sent again unchanged.
			string crewMessage = myCrew.tagline;
			if (tagInput.text != string.Empty) {
				crewMessage = tagInput.text;
			}
			CrewManager.instance.SetCrewOptions (crewMessage, privateSelected, myCrew.max_size);
			// OK stays disabled until CrewOptionsSuccess or CrewOptionsFailed runs, so the request
			// cannot be sent twice while waiting.
			okButton.Disable ();
		} else { // nothing is changed
			Close ();
		}
	} // end OkButton()

	public void CrewOptionsSuccess () {
		if (tagInput.text != string.Empty) {
			myCrew.tagline = tagInput.text;
		}
		myCrew.crew_private = privateButton.currentState;
		ShowCrewPanel.instance.UpdateCrewTagline (myCrew.tagline);
		Close ();
	}

	public void CrewOptionsFailed (string errorMessage) {
		errorText.text = errorMessage;
		okButton.Enable ();
	}

	public void Close () {
		GetComponent<PanelHideShow> ().Hide();
		ModalBlock.instance.Hide ();
	}

} // end class

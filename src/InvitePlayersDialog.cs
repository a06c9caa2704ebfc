/*
 * Sends crew invites for each filled name field, one at a time. OkButton starts at the first
 * field, and SendNextInvite skips empty fields and sends the next invite. InviteSuccess or
 * InviteFailure must then be called back to record the result in that row's placeholder and move
 * on. When every field is done the dialog closes, or it stays open with OK re-enabled if any
 * invite failed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitePlayersDialog : MonoBehaviour
{
	public static InvitePlayersDialog instance;
	public InputField[] nameInputs;
	public Text[] placeholders;
	public SimpleButton okButton;
	/// <summary>
	/// Set only when this dialog turned hotkeys off, so Close re-enables only what it disabled.
	/// </summary>
	bool hotkeysDisabled;
	int processCount;
	int errorCount;

	public void Show ()
	{
		instance = this;
		GetComponent <PanelHideShow> ().Show ();

		// Placeholders are indexed alongside nameInputs, so both arrays need the same length.
		for (int i = 0; i < placeholders.Length; i++) {
			placeholders [i].text = "enter a name";
		}

		okButton.Enable ();

		GameCanvas.instance.ShowModalBlock ();
		ModalBlock.instance.transform.SetAsLastSibling ();
		transform.SetAsLastSibling ();

		if (HotkeyManager.instance.disabled == false) {
			HotkeyManager.instance.Disable ();
			hotkeysDisabled = true;
		}
	}

	public void OkButton ()
	{
		okButton.Disable ();
		processCount = 0;
		SendNextInvite ();
	}

	public void Close ()
	{
		if (hotkeysDisabled == true) {
			HotkeyManager.instance.Enable ();
		}
		GetComponent <PanelHideShow> ().Hide ();
		ModalBlock.instance.Hide ();
	}

	void SendNextInvite ()
	{
		string inputName = nameInputs [processCount].text;

		if (inputName != string.Empty) {
			string message = "<color=white>" + Player.instance.displayName + "</color> has invited you to his crew <color=white>" + CrewSceneManager.instance.myCrew.crew_name + "</color>! If you are already in a crew, accepting this invitation will cause you to abandon it.";

			// Returns without advancing; processCount moves on only in the callbacks.
			CrewManager.instance.SendCrewInvite (inputName, message);
		} else {
			processCount++;

			if (processCount < nameInputs.Length) {
				SendNextInvite ();
			} else {
				InvitesFinished ();
			}
		}
	}

	public void InviteSuccess ()
	{
		MyUtils.Log ("invite successful!", false);

		nameInputs [processCount].text = string.Empty;
		placeholders [processCount].text = "Invite sent!";
		processCount++;

		if (processCount < nameInputs.Length) {
			SendNextInvite ();
		} else {
			InvitesFinished ();
		}
	}

	public void InviteFailure (string errorMessage)
	{
		//cloud-code indicates misnamed user
		if (errorMessage == "Crew member not found") {
			errorMessage = nameInputs [processCount].text + " not found!";
		}

		nameInputs [processCount].text = string.Empty;
		placeholders [processCount].text = errorMessage;
		errorCount++;
		processCount++;
				
		if (processCount < nameInputs.Length) {
			SendNextInvite ();
		} else {
			InvitesFinished ();
		}
	}
	
	void InvitesFinished ()
	{
		if (errorCount == 0) {
			Close ();
		} else {
			errorCount = 0;
			okButton.Enable ();
		}
	}
}

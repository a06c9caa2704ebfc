/*
 * Switches the crew screen between the player's own crew and a list of crews to join, keeping only
 * one of the two child panels active at a time. It also shows error text, opens the new-crew
 * dialog above a modal block, and opens a mail dialog addressed to the crew held by
 * CrewSceneManager.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CrewPanel : MonoBehaviour {

	public static CrewPanel instance;

	public ShowCrewPanel showCrewPanel;
	public FindCrewPanel findCrewPanel;
	public TextMeshProUGUI errorText;
	CrewData myCrew;
	public NewCrewDialog newCrewDialog;

	public void Awake () {
		instance = this;
	}

	public void ShowShowCrew (CrewData newCrew) {
		myCrew = newCrew;
		showCrewPanel.gameObject.SetActive (true);
		findCrewPanel.gameObject.SetActive (false);
		showCrewPanel.ShowCrew (myCrew);
	}

	public void ShowFindCrew (List<CrewData> crews) {
		showCrewPanel.gameObject.SetActive (false);
		findCrewPanel.gameObject.SetActive (true);
		findCrewPanel.Show (crews);
	}

	public void HideAll () {
		showCrewPanel.gameObject.SetActive (false);
		findCrewPanel.gameObject.SetActive (false);
	}

	public void ShowError (string errorMessage) {
		errorText.text = errorMessage;
	}

	public void NewCrewButton () {
		newCrewDialog.GetComponent<PanelHideShow> ().Show ();
		GameCanvas.instance.ShowModalBlock ();
		ModalBlock.instance.transform.SetAsLastSibling ();
		newCrewDialog.transform.SetAsLastSibling ();
	}

	public void ShowMailDialog () {
		// The crew name comes from CrewSceneManager, not from the myCrew field set in
		// ShowShowCrew.
		NotifyPopup.instance.ShowMail(SendMailDialog.modes.CREW, CrewSceneManager.instance.myCrew.crew_name);
	}

} // end class

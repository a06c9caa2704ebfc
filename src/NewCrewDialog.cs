/*
 * Create-crew dialog that runs a chain of server callbacks: validate the name, create the crew,
 * join it, then raise this player's privilege, and finally refresh and close. Each step sets the
 * result method names that CrewManager reports back to. Each failure shows the error and
 * re-enables OK.
 */
using UnityEngine;

public class NewCrewDialog : MonoBehaviour
{
	public static NewCrewDialog instance;
	public UnityEngine.UI.InputField crewName;
	public TMPro.TextMeshProUGUI errorText;
	public ToggleButton publicButton;
	public ToggleButton privateButton;
	public SimpleButton okButton;
	public int newCrewCost = 10000;

	void Start ()
	{
		instance = this;
		publicButton.SetState (true);
		privateButton.SetState (false);
		// The button is disabled at start if the player cannot afford the cost.
		if (Player.instance.gold < (int)@global.newCrewCost)
			okButton.Disable ();
	}

	public void OkButton ()
	{
		bool goodSoFar = true;

		if (crewName.text.Length < 5) {
			errorText.text = "<color=red>Crew name must be 5 letters</color>";
			goodSoFar = false;
		}
			
		// Both checks always run, so if a name fails both, the bad-word message replaces the
		// length message.
		string badWord = BadWords.ContainsBadWord (crewName.text);
		if (badWord != string.Empty) {
			errorText.text = "<color=red>Crew name cannot contain the word '" + badWord + "'!</color>";
			goodSoFar = false;
		}
			
		if (goodSoFar) {
			// Disabled to block a second submit while requests are pending; the failure handlers
			// enable it again.
			okButton.Disable ();

			//check privileges
			bool privilege = privateButton.currentState;

			CrewManager.instance.NewCrew (crewName.text, privilege, CrewManager.defaultCrewSize);
		}
	}

	public void CancelButton ()
	{
		GetComponent<PanelHideShow> ().Hide ();
		ModalBlock.instance.Hide ();
	}

	public void MakeCrewSuccess (int id)
	{
		MyUtils.Log ("crew made! id = " + id);
		// These strings match the names of methods on this dialog that handle the join result.
		CrewManager.instance.messageOnResult = gameObject;
		CrewManager.instance.successMessage = "JoinCrewSuccess";
		CrewManager.instance.failMessage = "JoinCrewFailed";
		CrewManager.instance.JoinCrew (id);
	}

	public void MakeCrewFailed (string errorMessage)
	{
		if (errorMessage == "Crew exists")
			errorText.text = "<color=red>Crew name is in use. Please choose a different one.</color>";
		else
			errorText.text = "<color=red>" + errorMessage + "</color>";
		okButton.Enable ();
	}

	public void JoinCrewSuccess ()
	{
		// Gold is deducted only after the join succeeds.
		Player.instance.gold -= (int)@global.newCrewCost;
		CrewManager.instance.messageOnResult = gameObject;
		CrewManager.instance.successMessage = "ChangePrivSuccess";
		CrewManager.instance.failMessage = "ChangePrivFailed";
		CrewManager.instance.ChangePrivilege (Player.instance.playerName, 2);
	}

	public void JoinCrewFailed (string errorMessage)
	{
		errorText.text = "<color=red>" + errorMessage + "</color>";
		okButton.Enable ();
	}

	public void ChangePrivSuccess ()
	{
		MyUtils.Log ("change priv success");
		CrewManager.instance.GetCurrentCrew ();
		GetComponent<PanelHideShow> ().Hide ();
		ModalBlock.instance.Hide ();
	}

	public void ChangePrivFailed (string errorMessage)
	{
		MyUtils.Log ("change priv failed");
		errorText.text = "<color=red>" + errorMessage + "</color>";
		okButton.Enable ();
	}
}

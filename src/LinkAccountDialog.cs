/*
 * Dialog for getting an account link code. GetLinkCodeButton disables both buttons and asks
 * ServerManager for a code. CodeRetrieved closes the dialog and shows the lowercased code in a
 * popup. RetrieveFailed shows the error and re-enables the buttons so the player can retry.
 */
using UnityEngine;

public class LinkAccountDialog : MonoBehaviour {
	public SimpleButton getLinkCodeButton;
	public SimpleButton enterLinkCodeButton;
	public SimpleButton cancelButton;
	public TMPro.TextMeshProUGUI errorText;
	public static LinkAccountDialog instance;

	void Start() {
		instance = this;
	}

	public void Show() {
		GetComponent<PanelHideShow> ().ShowAll ();
	}
	public void GetLinkCodeButton() {
		getLinkCodeButton.Disable ();
		enterLinkCodeButton.Disable ();
		ServerManager.instance.GetAccountLinkCode ();
	}
	public void CodeRetrieved(string linkCode) {
		Close ();
		NotifyPopup.instance.Show ("Your link code is: <color=yellow>" + linkCode.ToLower() + "</color>. Start a <color=white>new account</color> on the device you wish to link this account to, then go to the <color=white>settings menu</color> on the new account and enter this code.");
	}
	public void RetrieveFailed(string errorMessage) {
		errorText.text = errorMessage;
		getLinkCodeButton.Enable ();
		enterLinkCodeButton.Enable ();
	}
	public void EnterLinkCodeButton() {
		Close ();
		NotifyPopup.instance.ShowEnterLink ();
	}

	public void Close() {
		GetComponent<PanelHideShow>().HideAll ();
	}
}

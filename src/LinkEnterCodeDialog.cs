/*
 * Dialog where the player enters a link code. Show disables HotkeyManager only if it was enabled,
 * and remembers that so Close can re-enable it. LinkButton asks for confirmation through
 * NotifyPopup, naming LinkAccountYes and LinkAccountNo on this object as the answers. Yes sends
 * the code to ServerManager; success closes the dialog and forces a save-and-quit, while failure
 * re-enables the buttons.
 */
using UnityEngine;

public class LinkEnterCodeDialog : MonoBehaviour {
	public SimpleButton linkButton;
	public SimpleButton closeButton;
	public UnityEngine.UI.InputField input;
	public static LinkEnterCodeDialog instance;
	public TMPro.TextMeshProUGUI errorText;
	private string accountCode = string.Empty;
	private bool hotkeyDisabled;
	
	public void Show() {
		if (HotkeyManager.instance && !HotkeyManager.instance.disabled) {
			hotkeyDisabled = true;
			HotkeyManager.instance.Disable ();
		}
		instance = this;
		GetComponent<PanelHideShow> ().ShowAll ();
	}
	public void Close() {
		if (hotkeyDisabled)
			HotkeyManager.instance.Enable ();
		hotkeyDisabled = false;
		GetComponent<PanelHideShow>().HideAll ();
	}
	public void LinkButton() {
		accountCode = input.text;
		// Only the length is checked, so any 12 characters pass.
		if (accountCode.Length != 12)
			errorText.text = "Please enter a 12 digit code";
		else {
			linkButton.Disable ();
			closeButton.Disable ();
			NotifyPopup.instance.ShowConfirmation("Are you sure?","<color=red>Warning: this account will be replaced with the one you retrieved the code from.",gameObject,"LinkAccountYes","LinkAccountNo");
		}
	}
	public void LinkAccountYes() {
		ServerManager.instance.LinkToAnotherAccount (accountCode);
	}
	public void LinkAccountNo() {
		linkButton.Enable ();
		closeButton.Enable ();
	}
	public void LinkAccountSuccess() {
		Close ();
		NotifyPopup.instance.ShowForceNavigate ("Link Completed","Account linking successful. The game will now refresh.","saveAndQuit");
	}
	public void LinkAccountFailed(string error) {
		linkButton.Enable ();
		closeButton.Enable ();
		errorText.text = error;
	}
}

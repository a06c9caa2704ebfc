/*
 * Runs a three-step password recovery dialog that asks for an email, then a recovery code, then a
 * new password. OkButton reads the current mode and sends that step's request through
 * loginMenu.instance. For the first two steps it then parks the dialog in WAIT. The public result
 * methods (CodeSent, PlayerNotFound, CodeIncorrect, CodeAccepted, PasswordAccepted, OtherError)
 * set the text and the next mode. waitingFrom records which step issued the pending request, so a
 * generic error can return to it. Every time the panel is enabled it restarts at the email step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;


public class LostPasswordDialog : MonoBehaviour
{

    /// <summary>
    /// OkButton has no case for WAIT, so pressing OK while a request is pending does nothing.
    /// </summary>
    public enum modes { GET_EMAIL, GET_CODE, RESET_PASSWORD, WAIT };

    public static LostPasswordDialog instance;
    
    public modes mode = modes.GET_EMAIL;

    /// <summary>
    /// Only read by OtherError, to leave WAIT and return to the step that sent the request.
    /// </summary>
    private modes waitingFrom = modes.GET_EMAIL;

	public TextMeshProUGUI message;
    public TextMeshProUGUI inputTitle;
    public TextMeshProUGUI errorText;

    public GameObject okButton;
    public InputField input;

    public TextMeshProUGUI input2Title;
    public InputField input2;


	void Awake()
	{
		instance = this;
	}

	void Start ()
	{
        // Repeats the OnEnable reset so the fields start on the email step.
        OnEnable();
    }

    void OnEnable()
    {
        mode = modes.GET_EMAIL;

        message.text = "Please enter your email address.";
        inputTitle.text = "Email:";
        input2Title.gameObject.SetActive(false);
        // Hides the second field's parent container, not just the field, so its whole row
        // disappears.
        input2.transform.parent.gameObject.SetActive(false);
    }
	
    public void CancelButton()
    {
        ModalBlock.instance.Hide();
        GetComponent<PanelHideShow>().Hide();
    }

    public void OkButton()
    {
        switch (mode)
        {

            case modes.GET_EMAIL:
                waitingFrom = mode;
                loginMenu.instance.sendRecoveryCodeFunct(input.text);
                mode = modes.WAIT;
                break;

            case modes.GET_CODE:
                message.text = "Verifying recovery code...";
                waitingFrom = mode;
                StartCoroutine(loginMenu.instance.VerifyRecoveryCode(input.text));
                mode = modes.WAIT;
                break;

            // Unlike the other steps, this does not enter WAIT, so a failure reported through
            // OtherError leaves the dialog on RESET_PASSWORD and OK resends.
            case modes.RESET_PASSWORD:
                message.text = "Verifying password...";
                loginMenu.instance.changePasswordRecoveryCode(input.text, input2.text);
                break;

        }
    }

    public void CodeSent()
    {
        message.text = "Check your email for a recovery code and enter it below.";
        inputTitle.text = "Code:";
        input.text = String.Empty;
        errorText.text = String.Empty;

        mode = modes.GET_CODE;
    }

    public void PlayerNotFound()
    {
        errorText.text = "Player not found. Please re-enter your email address.";
        // The typed email is kept so the user can correct it.
        mode = modes.GET_EMAIL;
    }

    public void CodeIncorrect()
    {
        errorText.text = "Incorrect code. Please try again.";
        mode = modes.GET_CODE;
        okButton.SetActive(true);
    }

    public void CodeAccepted()
    {
        errorText.text = String.Empty;
        message.text = "Code verified!\nPlease enter a new password.";
        input.text = String.Empty;
        input2.text = String.Empty;
        input2.transform.parent.gameObject.SetActive(true);
        input2Title.gameObject.SetActive(true);
        inputTitle.text = "Password:";

        mode = modes.RESET_PASSWORD;
    }

    public void PasswordAccepted()
    {
        LoginManager.instance.SetLoginMessage("Password changed! Please login again.");
        // input2 holds the second password entry sent in the reset step; it is passed on as the
        // new password.
        LoginManager.instance.PasswordChanged(input2.text);
        ModalBlock.instance.Hide();
        GetComponent<PanelHideShow>().Hide();
    }

    public void OtherError(string error)
    {
        errorText.text = error;
        // A mode other than WAIT is left as is; e.g. a failed code check goes from WAIT back to
        // GET_CODE, so OK verifies again.
        if (mode == modes.WAIT)
            mode = waitingFrom;
    }
}

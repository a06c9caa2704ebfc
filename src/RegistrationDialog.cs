/*
 * Account registration form. Awake switches the form between an access-key layout and an email
 * layout. RegisterButton cleans the user name, validates the fields in order and, in email mode,
 * passes them to LoginManager. The answer comes back through RegistrationComplete, which hides the
 * dialog and its modal block, or RegistrationFailed, which shows the message.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;  // include this package for Regex.

public class RegistrationDialog : MonoBehaviour {

    public static RegistrationDialog instance;

    public InputField userName;
    public InputField password;
    public InputField passConfirm;
    public TextMeshProUGUI emailHeader1;
    public TextMeshProUGUI emailHeader2;
    public TextMeshProUGUI accessKeyHeader;
    public InputField email;
    public InputField emailConfirm;
    public InputField accessKey;
    /// <summary>
    /// Read by Awake for the layout and by RegisterButton for which fields to check.
    /// </summary>
    public bool accessKeyEnabled = true;

    public TextMeshProUGUI errorMessage;

    void Awake () {
        instance = this;
        errorMessage.text = string.Empty;
        if (accessKeyEnabled) {
            emailHeader1.gameObject.SetActive (false);
            emailHeader2.gameObject.SetActive (false);
            accessKeyHeader.gameObject.SetActive (true);
            // Hides each field's parent so the whole container goes, not just the input.
            email.transform.parent.gameObject.SetActive (false);
            emailConfirm.transform.parent.gameObject.SetActive (false);
            accessKey.transform.parent.gameObject.SetActive (true);
        } else {
            emailHeader1.gameObject.SetActive (true);
            emailHeader2.gameObject.SetActive (true);
            accessKeyHeader.gameObject.SetActive (false);
            email.transform.parent.gameObject.SetActive (true);
            emailConfirm.transform.parent.gameObject.SetActive (true);
            accessKey.transform.parent.gameObject.SetActive (false);
        }
    }

    void OnEnable () {
        // The shared KeyButton is off while this dialog is active and back on when it is disabled.
        KeyButton.instance.enabled = false;
    }

    void OnDisable () {
        KeyButton.instance.enabled = true;
    }

    public void RegisterButton () {
        bool allSet = true;
        string text = userName.text.Trim ();

        // Strips everything but letters, digits, underscore and dot, so " jo hn!" becomes "john",
        // and writes the cleaned name back to the field.
        Regex rgx = new Regex ("[^a-zA-Z0-9_.]");
        text = rgx.Replace (text, string.Empty);
        userName.text = text;

        errorMessage.text = string.Empty;
        // Only the first failing check reports; the email fields are checked only when the access
        // key is off.
        if (userName.text == string.Empty) {
            errorMessage.text = "Please enter a user name";
            allSet = false;
        } else if (password.text == string.Empty) {
            errorMessage.text = "Please enter a password.";
            allSet = false;
        } else if (password.text.Length < 6) {
            errorMessage.text = "Passwords must be 6 characters long.";
            allSet = false;
        } else if (password.text != passConfirm.text) {
            allSet = false;
            errorMessage.text = "Entered passwords do not match.";
        } else if (accessKeyEnabled) {
            MyUtils.Log ("access key lentgh = " + accessKey.text.Length);
            // Any key shorter than 44 characters is rejected; anything 44 or longer passes.
            if (accessKey.text.Length < 44) {
                allSet = false;
                errorMessage.text = "Please paste your access key (copy from email and use Ctrl-V to paste)";
            }
        } else if (email.text == string.Empty) {
            allSet = false;
            errorMessage.text = "Please enter a valid email address.";
        } else if (email.text != emailConfirm.text) {
            errorMessage.text = "Entered email addresses do not match";
            allSet = false;
        }

        // Runs even after an earlier failure, so a bad word's message replaces any earlier one.
        string badWord = BadWords.ContainsBadWord (userName.text);
        if (badWord != string.Empty) {
            allSet = false;
            errorMessage.text = "Your username cannot contain the word '" + badWord + "'!";
        }

        if (allSet) {
            if (!accessKeyEnabled)
                LoginManager.instance.AuthenticateRegistration (userName.text, password.text, email.text);
        }
    }

    public void RegistrationComplete () {
        ModalBlock.instance.Hide ();
        GetComponent<PanelHideShow> ().Hide ();
    }

    public void RegistrationFailed (string message) {
        errorMessage.text = message;
    }

    public void CancelButton () {
        ModalBlock.instance.Hide ();
        GetComponent<PanelHideShow> ().Hide ();
    }
}

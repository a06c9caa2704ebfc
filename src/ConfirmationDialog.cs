/*
 * A general yes/no modal that reports the choice by sending a method name to a target GameObject.
 * Show stores the target and both method names and enables the buttons. Either answer disables
 * both buttons, closes the dialog and then sends the matching message when a target and name are
 * set.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using MyBox;
using UnityEngine.UI;
 
public class ConfirmationDialog : MonoBehaviour {

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI bodyText;

    public GameObject headerObj;

    public GameObject toMessage;
    public SimpleButton yesButton;
    public SimpleButton noButton;

    public string yesMessage;
    public string noMessage;

	public void Show (string header, string body, GameObject target, string onYes, string onNo) {
        toMessage = target;
        yesMessage = onYes;
        noMessage = onNo;
        noButton.Enable();
        yesButton.Enable();

		GetComponent<PanelHideShow>().Show ();
        GameCanvas.instance.ShowModalBlock ();
        ModalBlock.instance.transform.SetAsLastSibling ();
        transform.SetAsLastSibling ();

        // Only an exactly empty header hides the header object.
        if (header == string.Empty) {
            headerObj.SetActive (false);
        } else {
            headerText.text = header;
        }
        bodyText.text = body;
	}

	public void Close () {
        GetComponent<PanelHideShow>().Hide ();
        ModalBlock.instance.Hide ();
	}

    public void ConfirmYes () {
        Close();
        noButton.Disable();
        yesButton.Disable();
        // DontRequireReceiver means no error is raised if the target has no such method. A null
        // target or an empty name skips sending entirely.
        if (toMessage != null && yesMessage != string.Empty)
            toMessage.SendMessage(yesMessage, null, SendMessageOptions.DontRequireReceiver);
    }

    public void ConfirmNo () {
        noButton.Disable();
        yesButton.Disable();
        Close();
        if (toMessage != null && noMessage != string.Empty)
            toMessage.SendMessage(noMessage, null, SendMessageOptions.DontRequireReceiver);
    }
}

/*
 * A generic message popup. Show fills the header, body and button text and shows the panel over
 * the modal block, and Close hides both and sends the stored message to the object passed in, if
 * there is one.
 */
using UnityEngine;
using TMPro;

public class PopupDialog : MonoBehaviour {
	public GameObject headerObj;
	public TextMeshProUGUI headerText;
	public TextMeshProUGUI bodyText;
	public TextMeshProUGUI buttonText;
	public SimpleButton okButton;
	GameObject objToMessage;
	string objMessage;

	public void Show(string header, string body, string button = "", bool showButton = true, GameObject notifyWhenClosed = null, string message = ""){
		objToMessage = notifyWhenClosed;
		objMessage = message;
		GetComponent<PanelHideShow>().Show();
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();
		// An empty header hides the header object.
		if(header == string.Empty){
			headerObj.SetActive(false);
		} else {
			
			headerText.text = header;
		}

		bodyText.text = body;

		// An empty button label leaves the text from earlier use in place.
		if(button != string.Empty){			
			buttonText.text = button;
		} 
		if(showButton){
			okButton.gameObject.SetActive(true);
		} else {
			okButton.gameObject.SetActive(false);
		}
	}

	public void Close(){
		GetComponent<PanelHideShow>().HideAll();
		// Only sends the message when an object was given; the message name is sent as passed to
		// Show.
		if(objToMessage){
			objToMessage.SendMessage(objMessage);
		}
	}
}

/*
 * Shows a modal dialog with a header, title and editable text field; closing it can send a named
 * message to a chosen object so the caller learns it was dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using GameBuilder;

public class CopyPasteDialog : MonoBehaviour
{
	public enum modes { COPY, PASTE }

	modes mode;
	private GameObject objToMessage;
	private string objMessage;

	public string text;
	public TextMeshProUGUI headerText;
	public TextMeshProUGUI titleText;
	public InputField inputField;

	public void Show(string header, string title, string content, modes dialogMode, GameObject toMessage, string message)
	{
		GetComponent<PanelHideShow>().Show();
		GameCanvas.instance.ShowModalBlock();
		// The modal block is raised first and this panel after it, so the dialog sits directly
		// above the block.
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

		titleText.text = title;
		headerText.text = header;

		mode = dialogMode;
		objToMessage = toMessage;
		objMessage = message;

		inputField.text = content;
		inputField.ActivateInputField();
	}

	public void Close()
	{
		GetComponent<PanelHideShow>().Hide();
		GameCanvas.instance.HideModalBlock();

		// Nothing is sent when no target object or no message name was given.
		if (objToMessage && !string.IsNullOrEmpty(objMessage))
		{
			objToMessage.SendMessage(objMessage);
		}
	}

}

/*
 * Composes mail to a crew or a player. Show clears the fields and, when no recipient is given,
 * shows the to field in place of the title; hotkeys stay off until Close. Crew mail is sent and
 * the dialog closes at once. Player mail stays open until SendMailSuccess closes it or
 * SendMailFailure shows the error.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SendMailDialog : MonoBehaviour
{
	public static SendMailDialog instance;
	public enum modes {CREW, PLAYER};
	public modes mode;
	public string target;
	public TextMeshProUGUI titleText;
	public InputField titleInput;
	public InputField messageInput;
	public TextMeshProUGUI errorText;
	public InputField toInput;

	public void Show (modes mailMode, string mailTo)
	{
		toInput.text = string.Empty;
		target = string.Empty;
		instance = this;
		HotkeyManager.instance.Disable();
		// An empty mailTo leaves target empty, so in player mode the recipient is read from
		// toInput at send time.
		if(mailTo == string.Empty)
		{
			toInput.transform.parent.gameObject.SetActive(true);
			titleText.gameObject.SetActive(false);
		}else{
			target = mailTo;
			toInput.transform.parent.gameObject.SetActive(false);
			titleText.gameObject.SetActive(true);
		}
		mode = mailMode;
		titleInput.text = string.Empty;
		messageInput.text = string.Empty;
		if(mode == modes.CREW)
		{
			titleText.text = "mail to all members of \n<color=white>"+target+"</color>";
		}else{
			titleText.text = "mail to:\n<color=white>"+target+"</color>";
		}
		GetComponent<PanelHideShow>().Show();
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();
	}

	public void SendButton ()
	{
		if(messageInput.text == string.Empty)
		{
			errorText.text = "Please enter a message to send.";
			MyUtils.FadeText(errorText, 0.5f, 2f);
		}else{
			if(mode == modes.CREW)
			{
				CrewManager.instance.Mail(target, titleInput.text, messageInput.text, "crew_mail", false);
				Close();
			}else{
				// The to field is read only when it is visible, so a recipient given to Show is
				// kept otherwise.
				if(toInput.transform.parent.gameObject.activeSelf)
				{
					target = toInput.text;
				}
				if(target == string.Empty)
				{
					errorText.text = "Please enter a player name to send the message to.";
					MyUtils.FadeText(errorText, 0.5f, 2f);
				}else{
					string title = titleInput.text;
					// In both the title and the message, slashes and backslashes are removed and
					// double quotes become single quotes before sending.
					title = title.Replace("/", string.Empty);
					title = title.Replace(@"\", string.Empty);
					title = title.Replace(@"""", "'");

					string message = messageInput.text;
					message = message.Replace("/", string.Empty);
					message = message.Replace(@"\", string.Empty);
					message = message.Replace(@"""", "'");

					ServerManager.instance.SendMail(target, title, message, "player_mail");
				}
			}
		}
	}

	public void Close ()
	{
		HotkeyManager.instance.Enable();
		GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide();
	}

	public void SendMailSuccess()
	{
		Close();
	}

	public void SendMailFailure(string errorMessage)
	{
		// This one server message is replaced with a readable one that names the recipient. Any
		// other message is shown as is.
		if(errorMessage == "Cannot find user_to")
		{
			errorMessage = "Unknown player: "+target;
		}
		errorText.text = errorMessage;
		MyUtils.FadeText(errorText, 0.5f, 2f);
	}
}

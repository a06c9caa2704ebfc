/*
 * Shown only when logging is enabled. A click asks for confirmation, passing this object and the
 * name BugYes as the callback, and BugYes starts the support request.
 */
using UnityEngine;

public class BugButton : MonoBehaviour
{
	void Start()
	{
		if (!@global.logsEnabled) gameObject.SetActive(false);
	}

	public void OnClick()
	{
		NotifyPopup.instance.ShowConfirmation("Bug Report", "Would you like to report a bug? This will open your email service and attach debug information to the email.", gameObject, "BugYes", string.Empty); 
	}

	public void BugYes()
	{
		LogManager.instance.CSRequest();
	}

	public void MailLogs()
	{
		LogManager.instance.SendEmail();
	}

}

/*
 * Displays one received mail and runs the action it offers. Configure picks buttons by mail type
 * and builds the rich-text header and body. Accepting a crew invite is a chain of callbacks. A
 * confirmation popup names JoinCrewConfirmed, which hands CrewManager this object and the names of
 * the methods to call on failure or success. Leaving the current crew then leads to joining the
 * crew whose id is the first token of mail.items. A successful join deletes the mail, saves, and
 * loads the crew scene.
 */
using UnityEngine;
using TMPro;


public class MailItem : MonoBehaviour
{

    public Mail mail;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;
    public SimpleButton actionButton;
    public SimpleButton replyButton;

    public void Configure()
    {
        if (mail.type == "crew_invite")
        {
            actionButton.gameObject.SetActive(true);
            actionButton.GetComponentInChildren<TextMeshProUGUI>().text = "accept invite";
        }
        else
        {
            actionButton.gameObject.SetActive(false);
        }
        if (mail.type == "player_mail")
        {
            replyButton.gameObject.SetActive(true);
        }
        else
        {
            replyButton.gameObject.SetActive(false);
        }
        titleText.text = "Mail from <color=purple>" + mail.user_from + "</color>:";
        string message = string.Empty;
        // An empty title is skipped so the body is not preceded by a blank line.
        if (mail.title != string.Empty)
        {
            message += "<color=white>" + mail.title + "</color>\n";
        }
        // Turns escaped slashes such as "a\/b" back into "a/b".
        message += mail.message.Replace("\\/", "/");
        messageText.text = message;
    }

    public void DeleteButton()
    {
        MailManager.instance.DeleteMail(mail);
        EventsPopup.instance.DeleteMail(this);
    }

    public void ActionButton()
    {
        if (mail.type == "crew_invite")
        {
            // The popup is given this object and the method name JoinCrewConfirmed to run if the
            // player confirms.
            NotifyPopup.instance.ShowConfirmation("Join Crew?", "Are you sure you wish to join this crew? You will leave your current crew if you have one.", gameObject, "JoinCrewConfirmed", string.Empty);
        }
    }

    public void ReplyButton()
    {
        NotifyPopup.instance.ShowMail(SendMailDialog.modes.PLAYER, mail.user_from_alias);
    }

    public void JoinCrewConfirmed()
    {
        CrewManager.instance.messageOnResult = gameObject;
        CrewManager.instance.failMessage = "LeaveCrewFailed";
        CrewManager.instance.successMessage = "LeaveCrewSuccess";
        CrewManager.instance.LeaveCrew();
    }

    public void LeaveCrewFailed(string errorMessage)
    {
        // Having no crew counts as a successful leave, so a player without a crew goes straight to
        // joining.
        if (errorMessage == "Not in crew")
        {
            LeaveCrewSuccess();
        }
        else
        {
            MyUtils.LogError("Unable to leave crew");
            NotifyPopup.instance.Show("Error: failed when trying to leave your current crew");
        }
    }

    public void LeaveCrewSuccess()
    {

        string[] items = mail.items.Split(' ');
        // items is split on spaces and the first token must be a number; e.g. "42 7" gives crew
        // 42, while a non-numeric token makes int.Parse throw.
        int crewID = int.Parse(items[0]);

        CrewManager.instance.messageOnResult = gameObject;
        CrewManager.instance.failMessage = "JoinCrewFailed";
        CrewManager.instance.successMessage = "JoinCrewSuccess";
        CrewManager.instance.JoinCrew(crewID);
    }

    public void JoinCrewSuccess()
    {
        MailManager.instance.DeleteMail(mail);
        EventsPopup.instance.DeleteMail(this);
        // Saves before leaving the scene so the join is persisted before the crew level loads.
        PlayerSaveManager.instance.SaveImmediately(false);
        LevelManager.instance.LoadLevelFade("crew");
    }

    public void JoinCrewFailed(string errorMessage)
    {
        NotifyPopup.instance.Show("Unable to join this crew: " + errorMessage);
    }
}

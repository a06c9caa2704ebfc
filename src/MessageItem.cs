/*
 * Renders one chat message into text fields. When headerText is assigned, the header shows a
 * relative age and the sender, the body goes into messageText, and a delete button is shown or
 * hidden. When headerText is absent, one line is built from a grey local timestamp, a linked
 * sender name and the text. The stored text is decoded from the form MessagesPanel posts.
 * Optionally the row is resized to fit the text.
 */
using UnityEngine;
using TMPro;
using System;


public class MessageItem : MonoBehaviour 
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI messageText;
    public GameObject deleteButton;
    public MessageData myData;
    public bool resizeBox = false;
    /// <summary>
    /// Added to the text's preferred height when resizing; the default shrinks the row by 5 units.
    /// </summary>
    public float resizeFudge = -5;

    public void Configure(MessageData message)
    {
        myData = message;

        if (headerText)
        {

            // Only the largest non-zero unit is shown; e.g. 0 days, 3 hours, 40 minutes gives "3
            // hours ago", and 15 seconds or less gives "Just now".
            TimeSpan delta = SystemTime.DeltaSpan(message.timeStamp);

            string displayTime = string.Empty;
            if (delta.Days > 0)
            {
                displayTime += delta.Days + " days ago from ";
            }
            else if (delta.Hours > 0)
            {
                displayTime += delta.Hours + " hours ago from ";
            }
            else if (delta.Minutes > 0)
            {
                displayTime += delta.Minutes + " minutes ago from ";
            }
            else if (delta.Seconds > 15)
            {
                displayTime += delta.Seconds + " seconds ago from ";
            }
            else
            {
                displayTime += "Just now from ";
            }

            displayTime += "<color=white>" + message.sender_alias + "</color>:";

            headerText.text = displayTime;


            // Only configure delete button if the message has been posted already and we're in the crew panel
            if ( myData.id != 0 && CrewSceneManager.instance && CrewSceneManager.instance.myMember.CanDeletePost(message))
            {
                deleteButton.SetActive(true);
            }
            else
            {
                deleteButton.SetActive(false);
            }
            
        }

        string myText = message.message;
        // Undoes the posting encoding: backslashes are dropped, and backticks, which stood for
        // slashes, become slashes again.
        myText = myText.Replace("\\", string.Empty);
        myText = myText.Replace('`', '/');

        // A 24-hour local time such as "14:05:09", drawn in grey.
        string localTime = "<#777777>[" + message.timeStamp.ToString("H:mm:ss") + "]</color> ";


        if (headerText)
        {
            messageText.text = myText;
        }
        else
        {
            // These three aliases get a red name; every other sender is white.
            if (message.sender_alias == "staff_alpha" || message.sender_alias == "staff_bravo" || message.sender_alias == "staff_charlie")
            {
                messageText.text = localTime + "<color=red><link=1>" + message.sender_alias + ":</link> </color>" + myText;
            }
            else
            {
                messageText.text = localTime + "<color=white><link=1>" + message.sender_alias + ":</link> </color>" + myText;
            }

        }

        if (resizeBox)
        {
            // The mesh is rebuilt first so the preferred height reflects the text just assigned.
            messageText.ForceMeshUpdate();
            float preferredHeight = UnityEngine.UI.LayoutUtility.GetPreferredHeight(messageText.rectTransform);
            RectTransform parentRectTransform = GetComponent<RectTransform>();
            // e.g. a preferred height of 60 with the default fudge of -5 gives a row 55 high.
            float newHeight = preferredHeight + resizeFudge;
            parentRectTransform.sizeDelta = new Vector2(parentRectTransform.rect.width, newHeight);
        }

    }

    public void DeleteButton()
    {
        if(MessagesPanel.crewInstance)
            MessagesPanel.crewInstance.DeleteMessage(this);
    }

    public void CheckLink()
    {
    }

}

/*
 * A chat panel that works in two modes: crew chat through CrewManager, or room chat through
 * ServerManager. The two panels register as crewInstance and popupInstance. Enabling one
 * deactivates the other, and Close reactivates it. The first fetch calls GetMessages with 1, and
 * PollMessages repeats GetMessages with 0 every pollTime seconds. Results arrive through
 * MessagesRecieved and MessagesFailed and are merged by message id. PostMessage sends the encoded
 * text and queues a local MessageItem in postMessages. MessagePostSucceeded and MessagePostFailed
 * each take the oldest queued item, so results are matched to posts in the order they were sent.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessagesPanel : MonoBehaviour
{

    public enum Modes { CREW, GLOBAL };

    public Modes mode = Modes.CREW;
    public static MessagesPanel crewInstance;
    public static MessagesPanel popupInstance;

    public ItemListManager itemList;
    public InputField input;
    public MessageItem messagePrefab;
    public MessageData messageDataPrefab;
    public TextMeshProUGUI errorText;
    /// <summary>
    /// Set once the first full fetch has been requested, so re-enabling only polls instead of
    /// fetching everything again.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// When set, the next OnEnable clears the list and repeats the first full fetch.
    /// </summary>
    public bool clearMessages = false;
    public int room = 0;

    /// <summary>
    /// Posts awaiting a server result, oldest first; created lazily in PostMessage.
    /// </summary>
    private List<MessageItem> postMessages;

    /// <summary>
    /// Seconds between poll requests.
    /// </summary>
    public float pollTime = 5f;


    void Start()
    {
        if (mode == Modes.CREW)
        {
            // Which static slot is used depends only on mode, so a second panel of the same mode
            // replaces the first.
            crewInstance = this;
        }
        else
        {
            popupInstance = this;
        }

        itemList.ClearItems();

        if (mode == Modes.CREW)
        {
            if (CrewSceneManager.instance.inCrew)
            {
                CrewManager.instance.GetMessages(1);
                StartCoroutine(PollMessages());
                initialized = true;
            }
            else
            {
                errorText.text = "You are currently not in a crew.";
            }
            // The error text fades out either way; it stays empty when the player is in a crew.
            MyUtils.FadeText(errorText, 0.5f, 2f);
        }
        else
        {
            ServerManager.instance.GetMessages(1, room);
            StartCoroutine(PollMessages());
            initialized = true;
        }       

        // Android skips auto-focusing the field, which would otherwise open the keyboard at once.
        if (Application.platform != RuntimePlatform.Android)
        {
            input.Select();
            input.ActivateInputField();
        }
    }

    public void Show()
    {
        GetComponent<PanelHideShow>().ShowAll();
        if (isActiveAndEnabled && (mode == Modes.GLOBAL || CrewSceneManager.instance.inCrew))
        {
            // Stops any running poll before starting one, so only one polling loop stays active.
            StopAllCoroutines();
            StartCoroutine(PollMessages());
        }
        if (CameraController.instance)
        {
            CameraController.instance.controlsEnabled = false;
        }
    }

    void OnEnable()
    {

        
        // Make sure there isnt another messagesPanel that's open!
        switch (mode)
        {
            case Modes.CREW:
                if (popupInstance)
                {
                    popupInstance.gameObject.SetActive(false);
                }
                break;

            case Modes.GLOBAL:
                if (crewInstance)
                {
                    crewInstance.gameObject.SetActive(false);
                }
                break;
        }

        // Clears any error left over from the last time the panel was open.
        errorText.text = string.Empty;

        // If this flag is set the we are coming from the leaderboard and need to clear and repopulate our list
        if (clearMessages)
        {
            itemList.ClearItems();
            StopCoroutine(PollMessages());
            initialized = false;
            clearMessages = false;
        }

        if (mode == Modes.CREW)
        {
            if (CrewSceneManager.instance.inCrew)
            {
                if (!initialized)
                {
                    CrewManager.instance.GetMessages(1);
                }
                StopCoroutine(PollMessages());
                StartCoroutine(PollMessages());
            }
            else
            {
                errorText.text = "You are currently not in a crew.";
                MyUtils.FadeText(errorText, 0.5f, 2f);
            }
        }
        else
        {
            if (!initialized)
            {
                ServerManager.instance.GetMessages(1, room);
            }
            StopCoroutine(PollMessages());
            StartCoroutine(PollMessages());

            // Hotkeys are disabled only in global mode; Close re-enables them in both modes.
            HotkeyManager.instance.Disable();
        }

        itemList.ResetView();
        itemList.ScrollToEnd();

    }


    public void MessagesFailed(string errorMessage)
    {
        errorText.text = errorMessage;
        MyUtils.FadeText(errorText, 0.5f, 2f);
    }

    public void MessagesRecieved(List<MessageData> newMessages)
    {

        // go through the new messages and see which ones are already in our list
        for (int i = 0; i < newMessages.Count; i++)
        {

            // Loop through messages and see if this message is already posted
            bool found = false;
            // Linear search by id: a message already listed is reconfigured in place, which also
            // refreshes its relative age.
            for (int j = 0; j < itemList.items.Count; j++)
            {
                MessageItem thisItem = itemList.items[j].GetComponent<MessageItem>();
                if (thisItem.myData.id == newMessages[i].id)
                {
                    found = true;
                    thisItem.Configure(newMessages[i]);
                    break;
                }
            }

            if (!found)
            {
                
                MessageItem newMessage = Instantiate(messagePrefab);
                // The data object is parented under the new row, so destroying the row destroys
                // its data with it.
                newMessages[i].transform.SetParent(newMessage.transform);

                newMessage.Configure(newMessages[i]);

                itemList.AddItem(newMessage.gameObject, 0, 0);
            }


        }

        // Scrolls only when something arrived, so an empty poll does not jump the view.
        if (newMessages.Count > 0)
        {

            itemList.ScrollToEnd();
        }

    }

    public void DeleteMessage(MessageItem message)
    {
        CrewManager.instance.DeleteMessage(message.myData.id);
        itemList.RemoveItem(message.gameObject);
    }

    public void PostMessage()
    {
        if (input.text != string.Empty)
        {
            // On desktop, a post is sent only when Submit or Return was pressed this frame; on
            // Android and iOS every call sends.
            if (Input.GetButtonDown("Submit") || Input.GetKeyDown(KeyCode.Return) || global.gameMode == global.gameModes.ANDROID || global.gameMode == global.gameModes.IOS)
            {
                string text = input.text;
                // Slashes are sent as backticks and backslashes are stripped;
                // MessageItem.Configure turns backticks back into slashes. Double quotes become
                // single quotes.
                text = text.Replace("/", "`");
                text = text.Replace("\\", string.Empty);
                text = text.Replace("\"", "'");
                text = BadWords.Clean(text);

                MyUtils.Log("posting text = " + text);

                JSONObject pkt = new JSONObject();
                pkt.AddField("text", text);
                pkt.AddField("type", 0);

                if (mode == Modes.CREW)
                {
                    CrewManager.instance.PostMessage(pkt);
                }
                else
                {
                    ServerManager.instance.PostMessage(pkt, room);
                }

                if (postMessages == null)
                {
                    postMessages = new List<MessageItem>();
                }
                // The local copy is not listed yet; MessagePostSucceeded adds it once the server
                // reports an id.
                MessageItem newMessage = Instantiate(messagePrefab);
                MessageData newMessageData = Instantiate(messageDataPrefab);
                newMessageData.transform.SetParent(newMessage.transform);
                newMessageData.message = text;
                newMessageData.sender_alias = Player.instance.displayName;
                newMessageData.sender_name = Player.instance.playerName;
                newMessageData.timeStamp = SystemTime.Now;
                newMessage.Configure(newMessageData);
                // Its id stays 0 until success, which keeps its delete button hidden.
                postMessages.Add(newMessage);


                input.text = string.Empty;
            }
        }

        if ((Application.platform != RuntimePlatform.Android) && (Application.platform != RuntimePlatform.IPhonePlayer))
        {
            input.Select();
            input.ActivateInputField();
        }
    }

    public void MessagePostSucceeded(long messageID)
    {
        // Add it to the itemlist
        if (postMessages != null && postMessages.Count > 0)
        {
            itemList.AddItem(postMessages[0].gameObject, 0, 0);

            // Update its id so we can later delete it if we want
            postMessages[0].myData.id = messageID;
            // Dequeues the oldest pending post, matching results in send order.
            postMessages.Remove(postMessages[0]);
            itemList.ScrollToEnd();
        }

    }

    public void MessagePostFailed(string errorMessage)
    {
        if (postMessages != null && postMessages.Count > 0)
        {
            // A failed post's local row is destroyed and never reaches the list.
            Destroy(postMessages[0].gameObject);
            postMessages.RemoveAt(0);
        }
        errorText.text = errorMessage;
        MyUtils.FadeText(errorText, 0.5f, 2f);
    }

    /// <summary>
    /// Each cycle starts a fresh coroutine at its end, so polling runs until StopAllCoroutines is
    /// called, as in Show and Close.
    /// </summary>
    IEnumerator PollMessages()
    {
        yield return new WaitForSeconds(pollTime);
        if (mode == Modes.CREW)
        {
            CrewManager.instance.GetMessages(0);
        }
        else
        {
            ServerManager.instance.GetMessages(0, room);
        }
        StartCoroutine(PollMessages());
    }

    public void Close()
    {
        GetComponent<PanelHideShow>().HideAll();
        // Stops the polling loop while the panel is hidden.
        StopAllCoroutines();

        HotkeyManager.instance.Enable();

        if (CameraController.instance)
        {
            CameraController.instance.controlsEnabled = true;
        }


        // Now enable the other message panel if it exists
        switch (mode)
        {
            case Modes.CREW:
                
                if (popupInstance)
                {
                    popupInstance.gameObject.SetActive(true);
                }
                break;

            case Modes.GLOBAL:
                if (crewInstance)
                {
                    crewInstance.gameObject.SetActive(true);
                }
                break;
        }
    }

    public void ViewPlayer(MissionData playerData)
    {
        NotifyPopup.instance.ShowVision(playerData);
    }
}

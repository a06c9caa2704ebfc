/*
 * Singleton popup of actions for a chat user: Show records the target name, and each action button
 * passes that name on or simply closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatOptions : MonoBehaviour
{
    public static ChatOptions instance;
    public string target;

    void Awake()
    {
        instance = this;
        // Starts hidden, so callers activate the object before they call Show.
        gameObject.SetActive(false);
    }

    void Update()
    {
        HideIfClickedOutside(gameObject);
    }

    void HideIfClickedOutside(GameObject panel)
    {
        // GetMouseButton is true while the button is held, so pressing outside the panel closes it
        // at once.
        if (Input.GetMouseButton(0) && panel.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(panel.GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
        {
            panel.SetActive(false);
        }
    }

    public void Show(string whichTarget)
    {
        GetComponent<PanelHideShow>().Show();
        // The stored name is what the challenge and inspect actions send.
        target = whichTarget;
    }

    public void SendMessageClicked()
    {
        MyUtils.Log("sending private message - target = " + target);
        this.gameObject.SetActive(false);
    }

    public void ChallengeClicked()
    {
        DirectChallengeManager.instance.SendChallenge(target);
        this.gameObject.SetActive(false);
    }

    public void InspectClicked()
    {
        ArenaSceneManager.instance.PlayerInfoRequested(target);
        this.gameObject.SetActive(false);
    }


}

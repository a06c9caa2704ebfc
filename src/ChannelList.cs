/*
 * Chat channel panel that hides itself on any frame where the left mouse button is held outside
 * its rect, as seen by the main camera; choosing a channel only hides it through PanelHideShow.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChannelList : MonoBehaviour
{
    void Update()
    {
        HideIfClickedOutside(gameObject);
    }

    void HideIfClickedOutside(GameObject panel)
    {
        if (Input.GetMouseButton(0) && panel.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(panel.GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
        {
            panel.SetActive(false);
        }
    }

    public void ChangeChannel(string channelName)
    {
        GetComponent<PanelHideShow>().Hide();
    }

}

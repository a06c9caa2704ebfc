/*
 * Chat line that opens the chat options popup for its sender when a click lands on the first link
 * in its text.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using UnityEngine.EventSystems;

public class ChatTextEntry : MonoBehaviour
{
    public TextMeshProUGUI myText;
    public string targetName;

    public void OnPointerClick()
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(myText, Input.mousePosition, Camera.main);
        // FindIntersectingLink returns -1 when the point hits no link, so only the text's first
        // link opens the popup.
        if (linkIndex == 0)
        {
            ChatOptions.instance.gameObject.SetActive(true);
            ChatOptions.instance.Show(targetName);
            // Places the popup one unit below this line and 0.35 units left of it, in world space.
            Vector3 pos = this.transform.position;
            pos.y += -1;
            pos.x += -0.35f;
            ChatOptions.instance.transform.position = pos;
        }
    }
}

/*
 * Labels the build with the global game version on Start and backs the what's-new button and the
 * FAQ button, the latter opening a fixed web page.
 */
using TMPro;
using UnityEngine;

public class VersionGroup : MonoBehaviour
{
    public TextMeshProUGUI versionText;
    public PanelHideShow WhatsNewDialog;

    void Start()
    {
        versionText.text = "version: " + @global.gameVersion;
        
    }

    public void ShowWhatsNew()
    {
        WhatsNewDialog.gameObject.SetActive(true);
        WhatsNewDialog.ShowAll();
    }

    public void ViewFAQButton()
    {
        MyUtils.OpenURL("http://cardgame.example/faq.html");
    }
}

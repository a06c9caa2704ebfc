/*
 * Rating prompt that offers rate, later and never choices on Android and only the rate button
 * elsewhere. Rate and never set the player's rateAppShown flag, while later just closes and leaves
 * the flag unset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RateUsDialog : MonoBehaviour {

    public GameObject rateUsButton;
    public TextMeshProUGUI rateUsText;
    public GameObject laterButton;
    public GameObject neverButton;

    public void Show () {
        gameObject.SetActive (true);
        GetComponent<PanelHideShow> ().ShowAll ();

        if (@global.gameMode == @global.gameModes.ANDROID) {
            laterButton.SetActive (true);
            neverButton.SetActive (true);
            // Only the Android branch relabels the button; other modes keep the existing text.
            rateUsText.text = "Rate Now";
        } else {
            laterButton.SetActive (false);
            neverButton.SetActive (false);
        }
    }

    public void RateButton () {
        if (@global.gameMode == @global.gameModes.ANDROID) {
            // Outside Android the button only sets the flag and closes.
            MyUtils.OpenURL (@global.AndroidAppURL);
        }
        Player.instance.rateAppShown = true; //only pop this up once
        Close ();
    }

    public void LaterButton () {
        Close ();
    }

    public void NeverButton () {
        Player.instance.rateAppShown = true; //only pop this up once
        Close ();
    }


    void Close () {
        GetComponent<PanelHideShow> ().HideAll ();
    }
}

/*
 * Three-step ratings dialog. Show opens on the first panel, NextButton moves to the second and
 * picks mobile or web buttons by game mode. RateButton either leaves for the store or moves to a
 * third panel with instructions for the current web platform. Closing re-runs challenge checks,
 * which lets the readratings step advanced in RateButton be counted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RatingsAboutDialog : MonoBehaviour {

    public GameObject panel1;
    public GameObject panel2;
    public GameObject panel3;

    public GameObject mobileButtons;
    public GameObject webButtons;

    public TextMeshProUGUI instructText;

    public void Show () {
        GetComponent<PanelHideShow> ().ShowAll ();
        // Resets to the first panel each time, since an earlier visit may have left panel 2 or 3
        // active.
        panel1.SetActive (true);
        panel2.SetActive (false);
        panel3.SetActive (false);
    }

    public void NextButton () {
        panel1.SetActive (false);
        panel2.SetActive (true);

        // Android and iOS get the mobile buttons; every other mode gets the web set.
        switch (@global.gameMode) {
            case @global.gameModes.ANDROID:
            case @global.gameModes.IOS:
                mobileButtons.SetActive (true);
                webButtons.SetActive (false);
                break;
            default:
                mobileButtons.SetActive (false);
                webButtons.SetActive (true);
                break;
        }
    }

    public void RateButton () {
        Player.instance.rateAppShown = true; //only pop this up once

        // The step advances whenever rate is pressed, whether or not a rating is actually
        // submitted.
        ChallengeManager.instance.AdvanceStep ("readratings");

        // Modes without a case here leave panel 2 showing and the dialog open.
        switch (@global.gameMode) {
            case @global.gameModes.ANDROID:
                MyUtils.OpenURL (@global.AndroidAppURL);
                Close ();
                break;
            case @global.gameModes.IOS:
                Close ();
                break;
            case @global.gameModes.APP:
                panel2.SetActive (false);
                panel3.SetActive (true);
                instructText.text = "Since you are playing Storm Wars on our website, there is no offical way to rate us. Please consider inviting your friends to play instead!";
                break;
            case @global.gameModes.KONGREGATE:
                panel2.SetActive (false);
                panel3.SetActive (true);
                instructText.text = "You can rate our game on Kongregate by clicking on the <color=white>GAME</color> tab above chat and selecting the star rating you wish to submit.";
                break;

            case @global.gameModes.FACEBOOK:
                panel2.SetActive (false);
                panel3.SetActive (true);
                instructText.text = 
                    "On Facebook, a 'rate recently used apps' widget will sometimes appear on the right bar. When you see it, please give us a rating!";
                break;
        }
    }

    public void ShowForums () {
        MyUtils.OpenURL ("http://www.kongregate.com/forums/32949-storm-wars");
    }

    public void Close () {
        GetComponent<PanelHideShow> ().HideAll ();
        // Skipped when no ChallengeChecker instance exists.
        if (ChallengeChecker.instance)
            ChallengeChecker.instance.CheckChallenges ();
    }
}

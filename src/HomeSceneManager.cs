/*
 * Sets up the home screen when it starts: switches to music track 0 if needed, toggles the
 * new-treasure and new-army markers, runs a paywall check in web modes, and starts a chain of
 * popups. The message of the day appears only while ServerManager.msgShown is false, and setting
 * it keeps it from showing again; shown or skipped, MOTDClosed runs next, shows any
 * arena-disconnect notice, then the daily bonus, and calls ServerManager.BattleEnd. The other
 * methods are button handlers for invites, external pages and level loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomeSceneManager : MonoBehaviour
{
    public static HomeSceneManager instance;

    public GameObject[] newTreasureMarkers;
    public GameObject[] newArmyMarkers;
    public RolloverHighlight[] buttonHighlights;
    public AnimateExposure exposureAnim;
    public PanelHideShow referralProgram;
    public float motdDelay = 0.5f;

    // Use this for initialization
    void Start()
    {
        // The static instance is set in Start, so it is null until this object's Start has run.
        instance = this;

        if (@global.lightningDisabled) Destroy(exposureAnim);

        if (MusicPlayer.instance.TrackPlaying() != 0)
        {
            MusicPlayer.instance.PlayTrack(0);
        }
        if (TreasureManager.instance.CheckNotifyNew() || Player.instance.newChestsAdded)
        {
            for (int i = 0; i < newTreasureMarkers.Length; i++)
            {
                newTreasureMarkers[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < newTreasureMarkers.Length; i++)
            {
                newTreasureMarkers[i].SetActive(false);
            }
        }
        if (Player.instance.collection.CheckAnyNew())
        {
            for (int i = 0; i < newArmyMarkers.Length; i++)
            {
                newArmyMarkers[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < newArmyMarkers.Length; i++)
            {
                newArmyMarkers[i].SetActive(false);
            }
        }

        // An empty message counts as none and goes straight to MOTDClosed.
        if (ServerManager.instance.msgShown == false && ServerManager.instance.msgofday != string.Empty)
        {
            ServerManager.instance.msgShown = true;
            StartCoroutine(ShowMOTD());
        }
        else
        {
            MOTDClosed();
        }

        if (@global.gameMode == @global.gameModes.WEB || @global.gameMode == @global.gameModes.WEBTEST)
        {
            PaymentWallCheck.instance.CheckPaywall();
        }

        // Releases loaded assets that nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    IEnumerator ShowMOTD()
    {
        yield return new WaitForSeconds(motdDelay);
        string msgToDisplay = ServerManager.instance.msgofday;
        string parsed = string.Empty;
        // Builds the text one character at a time; for example a\b becomes ab while a\nb keeps its
        // backslash.
        for (int i = 0; i < msgToDisplay.Length; i++)
        {
            char thisChar = msgToDisplay[i];
            // Drops a lone backslash; before 'n' the backslash is kept. A backslash as the last
            // character is dropped.
            if (thisChar == '\\')
            {
                // is it escaped char?
                if (i + 1 < msgToDisplay.Length && msgToDisplay[i + 1] == 'n')
                {
                    parsed += thisChar;
                }
            }
            else
            {
                parsed += thisChar;
            }
        }
        // Passes this object and the name MOTDClosed so the chain continues after the popup.
        NotifyPopup.instance.Show(parsed, gameObject, "MOTDClosed");
    }

    public void MOTDClosed()
    {
        // Display disconnection notice first if required.
        bool showDailyBonus = true;
        // The flag is cleared first so the notice appears once; the penalty is added to eloScore
        // as is, the same value the popup shows, and saved at once.
        if (@global.showDisconnectArenaDialog)
        {
            @global.showDisconnectArenaDialog = false;
            NotifyPopup.instance.Show("You were disconnected from an arena match and lost the battle.\n\n<color=red>" + @global.disconnectEloPenalty + "</color> <sprite=9>");
            Player.instance.eloScore += @global.disconnectEloPenalty;

            PlayerSaveManager.instance.SaveImmediately(false);

            // With the notice shown, ShowDailyBonus receives false.
            showDailyBonus = false;
        }
        DailyBonusManager.instance.ShowDailyBonus(showDailyBonus);

        // allow the server system to be unlocked now we are ready to display daily bonus, etc
        ServerManager.instance.BattleEnd();
    }

    public void DisableHiglights()
    {
        foreach (RolloverHighlight rh in buttonHighlights)
        {
            rh.enabled = false;
        }
    }

    public void ShowInviteFriends()
    {
        // Each platform has its own invite path; other game modes do nothing.
        if (@global.gameMode == @global.gameModes.KONGREGATE)
        {
            Kongregate.ShowInviteBox();
        }
        else if (@global.gameMode == @global.gameModes.FACEBOOK)
        {
            referralProgram.gameObject.SetActive(true);
            referralProgram.ShowAll();
        }
        else if (@global.gameMode == @global.gameModes.ANDROID)
        {
            AndroidManager.instance.ShowInviteFriends();
        }
    }

    public void ReferralConfirmed()
    {
        // Closes the referral panel before the invite dialog opens.
        referralProgram.HideAll();
        FacebookManager.instance.ShowInviteDialog();
    }

    public void DailyBonusComplete()
    {
        // Show special offer for next day if required
        SpecialPurchaseData dealExpiring = SpecialPurchaseManager.instance.DealExpiring();
        // The popup appears only when DealExpiring returns a deal.
        if (dealExpiring)
        {
            NotifyPopup.instance.ShowDealExpiring(dealExpiring);
        }
    }

    public void ViewFAQButton()
    {
        // Opens a fixed external help page.
        MyUtils.OpenURL("http://www.kongregate.com/forums/32949-storm-wars/topics/640060-storm-wars-faq-for-new-players");
    }

    public void ViewGPButton()
    {
        MyUtils.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
    }

    public void LoadLevel(string levelName)
    {
        LevelManager.instance.LoadLevelFade(levelName);
    }


}

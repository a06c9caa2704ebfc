/*
 * Runs the coliseum tournament modal. Show branches three ways. If the reward dialog is active, it
 * closes instead. If a tournament is in progress, it starts a polling coroutine that updates the
 * timer every second and, once ColiseumManager reports missions loaded, fills in the opponent.
 * Otherwise it compares the time since coliseumStartTime with coliseumSeconds and shows either a
 * countdown or the Enter button. EnterGames checks army size before starting the tournament.
 * StartBattle spends one remaining battle. The potion and coin handlers consume items, and the
 * coin reloads the opponent.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using MyBox;
using UnityEngine.UI;

public class ColiseumDialog : MonoBehaviour {

    public static ColiseumDialog instance;
    public PlayMakerFSM notifyFSM;
    public TextMeshProUGUI timeText;
    public HeroPortrait heroPortrait;
    public TextMeshProUGUI heroNameText;
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI currentRewardText;
    public TextMeshProUGUI playButtonText;
    public SimpleButton playButton;
    public SimpleButton enterButton;
	public CanvasGroup opponentGroup;
    public TextMeshProUGUI battlesRemainingText;
    public GameObject coliRewardDialog;

    public SimpleButton coinButton;
    public SimpleButton potionButton;
    public Tooltip coinTooltip;
    public Tooltip potionTooltip;

    public Image selectArmyHeroFG;
    public Image selectArmyHeroBG;
    public SimpleButton mySelectArmyButton;
    public SimpleButton selectArmyMasterButton;

    /// <summary>
    /// Reset by Show; lets the polling coroutine call UpdateMission only once per Show.
    /// </summary>
    bool missionLoaded;
    MissionData nextMission;

    public void Awake () {
        instance = this;
        // Subscribing in Awake adds the handler once for the object's lifetime, not once per Show.
        GetComponent<PanelHideShow>().onShowComplete += OnShowComplete;
    }

	public void Show () {
        // While the reward dialog is active, Show closes this dialog instead, and that also sends
        // MISSION_CANCELED.
        if (coliRewardDialog.activeInHierarchy) {
            CloseDialog();
        } else {
            GetComponent<PanelHideShow>().Show ();

            GameCanvas.instance.ShowModalBlock ();
            ModalBlock.instance.transform.SetAsLastSibling ();
            transform.SetAsLastSibling ();

            // Camera controls stay off while the dialog is open; CloseDialog turns them back on.
            CameraController.instance.controlsEnabled = false;
            playButton.Disable ();
            missionLoaded = false;
            playButtonText.text = "Battle";
		    // Loading is requested before the branch. Missions may arrive later, which is why
		    // UpdateTime polls for coliseumMissionsLoaded.
		    ColiseumManager.instance.LoadColiseum ();

            if (Player.instance.coliseumInProgress) {
		        // Stopping earlier coroutines keeps repeated Show calls from running several
		        // polling loops at once.
		        StopAllCoroutines ();
    		    StartCoroutine (UpdateTime ());
                enterButton.gameObject.SetActive(false);
                if (Player.instance.coliseumBattlesLeft == 1) {
                    battlesRemainingText.text = "You have <color=white>1 battle</color> to reach the top.";
                } else {
                    battlesRemainingText.text =  "You have <color=white>" + Player.instance.coliseumBattlesLeft + " battles</color> to reach the top.";
                }

            } else {
                // first make sure we can even enter the coliseum tournament - the timer is up
                DateTime timeNow = SystemTime.Now;
                TimeSpan ts = timeNow.Subtract (Player.instance.coliseumStartTime);
                var seconds = ts.TotalSeconds;

                battlesRemainingText.text =  "You have <color=white>" + ColiseumManager.instance.maxBattlesAllowed + " battles </color> to reach the top." ;
                // Leftover seconds are dropped and minutes are truncated. With coliseumSeconds
                // 86400 and 3600.5 s elapsed, 82800 s are left, giving 23 hours and 0 minutes,
                // shown as 23 Hrs 00 Mins.
                if (seconds < ColiseumManager.instance.coliseumSeconds) {
                    int leftSeconds = ColiseumManager.instance.coliseumSeconds - (int)seconds;
                    int hours= leftSeconds/3600;
                    leftSeconds -= hours * 3600;
                    int minutes =  leftSeconds / 60;
                    string timeLeft = string.Format("{0:D2} Hrs {1:D2} Mins", hours, minutes);
                    currentRewardText.text = "Please return in <color=white>" + timeLeft + "</color> for the next games!";
                    enterButton.gameObject.SetActive(false);
                } else {
                    enterButton.gameObject.SetActive(true);
                    rankText.text = string.Empty;
                    currentRewardText.text = string.Empty;
                }
            }
        }

        // adjust the select army button
        mySelectArmyButton.gameObject.SetActive(false);
        UpdateButtons();
        UpdateSelectArmyImages();

    }

    public void OnShowComplete () {
        mySelectArmyButton.gameObject.SetActive(true);
        mySelectArmyButton.transform.position = selectArmyMasterButton.transform.position;
    }

    public void UpdateSelectArmyImages () {
        selectArmyHeroBG.sprite = Player.instance.selectedHero.heroBG;
        selectArmyHeroFG.sprite = Player.instance.selectedHero.heroFG;
    }

    public IEnumerator UpdateTime () {
        // Each run waits one second and then starts a fresh copy of itself. The loop continues
        // until StopAllCoroutines runs or the object is disabled.
        yield return new WaitForSeconds (1f);
        timeText.text = ColiseumManager.instance.timeRemainingString;
        if (ColiseumManager.instance.coliseumMissionsLoaded && !missionLoaded) {
            missionLoaded = true;
            UpdateMission ();
        }
        StartCoroutine (UpdateTime ());
    }

    public void UpdateMission () {
        // The portrait hero comes from the static MissionData.createdHero, not from nextMission.
        // Its level is forced to the mission's opponent level.
        ColiseumManager.instance.LimitRank();
        nextMission = ColiseumManager.instance.GetMission ();
        MyUtils.Log("nextmission hero specials text = " + MissionData.createdHero.specialsText, false);
        heroPortrait.heroData = MissionData.createdHero;
        heroPortrait.fixedLevel = nextMission.opponentLevel;
        MyUtils.Log("Updating coliseum dialog - opponent level = " + nextMission.opponentLevel, false);
        heroPortrait.Configure ();
        heroNameText.text = nextMission.opponentDisplayName;
        // With no wins yet, the rank and reward lines are left blank. After that, the wording
        // picks singular or plural and shows the gem reward from ColiseumManager.
        if (Player.instance.coliseumWins == 0) {
            rankText.text = string.Empty;
            currentRewardText.text = string.Empty;
        } else {
            if (Player.instance.coliseumWins == 1)
                rankText.text = "You have currently defeated <color=white>" + Player.instance.coliseumWins + " warlord</color>.";
            else
                rankText.text = "You have currently defeated <color=white>" + Player.instance.coliseumWins + " warlords</color>.";
            int reward = ColiseumManager.instance.GetGemReward();
            currentRewardText.text = "You will earn <color=white>" + reward + "</color> <sprite=4> when the games are done.";
        }



        // The Battle button is enabled only while battles remain.
        if (Player.instance.coliseumBattlesLeft > 0) {
            playButton.Enable ();
        } else {
            playButton.Disable ();
        }

        playButtonText.text = "Battle (" + Player.instance.coliseumBattlesLeft + " left)";
        battlesRemainingText.text =  "You have <color=white>" + Player.instance.coliseumBattlesLeft + " battles </color> to reach the top." ;

        UpdateButtons();
    }

    public void CloseDialog () {
        mySelectArmyButton.gameObject.SetActive(false);
        GetComponent<PanelHideShow>().Hide ();
        ModalBlock.instance.Hide ();
        CameraController.instance.controlsEnabled = true;
        notifyFSM.SendRemoteFsmEvent("MISSION_CANCELED");
    }

    public void ShowArmyButton () {
        MissionManager.instance.autoSelectMission = true;
        LevelManager.instance.LoadLevelFade("deck");
    }

    public void StartBattle () {
        playButton.Disable ();
        MissionManager.instance.autoSelectMission = true;
        // The remaining-battle count is lowered by one and never drops below 0.
        Player.instance.coliseumBattlesLeft = Player.instance.coliseumBattlesLeft - 1;
        if (Player.instance.coliseumBattlesLeft < 0) Player.instance.coliseumBattlesLeft = 0;
        ColiseumManager.instance.StartBattle (nextMission);
    }

    public void EnterGames () {
        // Three cases apply. A deck at the arena minimum enters the games. A hero whose armySize
        // is at least 20 gets an offer to go to the deck screen. Any other hero gets a message
        // that they must level up first.
        if (Player.instance.deck.cards.Count >= @global.minCardsForArenaBattle) {
            enterButton.Disable();
            // The button fades out over 0.5 s before it is deactivated.
            enterButton.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(HideEnterButton);
            ColiseumManager.instance.StartColiseum();
            StartCoroutine (UpdateTime ());
        }
        else if (Player.instance.selectedHero.armySize >= 20) {
            NotifyPopup.instance.ShowNavigate("Not enough cards", "You must have " + @global.minCardsForArenaBattle + " cards in your army to participate in the Coliseum.\nAdd cards to your army now?", "deck");
        } 
        else {
            NotifyPopup.instance.Show("You must have 20 cards in your army to participate in the Coliseum. <color=white>" + Player.instance.selectedHero.displayName + "</color> must reach <color=white>level 4</color> to enter.");
        }
        
    }

    void HideEnterButton () {
        enterButton.gameObject.SetActive(false);
    }

    private void UpdateButtons() {
        // This method only hides both item buttons.
        coinButton.gameObject.SetActive(false);
        potionButton.gameObject.SetActive(false);
    }

    public void PotionButton () {
        TreasureManager.instance.ConsumeItem("Potion of Vision");
        UpdateButtons();
        NotifyPopup.instance.ShowVision(nextMission);
    }

    public void CoinButton () {
        TreasureManager.instance.ConsumeItem("Rare Coin");
        UpdateButtons();
        // Resetting nextColiMission to 0 makes UpdateMission fetch a fresh opponent from
        // ColiseumManager.
        Player.instance.nextColiMission = 0;
        UpdateMission();
    }

}

/*
 * Runs the modal panel where the player picks an opponent for a crew battle. Show stores the crew
 * and whether this is an offense or defense battle, asks the crew for its next opponent and
 * requests that opponent by name from CrewManager. AddOpponent receives the resulting MissionData,
 * fills the portrait and enables the battle button. CoinButton moves the player's offense or
 * defense rotation index on and requests another opponent. Close destroys the mission object this
 * panel holds.
 */
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using MyBox;
using UnityEngine.UI;

public class ChooseCrewOpponent : MonoBehaviour {

    public static ChooseCrewOpponent instance;
    public SimpleButton coinsButton;
    public SimpleButton potionButton;
    public SimpleButton battleButton;
    public HeroPortrait heroPortrait;
    public TextMeshProUGUI opponentName;
	public CanvasGroup heroGroup;
    /// <summary>
    /// Set by Show; CoinButton uses it for the member count when wrapping the rotation index.
    /// </summary>
    CrewData myCrew;
    CrewMember nextOpponent;
    MissionData opponentMission;
    /// <summary>
    /// Set by Show; decides whether CoinButton advances nextOffCrewIndex or nextDefCrewIndex.
    /// </summary>
    bool offenseBattle;

    public SimpleButton selectArmyButton;
    public SimpleButton selectArmyMaster;
    public Image selectArmyFG;
    public Image selectArmyBG;


    public void Show (CrewData crew, bool offBattle) {
        myCrew = crew;
        offenseBattle = offBattle;

        // The static reference is assigned here rather than in Awake, so it points at this panel
        // only after Show has run at least once.
        instance = this;        
        GetComponent<PanelHideShow>().Show ();
        GameCanvas.instance.ShowModalBlock ();
        ModalBlock.instance.transform.SetAsLastSibling ();
        transform.SetAsLastSibling ();

        // The battle button stays disabled and the portrait stays invisible until AddOpponent
        // delivers a mission.
        battleButton.Disable ();
        heroGroup.alpha = 0;

        nextOpponent = myCrew.GetNextOpponent (offBattle);
        CrewManager.instance.GetOpponent (nextOpponent.member_name);

        selectArmyButton.gameObject.SetActive(false);
        // The button copies the master button's position, so it is placed only after the show
        // animation has finished.
        GetComponent<PanelHideShow>().onShowComplete += UpdateSelectArmyButton;

    }

    public void UpdateSelectArmyButton () {
        selectArmyButton.gameObject.SetActive(true);

        selectArmyFG.sprite = Player.instance.selectedHero.heroFG;
        selectArmyBG.sprite = Player.instance.selectedHero.heroBG;

        selectArmyButton.transform.position = selectArmyMaster.transform.position;
    }

    public void Close () {
        selectArmyButton.gameObject.SetActive(false);

        GetComponent<PanelHideShow>().Hide ();
        GameCanvas.instance.HideModalBlock();

        // The panel owns the opponent's mission object, so closing it destroys that object.
        if (opponentMission)
            Destroy(opponentMission.gameObject);
    }

    public void AddOpponent (MissionData mission) {
        // Any earlier opponent's mission object is destroyed first, so the panel holds one at a
        // time.
        if (opponentMission)
            Destroy(opponentMission.gameObject);

        MyUtils.Log("adding opponent to dialog - name = " + mission.opponentDisplayName, false);

        opponentMission = mission;
        mission.goldReward = CrewSceneManager.instance.battleRewardGold;
		mission.XPReward = CrewSceneManager.instance.battleXPReward;
        opponentName.text = "??????";

		// DOComplete finishes any running fade, such as the fade-out started by CoinButton, before
		// the fade-in, so the two tweens do not overlap.
		heroGroup.DOComplete ();
		heroGroup.DOFade (1f, 0.5f);
        heroPortrait.heroData = mission.opponentHero;
        heroPortrait.Configure ();
        battleButton.Enable ();
    }

    public void BattleButton () {
        // The deck in the selected slot must hold at least 20 cards before a battle can start.
        if (Player.instance.deckSlots[Player.instance.selectedDeck].cards.Count < 20) {
            NotifyPopup.instance.Show ("You must have 20 cards in your army to start a crew battle.");
            return;
        }

        // Disabling the button first stops a second press from starting the battle twice.
        battleButton.Disable ();
        CrewBattles.instance.StartBattle (opponentMission);
    }

    public void CoinButton () {
        // The portrait fades out while the next opponent loads; AddOpponent fades it back in.
        heroGroup.DOFade (0f, 0.5f);
        if (offenseBattle) {
            Player.instance.nextOffCrewIndex = Player.instance.nextOffCrewIndex + 1;
            // The index wraps around the crew. With 3 members, index 2 becomes 3, which is reset
            // to 0.
            if (Player.instance.nextOffCrewIndex >= myCrew.members.Count) {
                Player.instance.nextOffCrewIndex = 0;
            }
            nextOpponent = myCrew.GetNextOpponent (true);
        } else {
            Player.instance.nextDefCrewIndex = Player.instance.nextDefCrewIndex + 1;
            if (Player.instance.nextDefCrewIndex >= myCrew.members.Count) {
                Player.instance.nextDefCrewIndex = 0;
            }
            nextOpponent = myCrew.GetNextOpponent (false);
        }

        CrewManager.instance.GetOpponent (nextOpponent.member_name);
    }

    public void PotionButton () {
        NotifyPopup.instance.ShowVision (opponentMission);
    }


}

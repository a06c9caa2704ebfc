/*
 * Drives the crew battles screen: it shows the crew's current attack and defense, lets a captain
 * or quartermaster pick a crew to attack, and starts single battles through ChooseCrewOpponent and
 * QuickbattleManager. Before each crew request, CrewManager is told which methods on this object
 * receive the success and failure results. Per-player battle counters, timestamps and glowstone
 * uses live on Player and are reset by BuildOpponentList when a new battle is detected. A
 * one-second UpdateTime loop counts down both battles and, when one ends, asks CrewSceneManager to
 * refresh the crew three seconds later.
 */
using GameBuilder;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using DG.Tweening;

public class CrewBattles : MonoBehaviour
{
    /// <summary>
    /// Set in Start; CrewItem reaches this screen through it.
    /// </summary>
    public static CrewBattles instance;

    public GameObject battlesGroup;
    public GameObject chooseCrewsGroup;
    public TextMeshProUGUI titleText;

    public CanvasGroup attackPanel;
    public TextMeshProUGUI attackingText;
    public TextMeshProUGUI noAttackText;
    public GameObject attackGroup;
    public TextMeshProUGUI attackTimeText;
    public TextMeshProUGUI attackWinsText;
    public TextMeshProUGUI attackOpponentWinsText;
    public SimpleButton attackButton;
    public TextMeshProUGUI attackButtonText;

    public CanvasGroup defendPanel;
    public TextMeshProUGUI defendingText;
    public TextMeshProUGUI noDefendText;
    public GameObject defendGroup;
    public TextMeshProUGUI defendTimeText;
    public TextMeshProUGUI defendWinsText;
    public TextMeshProUGUI defendOpponentWinsText;
    public SimpleButton defendButton;
    public TextMeshProUGUI defendButtonText;

    public TextMeshProUGUI errorText;
    public ItemListManager crewList;
    public CrewItem crewItemPrefab;
    public ChooseCrewOpponent chooseopponent;

    public ButtonGoodies crewDefenseRefresh;
    public ButtonGoodies crewOffenseRefresh;
    public Tooltip defGlowstoneTip;
    public Tooltip offGlowstoneTip;

    /// <summary>
    /// myCrew is the player's crew; attackingCrew and defendingCrew are the fetched opponents and
    /// are cleared when their battle time runs out, which also stops their countdown.
    /// </summary>
    private CrewData myCrew;
    private CrewData attackingCrew;
    private CrewData defendingCrew;

    /// <summary>
    /// Set true only for a quartermaster or captain; Refresh never sets it back to false.
    /// </summary>
    private bool canStartAttack;
    private bool attackBattleOver;
    private bool defendBattleOver;

    public PanelHideShow attackingNotification;
    public TextMeshProUGUI attackingCrewNameText;
    public TextMeshProUGUI attackingCrewEloText;

    /// <summary>
    /// crewToAttack holds the crew picked in the list until the confirmation is answered;
    /// offenseBattle records which side the next ShowNextOpponent and StartBattle act for.
    /// </summary>
    private CrewData crewToAttack;
    private bool offenseBattle;

    void Start()
    {
        instance = this;

        StartCoroutine(UpdateTime());
        Refresh();
    }

    /// <summary>
    /// Unity stops coroutines when an object is deactivated, so the countdown loop is started again
    /// each time the screen is enabled.
    /// </summary>
    void OnEnable()
    {
        StopCoroutine(UpdateTime());
        StartCoroutine(UpdateTime());
    }

    public void Refresh()
    {
        // Every battle widget is hidden first, so a repeated Refresh starts from the same layout
        // before deciding what to show.
        myCrew = CrewSceneManager.instance.myCrew;

        attackGroup.SetActive(false);
        defendGroup.SetActive(false);

        chooseopponent.gameObject.SetActive(false);

        attackButton.gameObject.SetActive(false);
        defendButton.gameObject.SetActive(false);
        crewOffenseRefresh.gameObject.SetActive(false);
        crewDefenseRefresh.gameObject.SetActive(false);

        chooseCrewsGroup.SetActive(false);
        battlesGroup.SetActive(true);

        // Both panels start transparent and fade in once their content is known, either here or in
        // the fetch callbacks.
        attackPanel.alpha = 0;
        defendPanel.alpha = 0;

        CrewMember member = CrewSceneManager.instance.myMember;
        if(member)
        {
            if(member.privledge == CrewMember.privledges.QUARTERMASTER || member.privledge == CrewMember.privledges.CAPTAIN)
            {
                canStartAttack = true;
            }
        }

        titleText.text = "current battles:";

        if(myCrew)
        {
            battlesGroup.SetActive(true);

            // A non-empty offCrew names the crew being attacked; its full data is fetched and
            // handled by GetAttackingCrewSuccess or GetAttackingCrewFailure.
            if(myCrew.offCrew != string.Empty)
            {
                // The result methods are registered before the request is made.
                CrewManager.instance.SetResultMessage(gameObject, "GetAttackingCrewSuccess", "GetAttackingCrewFailure");
                CrewManager.instance.GetSpecificCrew(myCrew.offCrew);

                attackWinsText.text = myCrew.offWins + " wins";

            } else
            {
                attackPanel.DOFade(1, 0.5f);
                noAttackText.gameObject.SetActive(true);

                attackButtonText.text = "Attack a Crew!";

                if (canStartAttack)
                {   
                    attackingText.text = "not currently attacking";
                    noAttackText.text = "You can start a crew battle at any time.";
                    attackButton.gameObject.SetActive(true);
                    attackButton.Enable();
                } else
                {
                    attackingText.text = "not currently attacking";
                    noAttackText.text = "Your captain or quartermaster can start a crew battle at any time.";
                }

                // The defense check sits only in this branch; while attacking, the defending crew
                // is requested from GetAttackingCrewSuccess instead, so the two fetches run one
                // after the other.
                if (myCrew.defCrew != string.Empty)
                {
                    defendWinsText.text = myCrew.defWins + " wins";
                    CrewManager.instance.SetResultMessage(gameObject, "GetDefendingCrewSuccess", "GetDefendingCrewFailure");
                    CrewManager.instance.GetSpecificCrew(myCrew.defCrew);
                } else
                {
                    defendPanel.DOFade(1, 0.5f);
                    defendingText.text = "not currently defending";
                }
            }

        } else
        {
            errorText.text = "You are currently not in a crew.";
            battlesGroup.SetActive(false);
        }   
    }

    /// <summary>
    /// Stores the opponent, shows its defense wins as the opposing score, and rebuilds the battle
    /// buttons before fading the panel in.
    /// </summary>
    public void GetAttackingCrewSuccess(CrewData crew)
    {
        attackingCrew = crew;

        attackGroup.SetActive(true);

        noAttackText.gameObject.SetActive(false);
        attackingText.text = crew.crew_name;

        attackOpponentWinsText.text = crew.defWins.ToString() + "  wins";

        BuildOpponentList();
        attackPanel.DOFade(1, 0.5f);

        // Chained here so the defending crew is fetched only after the attacking one has arrived.
        if (myCrew.defCrew != string.Empty)
        {
            defendWinsText.text = myCrew.defWins + " wins";
            CrewManager.instance.SetResultMessage(gameObject, "GetDefendingCrewSuccess", "GetDefendingCrewFailure");
            CrewManager.instance.GetSpecificCrew(myCrew.defCrew);
        }
        else
        {
            defendPanel.DOFade(1, 0.5f);
            defendingText.text = "not currently defending";

            defendButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Failures show the message and fade it out; the panels stay as Refresh left them.
    /// </summary>
    public void GetAttackingCrewFailure(string error)
    {
        errorText.text = error;
        MyUtils.FadeText(errorText, 0.5f, 2);
    }

    public void GetDefendingCrewSuccess(CrewData crew)
    {
        defendingCrew = crew;

        defendGroup.SetActive(true);

        noDefendText.gameObject.SetActive(false);
        defendingText.text = crew.crew_name;

        // The attacker's offense wins are the opposing score during a defense.
        defendOpponentWinsText.text = crew.offWins.ToString() + " wins";

        
        BuildOpponentList();
        defendPanel.DOFade(1, 0.5f);
    }

    public void GetDefendingCrewFailure(string error)
    {
        errorText.text = error;
        MyUtils.FadeText(errorText, 0.5f, 2);
    }

    /// <summary>
    /// Each pass checks both battles once and then, after one second, starts a fresh copy of
    /// itself, so the loop keeps running until its coroutines are stopped. Remaining time is the
    /// battle start plus crewBattlesTime seconds minus now: with crewBattlesTime 3600, a check 2700
    /// seconds after offTime shows 900 seconds left.
    /// </summary>
    public IEnumerator UpdateTime()
    {
        if (attackingCrew)
        {
            DateTime endTime = myCrew.offTime.AddSeconds(CrewSceneManager.instance.crewBattlesTime);
            TimeSpan timeRemaining = endTime.Subtract(SystemTime.Now);

            if (timeRemaining.TotalSeconds > 0)
            {
                attackTimeText.text = MyUtils.ParseTimeLong(timeRemaining);

            } else
            {
                MyUtils.Log("battle time remaining = " + timeRemaining + " totalsecs = " + timeRemaining.TotalSeconds);
                attackTimeText.text = "Battle is Over";
                attackBattleOver = true;
                attackButton.Disable();
                attackingCrew = null;   //prevent refilling for no reason

                StartCoroutine(RefreshCrewIn());
            }
        }

        if (defendingCrew)
        {
            DateTime endTime = myCrew.defTime.AddSeconds(CrewSceneManager.instance.crewBattlesTime);
            TimeSpan timeRemaining = endTime.Subtract(SystemTime.Now);

            if (timeRemaining.TotalSeconds > 0)
            {
                defendTimeText.text = MyUtils.ParseTimeLong(timeRemaining);

            } else
            {
                MyUtils.Log("battle time remaining = " + timeRemaining + " totalsecs = " + timeRemaining.TotalSeconds);
                defendTimeText.text = "Battle is Over";
                defendBattleOver = true;
                defendButton.Disable();

                // Clearing the crew stops further countdown checks and makes DefendButton do
                // nothing.
                defendingCrew = null;

                StartCoroutine(RefreshCrewIn());
            }
        }

        yield return new WaitForSeconds(1f);
        StartCoroutine(UpdateTime());
    }

    IEnumerator RefreshCrewIn()
    {
        yield return new WaitForSeconds(3f);
        CrewSceneManager.instance.RefreshCrew();

    }

    /// <summary>
    /// With an active attack this opens the next opponent unless time has run out; with none, it
    /// asks CrewManager for crews to attack and switches to the choice list.
    /// </summary>
    public void AttackButton()
    {
        if (attackingCrew)
        {
            if (!attackBattleOver)
            {
                offenseBattle = true;
                ShowNextOpponent();
            }
        }
        else
        {
            if(myCrew.members.Count < 5)
            {
                NotifyPopup.instance.Show("You must have at least 5 crew members to start a crew battle.");
            }
            else
            {
                int minElo;
                int maxElo;

                // Below 1700 the search window is the 500 points up to the crew's own rating,
                // floored at zero: elo 1200 searches 700 to 1200, elo 300 searches 0 to 500. At
                // 1700 or above it is fixed at 1300 to 3000.
                if (myCrew.elo < 1700)
                {
                    minElo = myCrew.elo - 500;
                    if(minElo < 0)
                    {
                        minElo = 0;
                    }
                    maxElo = minElo + 500;

                } else
                {
                    minElo = 1300;
                    maxElo = 3000;
                }

                // Development builds widen the range to 0 through 5000.
                if (Debug.isDebugBuild)
                {
                    CrewManager.instance.GetAttackableCrews(50, 0, 5000, 2);
                }
                else
                {
                    CrewManager.instance.GetAttackableCrews(50, minElo, maxElo, 2);
                }
            }

            chooseCrewsGroup.SetActive(true);
            crewList.ClearItems();

            battlesGroup.SetActive(false);
        }
    }

    public void DefendButton()
    {
        if (defendingCrew && !defendBattleOver)
        {
            offenseBattle = false;
            ShowNextOpponent();
        }
    }

    /// <summary>
    /// Returns from the choice list without attacking.
    /// </summary>
    public void CancelChooseBattlesButton()
    {
        chooseCrewsGroup.SetActive(false);
        battlesGroup.SetActive(true);
        titleText.text = "current battles:";
    }

    /// <summary>
    /// Lists each returned crew as a CrewItem, except the crew this crew attacked last, so that
    /// opponent cannot be picked again from this list.
    /// </summary>
    public void GetAttackableCrewsSuccess(List<CrewData> crews)
    {
        titleText.text = "choose a crew to attack:";
        crewList.ClearItems();

        for (int i = 0; i < crews.Count; i++)
        {
            if (crews[i].crew_name != myCrew.prevOffCrew)
            {
                CrewItem item = Instantiate(crewItemPrefab);
                item.Configure(crews[i]);
                crewList.AddItem(item.gameObject);
            }
        }
    }

    /// <summary>
    /// The confirmation popup calls AttackYes on this object by name when accepted.
    /// </summary>
    public void AttackCrew(CrewData crew)
    {
        crewToAttack = crew;
        NotifyPopup.instance.ShowConfirmation("Attack crew?", "Are you sure you wish to attack <color=white>" + crew.crew_name + "</color>?", gameObject, "AttackYes");
    }

    /// <summary>
    /// Mails both crews, sends the challenge and gives the player three glowstone refreshes for the
    /// new attack, then saves at once.
    /// </summary>
    public void AttackYes()
    {
        chooseCrewsGroup.SetActive(false);
        battlesGroup.SetActive(true);

        string sender = CrewSceneManager.instance.myCrew.crew_name;
        string myPlayerName = Player.instance.displayName;

        string other_guild = crewToAttack.crew_name;

        CrewManager.instance.Mail(sender, "We are attacking " + other_guild + "!", "<color=white>" + myPlayerName + " </color>has started a crew battle with <color=white>" + other_guild + "</color>.", "crew_battle", false);
        CrewManager.instance.Mail(other_guild, "We are being attacked by " + sender + "!", "<color=white>" + myPlayerName + "</color> has started a crew battle with <color=white>" + other_guild + "</color>.", "crew_battle", false);

        CrewManager.instance.ChallengeCrew(other_guild);

        Player.instance.offGlowsRemaining = 3;

        PlayerSaveManager.instance.SaveImmediately(false);

        titleText.text = "current battles:";

        attackingNotification.gameObject.SetActive(true);
        attackingNotification.ShowAll();
        attackingCrewNameText.text = other_guild;
        // The rating shown uses the same 400 offset as the crew list.
        attackingCrewEloText.text = "(" + (crewToAttack.elo - 400) + " <sprite=6>)";
    }

    /// <summary>
    /// Writes the new opponent and a start time of now into the local crew copy so Refresh shows
    /// the attack without reloading the crew.
    /// </summary>
    public void AttackCrewSuccess()
    {
        MyUtils.Log("attack successful - refreshing...");

        myCrew.offCrew = crewToAttack.crew_name;
        myCrew.offTime = SystemTime.Now;

        Refresh();
    }

    public void AttackCrewFailure(string error)
    {
        errorText.text = error;
        MyUtils.FadeText(errorText, 0.5f, 2);
    }

    public void GetAttackableCrewsFailure(string error)
    {
        errorText.text = error;
        MyUtils.FadeText(errorText, 0.5f, 2);
    }

    /// <summary>
    /// Moves the opponent under QuickbattleManager, clears the random seed, then counts the battle
    /// against the side in offenseBattle: the opponent index advances and remaining battles drop by
    /// one. The battle that brings remaining to zero or below also grants one crew honor point and
    /// sets the global flag. The save is deferred to the next scene change.
    /// </summary>
    public void StartBattle(MissionData opponent)
    {
        opponent.transform.SetParent(QuickbattleManager.instance.transform);

        MyUtils.ClearSeed();

        if (offenseBattle)
        {
            Player.instance.nextOffCrewIndex++;
            Player.instance.offBattlesRemaining--;

            if (Player.instance.offBattlesRemaining <= 0)
            {
                @global.giveHonorPoint = true;
                Player.instance.crewHonor++;
            }

            PlayerSaveManager.instance.SaveAtNextSceneChange();
            QuickbattleManager.instance.StartMission(opponent, GamePlayer.gameModes.CREWOFFENSE);

        } else
        {
			Player.instance.nextDefCrewIndex++;
            Player.instance.defBattlesRemaining--;

            if (Player.instance.defBattlesRemaining <= 0)
            {
                @global.giveHonorPoint = true;
                Player.instance.crewHonor++;
            }

            PlayerSaveManager.instance.SaveAtNextSceneChange();
            QuickbattleManager.instance.StartMission(opponent, GamePlayer.gameModes.CREWDEFENSE);
        }
    }

    /// <summary>
    /// Detects a newly started battle for each side and resets the player's counters for it, then
    /// sets the battle button or the glowstone refresh button from those counters.
    /// </summary>
    void BuildOpponentList()
    {
        bool save = false;

        InventoryItem glowstone = TreasureManager.instance.GetItem("Glowstone");

        if (attackingCrew)
        {
            MyUtils.Log("stored offtime = " + Player.instance.offTimestamp + " crew offtime = " + myCrew.offTime);

            // A stored timestamp not within 180 of the crew's offTime means a different battle, so
            // the counters start over: a chest is due, battlesPerRefresh battles are granted, a
            // new opponent sort seed is drawn and the opponent index returns to zero.
            if (!MyUtils.TimeWithinRange(Player.instance.offTimestamp, myCrew.offTime, 180))
            {
                MyUtils.Log("New offense battle started");
                
                Player.instance.awardOffChest = 1;
                Player.instance.offTimestamp = myCrew.offTime;
                Player.instance.offBattlesRemaining = CrewSceneManager.instance.battlesPerRefresh;
                Player.instance.offCrewSortSeed = MyUtils.GetSeed();
                Player.instance.nextOffCrewIndex = 0;
                save = true;
            }

            attackButton.gameObject.SetActive(true);

            // An opponent crew with no members leaves the button disabled with a notice.
            if (attackingCrew.members.Count > 0)
            {
                if (Player.instance.offBattlesRemaining > 0)
                {
                    crewOffenseRefresh.gameObject.SetActive(false);
                    attackButton.gameObject.SetActive(true);
                    attackButton.Enable();

                } else
                {
                    // Out of battles: the battle button hides and the glowstone refresh appears
                    // only while uses remain, with a tooltip counting them.
                    attackButton.gameObject.SetActive(false);

                    if (Player.instance.offGlowsRemaining > 0)
                    {
                        crewOffenseRefresh.gameObject.SetActive(true);

                        if (Player.instance.offGlowsRemaining > 1)
                        {
                            offGlowstoneTip.tooltipText = "Use a <color=white>glowstone</color> to refresh your opponents! <color=white>" + Player.instance.offGlowsRemaining + " uses</color> remaining for this battle.";
                        }
                        else
                        {
                            offGlowstoneTip.tooltipText = "Use a <color=white>glowstone</color> to refresh your opponents! <color=white>1 use</color> remaining for this battle.";
                        }

                    }
                    else
                    {
                        crewOffenseRefresh.gameObject.SetActive(false);
                    }
                }

                attackButtonText.text = "Battle! (" + Player.instance.offBattlesRemaining + " left)";
           }
            else
            {
                attackButton.Disable();
                attackButtonText.text = "No enemy crew!";
            }
        }

        if (defendingCrew)
        {
            MyUtils.Log("stored deftime = " + Player.instance.defTimestamp + " crew deftime = " + myCrew.defTime);

            // Defense uses a quarter of crewBattlesTime as the tolerance instead of 180; with 3600
            // that is 900.
            if (!MyUtils.TimeWithinRange(Player.instance.defTimestamp, myCrew.defTime, CrewSceneManager.instance.crewBattlesTime/4))
            {
                MyUtils.Log("New defense battle started");

                Player.instance.awardDefChest = 1;
                Player.instance.defTimestamp = myCrew.defTime;
                Player.instance.defBattlesRemaining = CrewSceneManager.instance.battlesPerRefresh;
                Player.instance.defCrewSortSeed = MyUtils.GetSeed();
                Player.instance.nextDefCrewIndex = 0;
                save = true;
            }

            defendButton.gameObject.SetActive(true);

            if (defendingCrew.members.Count > 0)
            {
                if (Player.instance.defBattlesRemaining > 0)
                {
                    crewDefenseRefresh.gameObject.SetActive(false);
                    defendButton.gameObject.SetActive(true);
                    defendButton.Enable();
                }
                else
                {
                    defendButton.gameObject.SetActive(false);

                    if (Player.instance.defGlowsRemaining > 0)
                    {
                        crewDefenseRefresh.gameObject.SetActive(true);

                        if (Player.instance.defGlowsRemaining > 1)
                        {
                            defGlowstoneTip.tooltipText = "Use a <color=white>glowstone</color> to refresh your opponents! <color=white>" + Player.instance.defGlowsRemaining + " uses</color> remaining for this battle.";
                        }
                        else
                        {
                            // Reached only when exactly one use remains.
                            defGlowstoneTip.tooltipText = "Use a <color=white>glowstone</color> to refresh your opponents! <color=white>" + Player.instance.defGlowsRemaining + " use</color> remaining for this battle.";
                        }
                    }
                    else
                    {
                        crewDefenseRefresh.gameObject.SetActive(false);
                    }
                }

                defendButtonText.text = "Battle! (" + Player.instance.defBattlesRemaining + " left)";

            }
            else
            {
                defendButton.Disable();
                defendButtonText.text = "No enemy crew!";
            }
        }

        // One save covers resets on both sides.
        if (save)
        {
            PlayerSaveManager.instance.SaveImmediately(false);
        }
    }

    /// <summary>
    /// Shows ChooseCrewOpponent first, then hands it the opponent crew and whether this is the
    /// offense side.
    /// </summary>
    public void ShowNextOpponent()
    {
        chooseopponent.gameObject.SetActive(true);

        if (offenseBattle)
        {
            chooseopponent.Show(attackingCrew, true);
        }
        else
        {
            chooseopponent.Show(defendingCrew, false);
        }
    }

    /// <summary>
    /// Spends one glowstone use to refill the offense battles to battlesPerRefresh, then rebuilds
    /// the buttons so the battle button returns.
    /// </summary>
    public void RefreshOffense()
    {
        Player.instance.offBattlesRemaining = CrewSceneManager.instance.battlesPerRefresh;
        Player.instance.offGlowsRemaining--;
        crewOffenseRefresh.gameObject.SetActive(false);

        BuildOpponentList();
    }

    /// <summary>
    /// Same as RefreshOffense, for the defense counters.
    /// </summary>
    public void RefreshDefense()
    {
        Player.instance.defBattlesRemaining = CrewSceneManager.instance.battlesPerRefresh;
        Player.instance.defGlowsRemaining--;
        crewDefenseRefresh.gameObject.SetActive(false);

        BuildOpponentList();
    }
}

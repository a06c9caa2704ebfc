/*
 * Runs one card battle between the local player and an opponent as a timed, phase-driven loop.
 * Index 0 (player1, p1Info, decks[0], heroes[0]) refers to the opponent and index 1 to the local
 * player, and playerTurn picks which side acts. ProcessStep is a coroutine that handles one phase
 * per call and then schedules itself again after nextStepTime seconds: staging countdowns,
 * drawing, cards entering play, spell casting, condensing the field and running each queued
 * special before deaths are resolved and the turn passes. When a side's health reaches zero,
 * PlayerWins or PlayerLoses settles ratings, rewards and saves, and a chain of dialog callbacks
 * ending in ExitBattle loads the next scene. Solver mode skips visuals and delays and reports the
 * result to AutoBattler instead.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using SensorToolkit;
using I2.MiniJSON;
using UnityEngine.UI;

/// <summary>
/// Awake publishes the live component through the static instance field, and each new GamePlayer
/// overwrites it; specials, dialogs and buttons call back into the battle through it.
/// </summary>
public class GamePlayer : MonoBehaviour {

	/// <summary>
	/// Set in Awake and read through GamePlayer.instance by other components; it is never cleared
	/// here.
	/// </summary>
	public static GamePlayer instance;

    public MissionData defaultMission;

    [Header ("Configure Game")]

    public bool solverMode;         //autoplays the game for training (no interface)

    /// <summary>
    /// StartBattle overwrites this with either the pending Player.instance.battleSeed or a fresh
    /// MyUtils.GetSeed value, so an inspector value does not survive a battle start. ReplayBattle
    /// feeds it back in to repeat the same battle.
    /// </summary>
    public int seed;                //targeted pseudorandom seed (overrides random seed)
    /// <summary>
    /// StartBattle assigns Persistent.instance.opponent here, so player1 is the opponent (index 0)
    /// and player2 is the local player (index 1).
    /// </summary>
    public Player player1;
    public Player player2;

    /// <summary>
    /// p1Info is the opponent's panel and p2Info the local player's, matching the index 0 and 1
    /// convention used by DamagePlayer and DrawCard.
    /// </summary>
    public PlayerInfo p1Info;
    public PlayerInfo p2Info;

	/// <summary>
	/// Parents for the angry gods effect: p1EffectLocation for the opponent's side and
	/// p2EffectLocation for the local player's side.
	/// </summary>
	public Transform p1EffectLocation;
	public Transform p2EffectLocation;

	public GameObject angryGodsEffect;

    public GameObject triggeredHelp;

	//SFX
	public AudioClip drawCardSound;
	/// <summary>
	/// Each sound is looked up from the bundle by its name in Start, replacing whatever clip was
	/// assigned in the inspector.
	/// </summary>
	public string drawCardSoundName;
    public float drawCardVolume = 0.5f;

    public AudioClip playerDamagedSound;
	public string playerDamagedSoundName;
    public float playerDamagedVolume = 0.5f;

	public AudioClip stagingSound;
	public string stagingSoundName;
    public float stagingSoundVolume = 0.5f;

	//Dialogs
	public TextMeshProUGUI statusText;
	public GameObject winDialog;
	public DefeatDialog loseDialog;
    public ReplayVictoryDialog replayDialog;   
    public PanelHideShow forfeitDialog;
    public SimpleButton forfeitButton;
    public Tooltip forfeitButtonTooltip;

    /// <summary>
    /// Counts completed turns, not rounds. It is advanced only in the RESOLVE phase, starts at
    /// zero, and status texts show it plus one.
    /// </summary>
    public int turnCounter;

    public OpenChestPopup openChest;
    public GameObject flipDialog;
    public GameObject rankUpDialog;

	/// <summary>
	/// Wait before the first ProcessStep call; Start sets it to zero in solver mode.
	/// </summary>
	public float battleStartDelay = 1.0f;

	#region Modes ******************************************************
	/// <summary>
	/// The int value of a mode is sent to the server as battleType in SaveBattleStart, so inserting
	/// or reordering members changes what the server receives.
	/// </summary>
	public enum gameModes { MISSION, ARENA, GAUNTLET, REPLAY, REVENGE, DIRECT, COLISEUM, CREWOFFENSE, CREWDEFENSE, TOURNEY };
	/// <summary>
	/// ProcessStep walks HELP_WAIT, FLIP, then loops STAGING, DRAW, ADDTOBATTLE, SPELL (repeated
	/// while spells remain), SPELLCONDENSE, ATTACK, WAIT, optionally ANGRYGODS, and RESOLVE. PAUSE
	/// and END do nothing, but PAUSE keeps the loop polling while END stops it.
	/// </summary>
	public enum phases {HELP_WAIT, FLIP, STAGING, DRAW, ADDTOBATTLE, ATTACK, WAIT, RESOLVE, END, PAUSE, SPELL, ANGRYGODS, SPELLCONDENSE}; 
	#endregion
	#region Scripting ******************************************************
	public GameObject noCardEffectPrefab;
    /// <summary>
    /// Indexed like the players: decks[0] is the opponent's deck and decks[1] the local player's,
    /// and DrawCard draws from decks[playerTurn].
    /// </summary>
    private Deck[] decks;
    /// <summary>
    /// 0 while the opponent acts and 1 while the local player acts; the code flips it by assigning
    /// the other value.
    /// </summary>
    public int playerTurn;
    /// <summary>
    /// ProcessStep reads this at the start of every step, so code outside the loop (PauseGame,
    /// IWin, forfeits) steers the battle by setting it.
    /// </summary>
    public phases currentPhase;

	private CardSpots cardSpots;

    /// <summary>
    /// The ordered specials run one per ATTACK step. BuildAttackList rebuilds it for each turn;
    /// AppendAttackList and Overdrive grow it while it is being walked, which the ATTACK phase
    /// picks up because it compares the index with the current Count.
    /// </summary>
    private List<Special> attackSteps;
    /// <summary>
    /// Position of the next special to run in attackSteps; reset to zero by BuildAttackList and
    /// advanced by one per ATTACK step.
    /// </summary>
    private int attackStepIndex;
	/// <summary>
	/// Set by PlayerWins and read by RewardsFinished and RankUpDialogClosed to decide which dialogs
	/// follow the reward window.
	/// </summary>
	private bool leveledUp;
	private bool rankedUp;

	/// <summary>
	/// Base delay in seconds between steps; every step starts from it and may scale it up or zero
	/// it. SetSpeed changes it and Start zeroes it in solver mode.
	/// </summary>
	private float stepTime = 1f;
	/// <summary>
	/// Delay chosen for the next ProcessStep call. Each step resets it to stepTime and then may
	/// double, quadruple, zero it or take a special's stepTimeOverride.
	/// </summary>
	private float nextStepTime;
	/// <summary>
	/// Phase to return to after PAUSE; PauseGame only stores it when the game is not already
	/// paused, so pausing twice still resumes to the real phase.
	/// </summary>
	private phases lastPhase;

	/// <summary>
	/// The ANGRYGODS phase runs once turnCounter is greater than this value, so with 40 it first
	/// hits when turnCounter is 41 and the status text shows turn 42.
	/// </summary>
	public int angryGodsTurns = 40;
	public Vector3 cardContainerScale = Vector3.one;

    /// <summary>
    /// The spell cast in the previous SPELL step. The next SPELL step sends it to the graveyard if
    /// it had targets or back to the deck if not, then clears it.
    /// </summary>
    private Card lastSpell;
    /// <summary>
    /// The opponent card that countered the last spell; the next SPELL step moves it to the
    /// graveyard before anything else is cast.
    /// </summary>
    private Card counterSpell;

	private Card drawnCard;

    /// <summary>
    /// Reset to false at the start of CastSpell and set when any special of the cast spell reports
    /// targets; decides graveyard or deck for lastSpell.
    /// </summary>
    private bool spellHadTargets;
    public GameObject spellEffectPrefab;
    public GameObject enterCombatPrefab; 

	/// <summary>
	/// Last card moved or summoned into play, assigned before the entry notifications fire;
	/// lastCardLeft is assigned before the leaving card's notifications fire.
	/// </summary>
	public Card lastCardEntered;
	public Card lastCardLeft;
	/// <summary>
	/// Recomputed in StartBattle from Deck.isFullMono for each side, using the same index
	/// convention as decks.
	/// </summary>
	public bool[] monoBonus;

	private HeroData[] heroes;

    public GameObject featherBorder;

    /// <summary>
    /// Reset to two zeros in Start after the battle has been started.
    /// </summary>
    public int[] battleDrums;

    private MissionData currentMission;
    public gameModes gameMode;

    /// <summary>
    /// battleEnded is set once a side's health reaches zero; battleStarted becomes true only after
    /// the coin flip dialog closes and gates ForfeitBattle.
    /// </summary>
    public bool battleEnded;
    public bool battleStarted;

    /// <summary>
    /// Make the staging help and the card-entered-play help appear at most once per GamePlayer, and
    /// only for the local player's turns.
    /// </summary>
    private bool cardEnteredStagingHelpShown;
    private bool cardEnteredPlayHelpShown;

    /// <summary>
    /// Set by DrawCard when the local player's empty-deck damage will be lethal, so PlayerLoses
    /// shows the out-of-cards defeat text.
    /// </summary>
    private bool playerDiedByNoCards;

	/// <summary>
	/// Reset to 2 by StartBattle; ANGRYGODS deals half of it (integer division) and then increments
	/// it.
	/// </summary>
	public int angryGodsCounter;

    /// <summary>
    /// Set when the server rejects the battle start; ProcessStep stops scheduling itself once it
    /// sees this.
    /// </summary>
    private bool battleCanceled;

	[Header("Misc")]
	public GameObject victoryEfx;
	public AnimateExposure exposureAnim;
    public BotTest botTestDialog;

	#endregion

	/// <summary>
	/// Runs before Start, so other components can use GamePlayer.instance from their own Start.
	/// </summary>
	private void Awake() {
		instance = this;
        if(ChatPanel.instance) {
			ChatPanel.instance.Hide();
        }

        triggeredHelp.SetActive(true);

		// With the global lightning setting off, the exposure animation component is removed
		// entirely rather than disabled.
		if(@global.lightningDisabled) {
			Destroy(exposureAnim);
		}
		}
	
	/// <summary>
	/// Loads sounds, picks the mission and game mode, then either starts the battle or, in solver
	/// mode, only refreshes the panels and zeroes every delay without calling StartBattle.
	/// </summary>
	private void Start() {

        drawCardSound = BundleLoader.LoadSound(drawCardSoundName);
        stagingSound = BundleLoader.LoadSound(stagingSoundName);
		playerDamagedSound = BundleLoader.LoadSound (playerDamagedSoundName);

        // Scales the shared card container by cardContainerScale when a GameObject exists at that
        // path; without it the step is skipped.
        GameObject container = GameObject.Find("Canvas/Card Container");
        if (container) {
            container.transform.localScale = cardContainerScale;
        }

        // The FLIP phase later detects the coin flip result by this dialog becoming inactive
        // again, so it must start hidden.
        flipDialog.gameObject.SetActive(false);

        // A mission from MissionManager means a MISSION battle. Otherwise the mode and opponent
        // come from QuickbattleManager, and defaultMission is used when that has no opponent
        // either.
        currentMission = MissionManager.instance.currentMission;

        if (currentMission == null) {
			gameMode = QuickbattleManager.instance.missionType;
            currentMission = QuickbattleManager.instance.currentOpponent;
            if (currentMission == null) {
                currentMission = defaultMission;
            }
        } else {
			gameMode = gameModes.MISSION;
        }
			
		MyUtils.Log("battle start - game mode = " + gameMode);

		// Static state is shared across battles, so the zap bonus is reset here before any special
		// reads it.
		Special_StaticField.zapBonusDamage = 0;

        // When the bot detector reports a game start, the bot test dialog is shown; ExitBattle
        // later counts a bot catch if it is still active.
        if (BotDetector.instance.CheckGameStarted()) {
            botTestDialog.gameObject.SetActive(true);
        }

        // In solver mode every delay is zero, so ProcessStep would otherwise run each phase back
        // to back.
        if(solverMode) {
			p1Info.Refresh ();
			p2Info.Refresh ();
			battleStartDelay = 0;
			stepTime = 0;
		} else {
			StartBattle ();
		}

        // Moving the feather border to the last sibling draws it above the other canvas children.
        featherBorder.transform.SetAsLastSibling();

        battleDrums = new int[] { 0, 0 };

    }
	
	/// <summary>
	/// Resets health, seeds Random, builds both play decks and equipment specials, picks the first
	/// player and launches the ProcessStep loop in HELP_WAIT. RestartBattle and ReplayBattle call
	/// it again after clearing the cards.
	/// </summary>
	public void StartBattle() {

        MyUtils.Log("starting battle");

        MusicPlayer.instance.PlayTrack(1);

		// The local player is stored as player2 and the opponent as player1, so index 1 always
		// means the local side.
		player2 = Persistent.instance.player;
		player1 = Persistent.instance.opponent;

        decks = new Deck[2];
		decks[0] = player1.deck;
		decks[1] = player2.deck;

		// heroes[playerTurn].heroRace is compared with a drawn or summoned card's color to grant
		// the mono-element defense bonus.
		heroes = new HeroData[2];
		heroes[0] = Player.opponentInstance.selectedHero;
		heroes[1] = Player.instance.selectedHero;

        turnCounter = 0;

		// Both players start each battle at full health, including restarts and replays.
		player1.health = player1.maxHealth;
		player2.health = player2.maxHealth;

		// monoBonus[i] is true only when that side's deck is fully mono for its selected hero.
		monoBonus = new bool[2];

		// apply mono deck defense buffs
		if(player1.deck.isFullMono(Player.opponentInstance.selectedHero)) monoBonus[0] = true;
		else monoBonus[0] = false;

		if(player2.deck.isFullMono(Player.instance.selectedHero)) monoBonus[1] = true;
		else monoBonus[1] = false;

		// use seed for replays
		if(Player.instance.battleSeed != 0) {
			// A pending battleSeed is consumed and zeroed, so only the next StartBattle replays
			// it; later battles go back to fresh seeds.
			seed  = Player.instance.battleSeed;
			Player.instance.battleSeed = 0;

		} else {
			seed = MyUtils.GetSeed();
		}
		
		// Seeding Unity's Random before the first-player roll and deck building makes a battle
		// started with the same seed pick the same first player.
		Random.seed = seed;
		
        forfeitButton.Enable();

		// Random.Range with int bounds excludes the upper bound, so this yields 0 or 1.
		playerTurn = Random.Range(0, 2);

        // Starting at 2 makes the first angry gods hit deal 1 damage.
        angryGodsCounter = 2;

        // randomize the starting player
        if(Player.instance.deck.shuffleFirst) {
            // With the local player's shuffleFirst flag set, the first player is inverted and the
            // opponent deck is built first; otherwise the local deck is built first. Both branches
            // pass the same seed.
            decks[0].MakePlayDeck(seed);
            decks[1].MakePlayDeck(seed);
            if(playerTurn == 0) playerTurn = 1;
            else playerTurn = 0;
        } else {
            decks[1].MakePlayDeck(seed);
            decks[0].MakePlayDeck(seed);
        }

        MyUtils.Log("first player is " + playerTurn);

        // Each side's equipment specials are built against its own player object before
        // BuildAttackList reads them.
        decks[0].BuildEquipmentSpecials(Player.opponentInstance);
        decks[1].BuildEquipmentSpecials(Player.instance);
       
        cardSpots = CardSpots.instance;

        // The loop begins waiting on the tutorial help; ProcessStep moves on once HelpManager
        // reports it finished.
        currentPhase = phases.HELP_WAIT;

		p1Info.Reset();
		p2Info.Reset();
		p1Info.Refresh();
		p2Info.Refresh();

		// Without a CardSpots instance no step is scheduled, so the battle never advances.
		if(cardSpots != null) {
            MyUtils.Log("Starting battle...");
            StartCoroutine(ProcessStep(battleStartDelay));
        }

        // Arena battles lock the forfeit button; the STAGING phase re-enables it when turnCounter
        // reaches 30.
        if(gameMode == gameModes.ARENA) {
            forfeitButton.Disable();
            forfeitButtonTooltip.tooltipText = "You cannot forfeit arena matches until 30 turns have passed.";        
        } else if (gameMode == gameModes.REPLAY) {
            forfeitButton.GetComponentInChildren<TextMeshProUGUI>().text = "Exit Replay";
        }

        // Cleared here because a restart or replay reuses this component after a finished battle.
        battleEnded = false;
	}

    /// <summary>
    /// Tells the server, when an arena battle actually starts, how much rating a loss would cost,
    /// using the same floor rule as an arena loss in PlayerLoses.
    /// </summary>
    private void SaveBattleStart() {

        MyUtils.Log("Gameplayer saving battle start");

        JSONObject data = new JSONObject();

        // set the battletype
        int gameType = (int)gameMode;
        data.AddField("battleType", gameType);

        // calc elo win and loss amounts
        int kFactor = @global.kFactor;
        // Tournament battles use their own K-factor for this loss estimate.
        if(gameMode == gameModes.TOURNEY) kFactor = @global.tourneyKFactor;
        int newElo = MyUtils.EloCalc(false, (int)Player.instance.eloScore, (int)Player.opponentInstance.eloScore, kFactor);

        // never calc a loss that results in loss of more than half of highest elo earned
        int halfBest = Player.instance.eloBest / 2;
        // The floor is half the best rating ever reached, capped at 1000. Example: eloBest 1500
        // gives 750, and eloBest 2600 gives 1300, capped to 1000. If eloScore is 760 and EloCalc
        // returns 740, newElo is raised to 750.
        if(halfBest > 1000) halfBest = 1000;
        if (newElo < halfBest) newElo = halfBest;

        // Zero or negative in the examples: eloScore 1200 with a calculated 1184 sends -16;
        // eloScore 760 floored to 750 sends -10.
        int lossAmount = newElo - (int)Player.instance.eloScore;

        data.AddField("lossElo", lossAmount);
        ServerManager.instance.BattleStart(data);
    }

	/// <summary>
	/// Success callback for ServerManager.BattleStart; it only logs, because the battle is already
	/// running.
	/// </summary>
	public void BattleStartSuccess() {
		MyUtils.Log("Server connection verified - starting battle...");
	}

    /// <summary>
    /// Failure callback for ServerManager.BattleStart: it ends the loop through both battleCanceled
    /// and END, restores normal time, and sends a logged-in player back home.
    /// </summary>
    public void BattleStartFailed(string errorMessage) {

        battleCanceled = true;
        currentPhase = phases.END;
        Time.timeScale = 1;

        if(ServerManager.instance.playerLoggedIn) {

            NotifyPopup.instance.ShowForceNavigate("Server Connection Lost", "Server connection lost, battle has been canceled.", "home");
        } 
    }

	/// <summary>
	/// Performs exactly one phase of the state machine per call, then starts a new instance of
	/// itself after nextStepTime unless the phase is END or the battle was canceled. Phases that
	/// wait on something (help, coin flip, animations, pause) simply leave currentPhase unchanged
	/// and are polled again.
	/// </summary>
	private IEnumerator ProcessStep(float delay) {

		// Every step starts from the base delay; the phase code below may scale it or set it to
		// zero.
		nextStepTime = stepTime;

        // tiny delay letting the UI catch up
		yield return new WaitForSeconds(delay);

        bool playSound;

        List<CardSpot> stagingSpots;

		switch(currentPhase) {
            
            // Stays here until help is finished; on leaving, the coin flip is shown with the
            // result already decided by playerTurn, so the animation only displays the outcome.
            case phases.HELP_WAIT:
                if(solverMode) {
                    HelpManager.instance.gameObject.SetActive(false);
                    currentPhase = phases.STAGING;
                    nextStepTime = 0;
                } else if(HelpManager.instance.helpFinished) {

                    GameCanvas.instance.ShowModalBlock();
                    ModalBlock.instance.transform.SetAsLastSibling();
                    flipDialog.SetActive(true);
                    flipDialog.transform.SetAsLastSibling();

                    CoinFlipDialog cfd = flipDialog.GetComponent<CoinFlipDialog>();
                    // playerWins is true when the local player (index 1) moves first.
                    if(playerTurn == 0) {
                        cfd.playerWins = false;
                    } else {
                        cfd.playerWins = true;
                    }
                    cfd.Show();
                    currentPhase = phases.FLIP;
                    nextStepTime = 0;
                }
                break;

            // Polls until the coin flip dialog deactivates itself; only then does the battle count
            // as started, which enables forfeiting.
            case phases.FLIP:

                if(flipDialog.activeSelf == false) {
                    currentPhase = phases.  STAGING;

                    battleStarted = true;
                    // Only arena battles report the start to the server, and only once, on leaving
                    // FLIP.
                    if(gameMode == gameModes.ARENA) SaveBattleStart();
                }

                nextStepTime = 0;

                break;

			// Starts a turn: highlights the acting side's panel, announces the turn, and ticks
			// every staged card of the acting side down by one.
			case phases.STAGING:	// apply counters to staged cards
				
                if(solverMode == false) SpeedControl.instance.UpdateSpeed();
                
                if(playerTurn == 1) {
					p2Info.Highlight ();
					p1Info.Unhighlight ();
					statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<color=#00FFFFFF>"  + Player.instance.displayName + "</color> Starting Turn";
				} else {
					p2Info.Unhighlight();
					p1Info.Highlight();
					statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<color=#00FFFFFF>" + Player.opponentInstance.displayName + "</color> Starting Turn";
				}

                // Exactly at turnCounter 30 the forfeit button is enabled and its arena tooltip
                // replaced; this runs in every mode.
                if(turnCounter == 30) {
                    forfeitButton.Enable();
                    forfeitButtonTooltip.tooltipText = "Ends the battle with a loss";
                }

                stagingSpots = cardSpots.GetSpots(playerTurn, CardSpot.types.STAGING);

				playSound = false;

				// Only the first card in each staging spot is counted down; the sound plays once
				// however many cards ticked.
				for(int i = 0; i < stagingSpots.Count; i++) {
					if(stagingSpots[i].isFull()) {
						Card stagingCard = stagingSpots[i].cards[0];
						stagingCard.Countdown(playerTurn, 1, 0f);
						playSound = true;
					}
				}

				if(playSound == true && solverMode == false) SoundPlayer.instance.Play(stagingSound, stagingSoundVolume);

                currentPhase = phases.DRAW;

                break;

			// The phase is advanced before DrawCard so the next step goes to ADDTOBATTLE whether
			// or not a card could be drawn.
			case phases.DRAW:	// draw a card if there is space

                if(playerTurn == 1) {
					statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" +  "<#00FFFFFF>"+ Player.instance.displayName + "</color> Drawing Card" ;	
				} else {
					statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + Player.opponentInstance.displayName + "</color> Drawing Card";
				}

				currentPhase = phases.ADDTOBATTLE;

				DrawCard ();

                break;

			// Moves every staged card whose playTime reached zero: creatures go to the first empty
			// play spot and trigger entry notifications, while spells are queued and cast only if
			// enough targets exist.
			case phases.ADDTOBATTLE: // move completed cards to battlefield

                stagingSpots = cardSpots.GetSpots(playerTurn, CardSpot.types.STAGING);

                List<Card> stagedCards = new List<Card>();
				
				List<Card> spellsToStage = new List<Card>();
				List<Card> spells = new List<Card>();

				CardSpot playSpot;

                List<CardSpot> playSpots = cardSpots.GetSpots(playerTurn, CardSpot.types.PLAY);
                List<CardSpot> opponentSpots = cardSpots.GetSpots(1-playerTurn, CardSpot.types.PLAY);

                bool showHelp = false;

                // A staged card is ready when its spot is full and its playTime is exactly zero;
                // cards still counting down are skipped.
                for(int i = 0; i < stagingSpots.Count; i++) {

					// if a card is completed
					if(stagingSpots[i].isFull() && stagingSpots[i].cards[0].cardData.playTime == 0) {

						Card stagingCard = stagingSpots[i].cards[0];

						stagedCards.Add(stagingCard); // this list is used for concatonating the staging text together
		
						// The first empty play spot is looked up before the spell check, and again
						// for each ready card, so each moved card takes the lowest free spot.
						playSpot = cardSpots.Get(playerTurn, CardSpot.types.PLAY, true);

                        // spells just wait in the staging area
                        if(stagingCard.cardData.cardType == CardData.cardTypes.SPELL) {

                            spellsToStage.Add(stagingCard);

							// otherwise move it to battlefield
						} else if(playSpot) {

                            Card movedCard = stagingSpots[i].cards[0];
							// movedCard is captured before MoveCard so the notifications below
							// still reach the card after it leaves the staging spot.
							cardSpots.MoveCard(stagingSpots[i], playSpot, solverMode, false);

                            if(solverMode == false) {
                                stagingCard.PlayEntrySound();
                                GameObject entryEffect = Instantiate(enterCombatPrefab);
                                entryEffect.transform.SetParent(stagingCard.centerAnchor.transform, false);
                               
                            }

                            // The entering card is notified first, then the other cards of its
                            // side, then enemy cards, then both players.
                            movedCard.NotifySpecials("OnCardEnteredPlay");

                            lastCardEntered = movedCard;

                            // notify other cards that another of your cards entered play
                            for(int j = 0; j < playSpots.Count; j++) {
								if(playSpots[j] != playSpot) {
									if(playSpots[j].isFull()) playSpots[j].cards[0].NotifySpecials("OnAllyCardEnteredPlay");
								}
							}

							// notify other cards that an enemy card entered play
							for(int j = 0; j < opponentSpots.Count; j++) {
								if(opponentSpots[j].isFull()) opponentSpots[j].cards[0].NotifySpecials("OnEnemyCardEnteredPlay");
							}

							// notify heroes AND their decks that a card entered play
							if(playerTurn == 0) {
								Player.opponentInstance.NotifySpecials("OnAllyCardEnteredPlay");
								 Player.instance.NotifySpecials("OnEnemyCardEnteredPlay");
							} else {
								Player.instance.NotifySpecials("OnAllyCardEnteredPlay");
								Player.opponentInstance.NotifySpecials("OnEnemyCardEnteredPlay");

                                // Only the local player's entries trigger the enter-play help, and
                                // only if it has not been shown before.
                                if(cardEnteredPlayHelpShown == false) showHelp = true;
							}

						} else { // passive cards 'stay' in current position (they don't wait around to cast like spells)
                            // With no free play spot the card stays in staging, and the list of
                            // names collected so far in this pass is replaced by an empty list.
                            stagedCards = new List<Card>();
                        }
                    }
                }

                // if there are spells to cast, it complicates a little bit
                // go through the queue and try to create appropriate targets
                // any spell that can fully target its targets into a spellspot gets moved there (and concatonated the string)
                
                // spells that require summon targets

                int totalSummonSpots = -1;
                // -1 marks a budget not computed yet; each budget is counted on first use and
                // shared by all spells in this pass, so two spells cannot claim the same slots.
                // Example: 3 empty play spots, first SUMMON spell needs 2 and leaves 1, second
                // needs 2 and waits.
                int totalUnsummonSpots = -1;
                int totalSingleTargets = -1;
                int totalStagingSpots = -1;

                // Queued spells are evaluated in staging order, so earlier spells take budget
                // first.
                for(int s = 0; s < spellsToStage.Count; s++) {

                    Card stagingCard = spellsToStage[s];
                    int numTargets = 0;

                    // Only the first special of a spell decides its target type.
                    Special spellSpecial = stagingCard.cardData.specials[0];

                    // determine how many targets the spell has

                    switch(spellSpecial.targetType) {

                        case Special.targetTypes.SUMMON:       // cards that summon cards to the battlefield
                            if(totalSummonSpots == -1) {
                                totalSummonSpots = CardSpots.GetEmptyCount(playSpots); // play slots available
                            }
                            int numTargetsNeeded = spellSpecial.myCard.cardData.spellTargets;

                            // The budget is reduced only when the spell fits; a spell that does
                            // not fit leaves the budget for later spells.
                            if(totalSummonSpots >= numTargetsNeeded) {
                                numTargets = numTargetsNeeded;
                                totalSummonSpots -= numTargetsNeeded;
                                if(totalSummonSpots < 0) totalSummonSpots = 0;
                            } else {
                                numTargets = 0; // move on to next spell
                            };

                            break;

                        case Special.targetTypes.UNSUMMON:       // cards that unsummon other cards
                            
                            if(totalUnsummonSpots == -1) {
                                // Unsummon is limited by the smaller of enemy cards in play and
                                // empty enemy staging spots. Example: 3 enemy cards in play and 1
                                // free enemy staging spot give a budget of 1.
                                totalUnsummonSpots = CardSpots.GetFullCount(opponentSpots);
                                List<CardSpot> enemyStagingSpots = new List<CardSpot>() ;

                                if(playerTurn == 0) {
                                    enemyStagingSpots = CardSpots.instance.GetSpots(1, CardSpot.types.STAGING);
                                } else {
                                    enemyStagingSpots = CardSpots.instance.GetSpots(0, CardSpot.types.STAGING);
                                }

                                int enemyFreeCount = CardSpots.GetEmptyCount(enemyStagingSpots);

                                if(enemyFreeCount < totalUnsummonSpots) totalUnsummonSpots = enemyFreeCount;
                            }

                            numTargetsNeeded = spellSpecial.myCard.cardData.spellTargets;

                            if(totalUnsummonSpots >= numTargetsNeeded) {
                                numTargets = numTargetsNeeded;
                                totalUnsummonSpots -= numTargetsNeeded;
                                if(totalUnsummonSpots < 0) totalUnsummonSpots = 0;
                            } else {
                                numTargets = 0;
                            }
                            break;

                        // Each single-enemy spell consumes one occupied enemy play spot from the
                        // shared count.
                        case Special.targetTypes.SINGLEENEMY:       // cards that target a single enemy card
                            if(totalSingleTargets == -1) {
                                totalSingleTargets = CardSpots.GetFullCount(opponentSpots);
                            }
                            if(totalSingleTargets >= 1) {
                                numTargets = 1;
                                totalSingleTargets--;
                            } else {
                                numTargets = 0;
                            }
                            break;

                        // Holds with zero targets, so it is moved only when its spellTargets is
                        // zero or less.
                        case Special.targetTypes.SPELLCAST:                         // e.g. Silence - holds until a spell is cast
                            numTargets = 0;
                            break;

                        case Special.targetTypes.DRAWCARD:
                            // The staging budget is counted and consumed only when it is still -1,
                            // so only the first DRAWCARD spell in a pass is evaluated; later ones
                            // keep numTargets at 0.
                            if(totalStagingSpots == -1) {
                                totalStagingSpots = CardSpots.GetEmptyCount(stagingSpots);   // spaces left in staging area
                                numTargetsNeeded = spellSpecial.myCard.cardData.spellTargets;
                                if(totalStagingSpots >= numTargetsNeeded) {
                                    numTargets = numTargetsNeeded;
                                    totalStagingSpots -= numTargets;
                                    if(totalStagingSpots < 0) totalStagingSpots = 0;
                                } else {
                                    numTargets = 0;
                                }
                            } 
                            break;

                        // Other target types rely on the count of valid targets the special
                        // reports itself.
                        default:
                            numTargets = stagingCard.cardData.specials[0].validTargetCount;
                            break;
                    }

                    // if the spell has enough targets, move it to the spell area
                    if(numTargets >= stagingCard.cardData.spellTargets) { 
                        // A spell with enough targets is moved only if a spell spot is free;
                        // otherwise it stays staged and is checked again on a later turn.
                        CardSpot spellSpot = cardSpots.Get(playerTurn, CardSpot.types.SPELL, true);

                        if(spellSpot) {
                            stagingCard.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
                            stagingCard.cardConfigurator.showNeedsTargetsText = string.Empty;
                            stagingCard.ConfigureAll();
                            cardSpots.MoveCard(stagingCard.currentCardSpot, spellSpot, solverMode, false); // move to spell field
                            spells.Add(stagingCard);
                            stagingCard.PlayEntrySound();
                        }

					} else {

                        string targetsText;

                        // The text shown on the card mirrors the reason it could not be cast.
                        switch(spellSpecial.targetType) {
                            case Special.targetTypes.SUMMON:
                            case Special.targetTypes.DRAWCARD:
                                targetsText = "needs " + stagingCard.cardData.spellTargets + " empty spaces";
                                break;
                            case Special.targetTypes.UNSUMMON:
                                targetsText = "needs " + stagingCard.cardData.spellTargets + " enemy targets";
                                break;
                            case Special.targetTypes.SINGLEENEMY:
                                targetsText = "needs 1 enemy target";
                                break;
                            case Special.targetTypes.SPELLCAST:
                                targetsText = "waiting on spell cast";
                                break;
                            default:
                                if(stagingCard.cardData.specials[0].targetGroup == Special.targetGroups.ENEMY) {
                                    targetsText = "needs " + stagingCard.cardData.spellTargets + " enemy targets"; ;
                                } else {
                                    targetsText = "needs " + stagingCard.cardData.spellTargets + " friendly targets"; ;
                                };
                                break;
                        }

                        // ConfigureStats redraws the card so the new needs-targets text becomes
                        // visible.
                        stagingCard.cardConfigurator.showNeedsTargetsText = targetsText;
                        stagingCard.cardConfigurator.ConfigureStats(stagingCard.cardData);

                    }

                }

				// if cards were completed, concatonate their names into a string and stage them
                if(stagedCards.Count > 0 && solverMode == false) {

                    // Moved spells are raised to the top of their canvas so they draw over other
                    // cards.
                    for(int i = 0; i < spells.Count; i++) {
                        spells[i].transform.SetAsLastSibling();
                    }
                    
                    SoundPlayer.instance.Play(stagingSound, stagingSoundVolume); 
                    
                    string stageString = "<color=white>Turn " + (turnCounter + 1) + ": </color>";

                    // If every announced card is a spell class, the status text is left untouched
                    // because CastSpell will announce them.
                    bool spellsOnly = true;

                    for(int i = 0; i < stagedCards.Count; i++) {
                        if(stagedCards[i].cardData.cardClass != CardData.cardClasses.SPELL) spellsOnly = false;
						string cardname;
						if(stagedCards[i].cardData.displayName != string.Empty) {
							cardname = stagedCards[i].cardData.displayName;
						} else {
							cardname = stagedCards[i].cardData.cardName;
						}

						stageString += "<color=#00FFFFFF>" + cardname + "</color>";

                        // Names are joined with commas. Example: two cards give "A, B entered the
                        // battle." with each name wrapped in a color tag.
                        if(i < stagedCards.Count - 1) stageString += ", ";

					}

                    stageString += " entered the battle.";

                    // Entering cards get twice the normal delay so their animation can play.
                    if(spellsOnly == false) statusText.text = stageString;
                    nextStepTime *= 2;

                } else {
                    // With nothing entered, or in solver mode, the next step follows with no
                    // delay.
                    nextStepTime = 0;
                }

                currentPhase = phases.SPELL;

                if(showHelp == true) {
                    TriggeredHelp.instance.ShowHelp(3);
                    cardEnteredPlayHelpShown = true;
                }
            
                break;
			
			// Each SPELL step clears up the previous cast and then casts at most one spell; the
			// phase repeats until no spell spot is occupied.
			case phases.SPELL:

                List<CardSpot> cspells = cardSpots.GetSpots(playerTurn, CardSpot.types.SPELL);

				// A counter spell from the previous step is discarded first.
				if(counterSpell) {
					counterSpell.MoveToGraveyard(solverMode);
					counterSpell = null;
				}

                // A spell that found targets goes to the graveyard; a spell that found none,
                // including a countered one, returns to the deck.
                if(lastSpell) {
                    if(spellHadTargets) {
                        lastSpell.MoveToGraveyard(solverMode);
                    } else {
                        lastSpell.MoveToDeck(solverMode);
                    }
                    lastSpell = null;
                }

                // spells wait *most* recent spells cast last so begin at end of list
                for(int i = cspells.Count -1; i >= 0; i--) {
					// Spell spots are scanned from the highest index down, so the spell placed
					// last is cast first.
					if(cspells[i].isFull()) {
                        cspells[i].cards[0].transform.SetAsLastSibling();
                        lastSpell = cspells[i].cards[0];
                        CastSpell(lastSpell);
                        // A cast gets four times the base delay so its effects can play out.
                        nextStepTime *= 4;
                        break;
                    }
                }

                // if no more spells to cast move to next step

                if(lastSpell == null) {
					// No spell left, so the phase ends with no delay.
					currentPhase = phases.SPELLCONDENSE;
					nextStepTime = 0;
				}

            break;

			// in case of spells that killed cards
			case phases.SPELLCONDENSE:
			
			// Removes dead cards after spells; when nothing changed the next step follows without
			// waiting.
			if(!CondensePlayfield()) {
				nextStepTime = 0;
			}


				// The attack list for the acting side is rebuilt every turn from equipment, hero
				// and card specials.
				BuildAttackList ();

				// With nothing to process the turn passes straight back to STAGING; turnCounter is
				// only advanced by RESOLVE.
				if (attackSteps.Count == 0) {
					currentPhase = phases.STAGING;
					 // pass turn
					if(playerTurn == 0) playerTurn = 1;
					else playerTurn = 0;

					nextStepTime = 0;
				} else {
					currentPhase = phases.ATTACK;
					nextStepTime = 0;
				}
				
				break;

			// Runs one special per step; the list can grow during processing, so the bound is
			// re-read every step.
			case phases.ATTACK:		// process special abilities of cards
			
			if(attackStepIndex < attackSteps.Count) {
				// ProcessSpecial returns true for specials that did nothing visible, and those get
				// no delay.
				if(ProcessSpecial()) {
					nextStepTime = 0;
				}
				// Advances the index even when the entry was null or skipped.
				attackStepIndex++;
			} else  {
				if(solverMode == true) {
					currentPhase = phases.RESOLVE;
				} else {
					currentPhase = phases.WAIT;
				}
				// The card highlighted for the last special is cleared when the list is finished.
				if(lastHighlightCard != null) lastHighlightCard.Unhighlight();
			}

            if(attackSteps.Count == 0) nextStepTime = 0;

			break;
			
			case phases.WAIT:		// wait until card animations have finished
			
			// Polls every special until all report finished; nextStepTime zero makes the next poll
			// follow right away.
			bool finished = true;
			nextStepTime = 0;

			for(int i = 0; i < attackSteps.Count; i++) {
				if (attackSteps[i].isFinished() == false) {
					finished = false;
					break;
				}
			}

			if(finished) {
				// Once turnCounter passes angryGodsTurns, every turn of either side ends with
				// angry gods damage.
				if(turnCounter > angryGodsTurns) {
					currentPhase = phases.ANGRYGODS;
				} else {
					currentPhase = phases.RESOLVE;
				}
			}

			break;

			case phases.ANGRYGODS:

			statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<color=red>The Gods are Angry!</color>";
            MyUtils.Log("processing angry gods");

            // Damage is half the counter: starting at 2 it deals 1, 1, 2, 2, 3, and so on, growing
            // by one every two hits.
            int damageAmount = angryGodsCounter / 2;
			angryGodsCounter++;

			// The damage hits the player whose turn it is: opponentInstance for 0 and the local
			// player for 1.
			if(playerTurn == 0) {
				Player.opponentInstance.Damage(damageAmount, 0.5f, false, null);
				GameObject angryGods = Instantiate(angryGodsEffect);
				angryGods.transform.SetParent (p1EffectLocation.transform, false);
			} else {
				Player.instance.Damage(damageAmount, 0.5f, false, null);
				GameObject angryGods = Instantiate(angryGodsEffect);
				angryGods.transform.SetParent (p2EffectLocation.transform, false);
			}

			currentPhase = phases.RESOLVE;

			break;

			case phases.RESOLVE:    // destroy dead cards and update counter

				// Clears deaths from attacks and angry gods before checking health.
				if(!CondensePlayfield()) {
					nextStepTime = 0;
				}
			
				// check if anyone won
				if(player1.health <= 0 ) {
                    // Opponent health is checked first, so if both reach zero in the same resolve
                    // the local player wins. In solver mode the result goes to AutoBattler and the
                    // coroutine stops without rescheduling or updating stats.
                    if(solverMode == true) {
                        CardSpots.instance.ClearCards();                       
                        currentPhase = phases.END;
                        AutoBattler.instance.NotifyWin();
                        yield break;
                    }
                    // Speed controls may have changed timeScale; it is restored so the end
                    // animations and dialogs run at normal speed.
                    Time.timeScale = 1;
                    p1Info.DeathEffect();
					if(gameMode != GamePlayer.gameModes.REPLAY) victoryEfx.gameObject.SetActive(true);
					battleEnded = true;
                    forfeitButton.Disable();
                    StartCoroutine(PlayerWins(4));
                    currentPhase = phases.END;
					
				} else if(player2.health <= 0 ) {
					if(solverMode == true) {
						CardSpots.instance.ClearCards();                       
						currentPhase = phases.END;
						AutoBattler.instance.NotifyLoss();
						yield break;
					}
					Time.timeScale = 1;
					battleEnded = true;
					p2Info.DeathEffect();
                    forfeitButton.Disable();
                    StartCoroutine(PlayerLoses(4));
                    currentPhase = phases.END;
					
				} else {
                    // next turn
                    currentPhase = phases.STAGING;
                    // Only here does turnCounter advance, together with passing the turn.
                    turnCounter++;
                    if(playerTurn == 0) playerTurn = 1;
                    else playerTurn = 0;
                }

				break;

			// Does nothing, but because PAUSE is not END the loop keeps rescheduling every
			// stepTime until ResumeGame restores the earlier phase.
			case phases.PAUSE:
				break;

			case phases.END:
				break;
		}
        p1Info.UpdateStats();
        p2Info.UpdateStats();

        // END or a canceled battle stops the chain; every other phase schedules the next step.
        if(currentPhase != phases.END && !battleCanceled) StartCoroutine(ProcessStep(nextStepTime));
    }

	/// <summary>
	/// Announces the cast, checks the other side's staging area for a ready counter spell, and only
	/// if none was found notifies both sides and runs every special of the spell.
	/// </summary>
	private void CastSpell(Card spellCard) {

        // Reset before any check so that a countered spell ends with false and the next SPELL step
        // returns it to the deck.
        spellHadTargets = false;

        GameObject spellEffect;

        if(!solverMode) {
            spellEffect = Instantiate(spellEffectPrefab);
			spellEffect.transform.position = spellCard.centerAnchor.transform.position;

			if(playerTurn == 1) {
				statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + Player.instance.displayName + "</color> is casting <#FF00FFFF>" + spellCard.cardData.cardName + "</color>";	
			} else {
				statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + Player.opponentInstance.displayName + "</color> is casting <#FF00FFFF>" + spellCard.cardData.cardName  + "</color>";
			}
        }

		// check for counterspells
		List<CardSpot> theirStagingSpots;

		if(playerTurn == 1) {
			theirStagingSpots = CardSpots.instance.GetSpots( 0, CardSpot.types.STAGING);
		} else {
			theirStagingSpots = CardSpots.instance.GetSpots( 1, CardSpot.types.STAGING);
        }
		
		for(int i = 0; i < theirStagingSpots.Count; i++) {
			
			if(theirStagingSpots[i].isFull()) {
				Card stagingCard = theirStagingSpots[i].cards[0];

				// Only a staged card whose playTime reached zero and which has a special named
				// Counterspell can counter; the first one found in staging order is used.
				if(stagingCard.cardData.playTime == 0 && stagingCard.HasSpecial("Counterspell")) {
					
					counterSpell = stagingCard;

					// The counter card is moved into the acting player's spell area next to the
					// spell it counters.
					CardSpot ourSpellSpot = cardSpots.Get(playerTurn, CardSpot.types.SPELL, true);

                    if(ourSpellSpot) {
                        counterSpell.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
                        counterSpell.cardConfigurator.showNeedsTargetsText = string.Empty;
                        counterSpell.ConfigureAll();
                        cardSpots.MoveCard(counterSpell.currentCardSpot, ourSpellSpot, solverMode, false);
						counterSpell.PlayEntrySound();
                        GameObject counterEffect = Instantiate(spellEffectPrefab);
                        counterEffect.transform.SetParent(counterSpell.centerAnchor.transform);
						GameCanvas.BubbleText("Countered!", spellCard.centerAnchor.transform.position, 0);
						
                    }

                    // Exits the scan after the first counter; counterSpell is recorded even when
                    // no spell spot was free, and either way the spell's specials are skipped.
                    break;
				}
			}

			if(counterSpell != null) break;
		}

		// if no counterspell - process the spell
		if(counterSpell == null) {

            // The caster's side hears OnSpellCast and the other side OnOpponentSpellCast before
            // any effect is applied.
            NotifyAllSpecials(playerTurn, "OnSpellCast");
			NotifyAllSpecials(1 - playerTurn, "OnOpponentSpellCast");

			List<Special> specials = spellCard.cardData.specials;
			// All specials of the spell run, not only the first; any one with targets makes the
			// spell count as having had targets.
			foreach(Special special in specials) {
				special.Process(solverMode);
				if(special.hadTargets) spellHadTargets = true;
			}
		}

	}

	/// <summary>
	/// For each side, removes every play card with defense at or below zero, slides the remaining
	/// play and staging cards toward the lowest spots, and notifies the play cards. Returns true if
	/// anything died or moved, which callers use to decide whether to wait for animations.
	/// </summary>
	public bool CondensePlayfield() {
		// kill and condense playfield
		bool somethingCharged = false;
		
		for(int player = 0; player < 2; player++) {

			// play area
			List<CardSpot> playSpots = cardSpots.GetSpots(player, CardSpot.types.PLAY);

			// The scan repeats until a full pass finds no dead card, because the leave-play
			// notifications can lower other cards' defense.
			bool foundDead = true;
			
			do {
				foundDead = true;
				for(int i = 0; i < playSpots.Count; i++) {
					if(playSpots[i].isFull() && playSpots[i].cards[0].cardData.defense <= 0) {
						foundDead = false;
						
						lastCardLeft = playSpots[i].cards[0]; // set before card leaves spots
						playSpots[i].cards[0].NotifySpecials("OnCardLeftPlay");
						playSpots[i].cards[0].MoveToGraveyard(solverMode);

						somethingCharged = true;

                        // Every other occupied play spot of the same side hears OnAllyCardLeftPlay
                        // for each card that leaves.
                        for(int j = 0; j < playSpots.Count; j++) {
							if(i != j) {
								if(playSpots[j].isFull()) playSpots[j].cards[0].NotifySpecials("OnAllyCardLeftPlay");
							}
						}

                        
                    }
				}
			} while(foundDead == false);

            // slideIndex holds the first empty spot; each later card moves there and the index
            // advances. Example: spots A, empty, B, empty, C give slideIndex 1; B moves to 1, C to
            // 2, leaving A, B, C, empty, empty.
            int slideIndex = -1;

			for(int i = 0; i < playSpots.Count; i++) {
				if(playSpots[i].isFull()) {
					if(slideIndex >= 0) {
						cardSpots.MoveCard(playSpots[i], playSpots[slideIndex], solverMode, false);
						statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "Battlefield condensing...";
                        somethingCharged = true;
                        slideIndex++;
                    }
				} else {
					if(slideIndex == -1) slideIndex = i;
				}
			}

			// Every remaining play card is told OnCondensed, whether or not anything moved.
			for(int i = 0; i < playSpots.Count; i++) {
				if(playSpots[i].isFull() == true) {
					playSpots[i].cards[0].NotifySpecials("OnCondensed");
				}
			}

            // staging area

            List<CardSpot> stagingSpots = cardSpots.GetSpots(player, CardSpot.types.STAGING);

            // Staging cards slide the same way but get no notification.
            slideIndex = -1;

            for(int i = 0; i < stagingSpots.Count; i++) {
                if(stagingSpots[i].isFull()) {
                    if(slideIndex >= 0) {
                        cardSpots.MoveCard(stagingSpots[i], stagingSpots[slideIndex], solverMode, false);
                        statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "Battlefield condensing...";
                        somethingCharged = true;
                        slideIndex++;
                    }
                } else {
                    if(slideIndex == -1) slideIndex = i;
                }
            }

        }

		return somethingCharged;

    }

    /// <summary>
    /// Ends the battle at once as a win with no delay; setting END makes the running ProcessStep
    /// stop at its next check.
    /// </summary>
    public void IWin() {
        currentPhase = phases.END;
        Time.timeScale = 1;
        StartCoroutine(PlayerWins(0f));
    }

    /// <summary>
    /// After the delay, clears effects, updates XP and gold counters, applies the mode's rating and
    /// server calls, saves where the mode does, and finally opens the reward window for every mode
    /// except REPLAY and DIRECT.
    /// </summary>
    private IEnumerator PlayerWins(float delay = 4) {

        yield return new WaitForSeconds(delay);
        statusText.text = string.Empty;
        MusicPlayer.instance.FadeOut(1);
        ParticleManager.instance.StopAll();
        EffectGroup.DestroyAll();

        battleStarted = false;

        RewardWindow rewards = winDialog.GetComponent<RewardWindow>();
        rewards.mission = currentMission;

        bool awardChest = true;

        // limit exp if this is a replay
        if(gameMode == gameModes.REPLAY) {
            // A replay zeroes the mission's XP and gold rewards on the mission object itself and
            // skips battle count, XP and challenges.
            currentMission.XPReward = 0;
            currentMission.goldReward = 0;
        } else {
            // Counted only for battles that are not replays.
            Player.instance.battleCount++;

            // award XP for the battle win

            int baseXP = 0;

            if(gameMode == gameModes.MISSION) {
                baseXP = MissionManager.instance.GetXPReward();
            } else { 
                baseXP = currentMission.XPReward;
            }

            // Total XP is the base plus the purchased bonus plus the video bonus, each computed
            // from the same base.
            int xpReward = SpecialPurchaseManager.CalcBonusXP(baseXP) + baseXP + Player.instance.GetVideoXPBonus(baseXP);

            // The level check compares XP before and after the reward, so it must run before the
            // XP is added. A level-up refills energy and grants 2 gems.
            if(XPTable.instance.LevelChanged(Player.instance.selectedHero.xp, (Player.instance.selectedHero.xp + xpReward))) {
                leveledUp = true;
                MetricsManager.Write(MetricsManager.StatType.GAINED_LEVEL, 1);
                Player.instance.energy = Player.instance.maxEnergy;
                Player.instance.gems += 2;
                Player.instance.gemsFromLevels += 2;
                Player.instance.totalGemsEarned += 2;
            }

            Player.instance.selectedHero.xp += xpReward;

            // A win clears the forfeit count that ForfeitConfirmed uses to stop rating loss.
            Player.instance.forfeitCount = 0;

            // process 'battles won' challenges
            ChallengeManager.instance.GameWon();
        }

        // Each mode decides whether a chest is awarded, which rating is shown, which gold counter
        // the mission gold is added to, and what the server is told.
        switch(gameMode) {
            case gameModes.ARENA:

                awardChest = true;

                // arena ELO
                int oldElo = (int)Player.instance.eloScore;

                // Arena wins always use the standard K-factor, even though tournament loss
                // estimates use a separate one.
                int newElo = MyUtils.EloCalc(true, oldElo, (int)Player.opponentInstance.eloScore, @global.kFactor);

                // this is where the weirdness happens where ELO starts out negative
                int eloDiff =  newElo - oldElo;
                MyUtils.Log("old elo = " + oldElo + " new elo = " + newElo + " diff = " + eloDiff);
                rewards.ratingGain = eloDiff;

                // The rank-up check compares bountyXP before and after the gain, so it runs before
                // the gain is added.
                if(EloRewards.instance.LevelChanged((int)Player.instance.bountyXP, (int)(Player.instance.bountyXP + eloDiff))) {
                    MyUtils.Log("Player ranked up");
                    rankedUp = true;
                }

                Player.instance.bountyXP += eloDiff;

                // The rating is stored before SetEloBest so a new best is recorded in the same
                // save.
                Player.instance.eloScore = newElo;

                QuickbattleManager.instance.NotifyWin();
                rewards.ratingType = RewardWindow.ratingTypes.BOUNTY;
                rewards.fixedGoldAmount = true;
                Player.instance.goldFromArena = Player.instance.goldFromArena + currentMission.goldReward;

                ServerManager.instance.TrackWinnerLoser(Player.instance.playerName, Player.opponentInstance.playerName, "arena");
                ServerManager.instance.BattleEnd();
                Player.instance.SetEloBest();
				PlayerSaveManager.instance.SaveImmediately ();

                break;

			case gameModes.TOURNEY:

				awardChest = false;

				// tourney rating
				int oldTourneyElo = (int)Player.instance.tourneyElo;

				// A tournament win always adds exactly one point, so the gain shown is 1.
				int newTourneyElo = oldTourneyElo + 1;

				eloDiff = newTourneyElo - oldTourneyElo;
				MyUtils.Log("old elo = " + oldTourneyElo + " new elo = " + newTourneyElo + " diff = " + eloDiff);
				rewards.ratingGain = eloDiff;

				if(EloRewards.instance.LevelChanged((int)Player.instance.bountyXP, (int)(Player.instance.bountyXP + eloDiff))) {
					MyUtils.Log("Player ranked up");
					rankedUp = true;
				}

				Player.instance.bountyXP += eloDiff;

				Player.instance.tourneyElo = newTourneyElo;

				MyUtils.Log("Set tourney elo to " + newTourneyElo);

				QuickbattleManager.instance.NotifyWin();
				rewards.ratingType = RewardWindow.ratingTypes.GAUNTLET;
				rewards.fixedGoldAmount = true;
				Player.instance.goldFromArena = Player.instance.goldFromArena + currentMission.goldReward;

				ServerManager.instance.TrackWinnerLoser(Player.instance.playerName, Player.opponentInstance.playerName, "tourney");
				PlayerSaveManager.instance.SaveImmediately ();

				break;

			case gameModes.REVENGE:      
                MyUtils.Log("mode is revenge, not calculating ELO");

                awardChest = false;
                QuickbattleManager.instance.NotifyWin();
                rewards.ratingType = RewardWindow.ratingTypes.BOUNTY;
                rewards.fixedGoldAmount = true;
                Player.instance.goldFromRevenge = Player.instance.goldFromRevenge + currentMission.goldReward;

                ServerManager.instance.TrackWinnerLoser(Player.instance.playerName, Player.opponentInstance.playerName, "revenge");

                break;

            case gameModes.COLISEUM:

                awardChest = false;
                QuickbattleManager.instance.NotifyWin();
                rewards.ratingType = RewardWindow.ratingTypes.GAUNTLET;
                rewards.ratingGain = 0;
                rewards.fixedGoldAmount = true;
                Player.instance.goldFromGauntlet = Player.instance.goldFromGauntlet + currentMission.goldReward;
                ServerManager.instance.TrackWinnerLoser(Player.instance.playerName, Player.opponentInstance.playerName, "gauntlet");
                PlayerSaveManager.instance.SaveImmediately();

                break;

            case gameModes.MISSION:

                // Whether a mission win grants a chest is left to MissionManager.
                awardChest = MissionManager.instance.awardChest;
				
				rewards.ratingGain = 0;
                rewards.fixedGoldAmount = true;
                Player.instance.goldFromMissions = Player.instance.goldFromMissions + currentMission.goldReward;

                MissionManager.instance.NotifyWin();
                PlayerSaveManager.instance.SaveImmediately();
                break;

            case gameModes.REPLAY:

                awardChest = false;
                // Replay and direct battles show only the replay dialog and no rewards.
                replayDialog.Show(true);
                QuickbattleManager.instance.RestorePlayer();
                break;

            case gameModes.DIRECT:

                awardChest = false;
                replayDialog.Show(true);
                break;

            case gameModes.CREWOFFENSE:

            case gameModes.CREWDEFENSE:


                // Offensive and defensive crew wins share this branch; only the tracking label
                // sent to the server differs.
                QuickbattleManager.instance.NotifyWin();
                rewards.ratingGain = 0;
                rewards.fixedGoldAmount = true;
                Player.instance.goldFromCrews = Player.instance.goldFromCrews + currentMission.goldReward;

                awardChest = false;
                ServerManager.instance.TrackWinnerLoser(Player.instance.playerName, Player.opponentInstance.playerName, gameMode == gameModes.CREWOFFENSE ? "crewbattle_off" : "crewbattle_def");
                break;
		}



		// The reward window starts the chain RewardDialogClosed, chest, rank-up, level-up,
		// ExitBattle.
		if(gameMode != GamePlayer.gameModes.REPLAY && gameMode != GamePlayer.gameModes.DIRECT) {
			GameCanvas.instance.ShowModalBlock();
			ModalBlock.instance.transform.SetAsLastSibling();
			winDialog.gameObject.SetActive (true);
			winDialog.transform.SetAsLastSibling();
			winDialog.GetComponent<PanelHideShow> ().Show ();

            // The first DoReward argument is true only for missions.
            if(gameMode == gameModes.MISSION) {
                winDialog.GetComponent<RewardWindow> ().DoReward (true, awardChest);
            } else {
                winDialog.GetComponent<RewardWindow> ().DoReward (false, awardChest);
            }
        }
	}

	/// <summary>
	/// After the delay, closes open overlays, unpauses, sets the defeat text, and applies the
	/// mode's rating and server calls before showing the defeat or replay dialog.
	/// </summary>
	private IEnumerator PlayerLoses(float delay = 4) {

		yield return new WaitForSeconds (delay);

        ParticleManager.instance.StopAll();
        MusicPlayer.instance.FadeOut(1);
        EffectGroup.DestroyAll();

        //turn off cardviewer if it's open
        if(CardDetailDialog.instance && CardDetailDialog.instance.gameObject.activeInHierarchy) {
            CardDetailDialog.instance.Close();
        }

        // A paused game is resumed so the defeat dialog is not frozen.
        if(SpeedControl.instance.paused == true) {
            SpeedControl.instance.Resume(true);
        }

        if(playerDiedByNoCards) {
            loseDialog.loseTextOverride = "You ran out of cards and died.";
        } else {
            loseDialog.loseTextOverride = string.Empty;
        }

        battleStarted = false;
        // Losses count toward battleCount in every mode except replay.
        if(gameMode != gameModes.REPLAY) Player.instance.battleCount++;

        switch(gameMode) {

			case gameModes.ARENA:               
			int oldElo = (int)Player.instance.eloScore;
			int newElo = MyUtils.EloCalc(false, oldElo, (int)Player.opponentInstance.eloScore, @global.kFactor);

			// never calc a loss that results in loss of more than half of highest elo earned
			int minElo = Player.instance.eloBest / 2;
			// Same floor as SaveBattleStart: half of eloBest, capped at 1000, raising any lower
			// new rating.
			MyUtils.Log("min elo = " + minElo);
			if(minElo > 1000) minElo = 1000;
			if(newElo < minElo) newElo = minElo;

			int eloDiff = 0;
			
			// After more than two consecutive forfeits loseEloOnForfeit is false, the rating is
			// not changed and the dialog shows a difference of 0.
			if(loseEloOnForfeit == true) {
				eloDiff = newElo - oldElo;
				Player.instance.eloScore = newElo;
			}
			
			MyUtils.Log("elo diff = " + eloDiff);
			loseDialog.Show(gameMode, eloDiff);
			ServerManager.instance.TrackWinnerLoser(Player.opponentInstance.playerName, Player.instance.playerName, "arena");
			ServerManager.instance.BattleEnd();
			Player.instance.SetEloBest();
			QuickbattleManager.instance.NotifyLoss();
			PlayerSaveManager.instance.SaveImmediately();
			break;

			case gameModes.TOURNEY:

				int oldTourneyElo = (int)Player.instance.tourneyElo;

				// A tournament loss keeps the rating unless it is below 400, in which case it
				// rises to 400. Example: 380 becomes 400 and shows +20; 520 stays and shows 0.
				int newTourneyElo = oldTourneyElo;
				if(newTourneyElo < 400) newTourneyElo = 400;

				eloDiff = 0;

				eloDiff = newTourneyElo - oldTourneyElo;
				Player.instance.tourneyElo = newTourneyElo;

				loseDialog.Show(gameMode, eloDiff);

				ServerManager.instance.TrackWinnerLoser(Player.opponentInstance.playerName, Player.instance.playerName, "tourney");
				QuickbattleManager.instance.NotifyLoss();
				PlayerSaveManager.instance.SaveImmediately();
				break;

            case gameModes.REVENGE:
                loseDialog.Show(gameMode, 0);
                ServerManager.instance.TrackWinnerLoser(Player.opponentInstance.playerName, Player.instance.playerName, "revenge");
                QuickbattleManager.instance.NotifyLoss();

                break;

            case gameModes.COLISEUM:
                loseDialog.Show(gameMode, 0);
                ServerManager.instance.TrackWinnerLoser(Player.opponentInstance.playerName, Player.instance.playerName, "gauntlet");
                QuickbattleManager.instance.NotifyLoss();
                PlayerSaveManager.instance.SaveImmediately();
                ServerManager.instance.BattleEnd();
                break;



            case gameModes.MISSION:

                loseDialog.Show(gameMode, 0);
                break;

            case gameModes.REPLAY:

                replayDialog.Show(false);
                QuickbattleManager.instance.RestorePlayer();
                break;

            case gameModes.DIRECT:

                loseDialog.Show(gameMode, 0);
                // Direct and crew defeats shift the dialog's instantiate offset down by one unit.
                InstantiateObject ia = loseDialog.GetComponent<InstantiateObject>();
                ia.offset.y = -1;
                break;

            case gameModes.CREWOFFENSE:

            case gameModes.CREWDEFENSE:

                loseDialog.Show(gameMode, 0);
                ia = loseDialog.GetComponent<InstantiateObject>();
                ia.offset.y = -1;

                ServerManager.instance.TrackWinnerLoser(Player.opponentInstance.playerName, Player.instance.playerName, "crewbattle");
                QuickbattleManager.instance.NotifyLoss();
                break;
		}

		
	}
	
	/// <summary>
	/// Starts a new battle with a fresh seed, which StartBattle consumes.
	/// </summary>
	public void RestartBattle() {
        MyUtils.Log("restarting battle...");
		CardSpots.instance.ClearCards();
		Player.instance.battleSeed = MyUtils.GetSeed();
		MusicPlayer.instance.Restart();
		StartBattle();
	}

    /// <summary>
    /// Repeats the current battle by handing the current seed back to StartBattle.
    /// </summary>
    public void ReplayBattle() {
        MyUtils.Log("Replaying battle...");
        CardSpots.instance.ClearCards();
        Player.instance.battleSeed = seed;
        MusicPlayer.instance.Restart();
        StartBattle();
    }

    /// <summary>
    /// Rebuilds attackSteps for the acting side: starting equipment on the first two turns, then
    /// equipment, then hero specials, then the non-passive specials of each play card from
    /// startingIndex onward. Before each side's and each opposing card's turn, the non-acting side
    /// is notified with PreOpponentProcessTurn.
    /// </summary>
    public void BuildAttackList(int startingIndex = 0) {
		attackSteps = new List<Special>();

        int i;

        List<Special> eqSpecials;


        // hero must be checked first
        bool firstTurn = false;
        // turnCounter 0 and 1 are each side's first turn, so starting equipment runs once per
        // side.
        if(turnCounter < 2) firstTurn = true;

        if (playerTurn == 0) {

            // startcoins
            if(firstTurn) {
                // Starting equipment and equipment specials are queued whether passive or not;
                // ProcessSpecial skips the passive ones later.
                eqSpecials = Player.opponentInstance.deck.startingEqSpecials;
                for (i = 0; i < eqSpecials.Count; i++) {
                    attackSteps.Add(eqSpecials[i]);
                }
            }

            // equipment
			eqSpecials = Player.opponentInstance.deck.equipmentSpecials;
			for(i = 0; i < eqSpecials.Count; i++) {
                // Only the opponent's equipment and hero specials get myPlayer assigned here.
                eqSpecials[i].myPlayer = Player.opponentInstance;
				attackSteps.Add(eqSpecials[i]);
			}

            // hero
            eqSpecials = Player.opponentInstance.selectedHero.heroSpecials;
            for (i = 0; i < eqSpecials.Count; i++) {
                attackSteps.Add(eqSpecials[i]);
                eqSpecials[i].myPlayer = Player.opponentInstance;
            }

            // The other player is notified before any of the acting side's card specials are
            // queued.
            Player.instance.NotifySpecials ("PreOpponentProcessTurn");
		} else {

            if(firstTurn) {
                eqSpecials = Player.instance.deck.startingEqSpecials;
                for (i = 0; i < eqSpecials.Count; i++) {
                    attackSteps.Add(eqSpecials[i]);
                }
            }

            eqSpecials = Player.instance.deck.equipmentSpecials;
			for(i = 0; i < eqSpecials.Count; i++) {
				attackSteps.Add(eqSpecials[i]);
			}

            eqSpecials = Player.instance.selectedHero.heroSpecials;
            for (i = 0; i < eqSpecials.Count; i++) {
                attackSteps.Add(eqSpecials[i]);
            }

            Player.opponentInstance.NotifySpecials ("PreOpponentProcessTurn");
		}

		// Cards are queued in play spot order, so the leftmost card acts first.
		List<CardSpot> playSpots = cardSpots.GetSpots(playerTurn, CardSpot.types.PLAY);

		for(i = startingIndex; i < playSpots.Count; i++) {
			CardSpot slot = playSpots[i];
			if(slot.cards != null && slot.cards.Count > 0) {
				Card card = slot.cards[0];
				// The card facing each acting card is notified before that card's specials are
				// queued.
				CardSpot opposing = CardSpots.instance.GetOpposing(slot);
				if(opposing.isFull()) {
					opposing.cards[0].NotifySpecials ("PreOpponentProcessTurn");
				}

				List<Special> specials = card.cardData.specials;
				foreach(Special special in specials) {
                   
                    // non-passive abilities go on the list for processing
                    if(!special.passive) {
						attackSteps.Add(special);
                    }
                }
            }
		}

		// The list is always walked from its start, even when startingIndex skips cards.
		attackStepIndex = 0;
	}

	/// <summary>
	/// Adds a card's non-passive specials at the end of the current attack list, so they run later
	/// this turn.
	/// </summary>
	public void AppendAttackList(Card card) {
		List<Special> specials = card.cardData.specials;
		foreach(Special special in specials) {
            
			// non-passive abilities go on the list for processing
			if(!special.passive) {
				attackSteps.Add(special);
            }
        }
	}

    /// <summary>
    /// Queues a card's non-passive, non-debuff specials again, just before the first place in
    /// attackSteps where its first such special appears. Nothing is inserted if the card has none
    /// or that special is not in the list.
    /// </summary>
    public void Overdrive(Card card) {

        List<Special> specials = card.cardData.specials;
        List<Special> overdrive = new List<Special>();

        for(int i = 0; i < specials.Count; i++) {
            if(specials[i].passive == false && specials[i].debuff == false) overdrive.Add(specials[i]);
        }

        if(overdrive.Count > 0) {
            for(int i = 0; i < attackSteps.Count; i++) {
                if(attackSteps[i] == overdrive[0]) {
                    for(int j = 0; j < overdrive.Count; j++) {
                        // Each insert goes at the same index, so the copies end up in reverse
                        // order. Example: overdrive X, Y with X found at 5 gives Y, X, X from
                        // index 5 onward.
                        attackSteps.Insert(i, overdrive[j]);
                    }
                    break;
                }
            }
        }

    }

	/// <summary>
	/// Card highlighted for the previous special; it is unhighlighted before the next special runs
	/// and when the ATTACK phase ends.
	/// </summary>
	private Card lastHighlightCard;

	/// <summary>
	/// Runs the special at attackStepIndex and sets the status text. Returns true when the special
	/// is passive or found no targets, so the ATTACK phase skips the delay, and false when it acted
	/// or the entry is null.
	/// </summary>
	private bool ProcessSpecial() {

		Special nextSpecial = attackSteps[attackStepIndex];

		// Unity's null check also treats a destroyed special as missing; such an entry is skipped
		// and keeps the normal delay.
		if(nextSpecial) {

            // A special with its own positive step time replaces the default delay for this step.
            if(nextSpecial.stepTimeOverride > 0) nextStepTime = nextSpecial.stepTimeOverride;

			if(lastHighlightCard != null) lastHighlightCard.Unhighlight();
			// find out which player the special belongs to

			Card parentCard = lastHighlightCard = nextSpecial.GetComponentInParent<Card>();

			string cardname;
			if(parentCard) {
				if(parentCard.cardData.displayName != string.Empty) {
					 cardname = parentCard.cardData.displayName;
				} else {
					cardname = parentCard.cardData.cardName;
				}
				
                if(!nextSpecial.passive) {
					if(nextSpecial.basicAttack) {
                        // A basic attack runs only when the card's attack is above zero.
                        if(parentCard.cardData.attack > 0) {
							statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + cardname +"</color> is attacking";
							attackSteps[attackStepIndex].Process(solverMode);
						}
                    } else {
						// Other specials are processed first, and the message is shown only if
						// they found targets, red for debuffs and green otherwise.
						attackSteps[attackStepIndex].Process(solverMode);
                        if(nextSpecial.hadTargets == true) {
                            if(nextSpecial.debuff) {
								statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + cardname + "</color> is <color=red>" + nextSpecial.specialName + "</color>";
							} else {
								statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + cardname + "</color> is using <color=green>" + nextSpecial.specialName + "</color>";
							}
                        }
					}
					
                    // Attack notifications fire only for a basic attack by a card that is not
                    // paralyzed or stunned: OnAttack to the attacker, OnAttacked to the card
                    // opposite it, and OnNeighborAttacked to that card's occupied neighbors.
                    if(nextSpecial.basicAttack == true && parentCard.cardData.attack > 0
						&& parentCard.paralyzed == false && parentCard.stunned == false) {
						parentCard.NotifySpecials("OnAttack");
						Card opposingCard = cardSpots.GetOpposingCard(parentCard);
						if(opposingCard) {
							opposingCard.NotifySpecials("OnAttacked");
							List<CardSpot> neighbors = cardSpots.GetNeighbors(opposingCard.currentCardSpot);
							foreach(CardSpot neighborSpot in neighbors) {
                                if(neighborSpot.isFull()) neighborSpot.cards[0].NotifySpecials("OnNeighborAttacked");
							}
						}
						
					}
					// The card stays highlighted until the next special runs.
					if(nextSpecial.hadTargets) parentCard.Highlight();
				}
            } else { // not child of a card
				// Specials not on a card, such as equipment and hero specials, run here; only hero
				// specials get a status message.
				if(!nextSpecial.passive) {
					attackSteps[attackStepIndex].Process(solverMode);
					if(nextSpecial.hadTargets) {
						HeroData parentHero = nextSpecial.GetComponentInParent<HeroData>();
						if(parentHero) {
							statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + "<#00FFFFFF>" + parentHero.heroName + "</color> is using <color=green>" + nextSpecial.specialName + "</color>";
						}
					}
				}
			}

			
				
			bool passive = attackSteps[attackStepIndex].passive;

			// Evaluated after processing, so hadTargets reflects this run.
			if(passive || !attackSteps[attackStepIndex].hadTargets) {
				return true;
			}

			return false;

        } else {
			return false;
		}
	}

	/// <summary>
	/// Draws one card for the acting side into the first empty staging spot. Returns the card, or
	/// null both when staging is full (nothing happens) and when the deck is empty (the acting
	/// player takes 2 damage).
	/// </summary>
	public Card DrawCard() {

		Card card = null;

		CardSpot stagingSpot = cardSpots.Get(playerTurn, CardSpot.types.STAGING, true);

		// With a full staging area there is no draw and no damage.
		if(stagingSpot) {
			
			// The draw is also stored in drawnCard.
			drawnCard = decks[playerTurn].Draw();
			card = drawnCard;
			if(drawnCard) {
                
                // apply monoelement bonus BEFORE any attack amount adjustments
                if(drawnCard.cardData.cardColor == heroes[playerTurn].heroRace && drawnCard.cardData.monoBonusApplied == false) {
								// A card matching the hero's race gains 1 defense and 1 max
								// defense, once per card data because of the monoBonusApplied
								// flag.
								drawnCard.cardData.maxDefense++;
								drawnCard.cardData.defense++;
								drawnCard.cardData.monoBonusApplied = true;
                            }

                // The card is first placed in the side's deck spot so MoveCard has a source spot
                // to move it from into staging.
                CardSpot tempSpot = cardSpots.Get(playerTurn, CardSpot.types.DECK, false);
				tempSpot.add(drawnCard, true);
                cardSpots.MoveCard(tempSpot, stagingSpot, solverMode, false);
				if(solverMode == false) SoundPlayer.instance.Play(drawCardSound, drawCardVolume);

				// show staging help once
				if(playerTurn == 1 && cardEnteredStagingHelpShown == false) {
					// Shown only on the local player's first draw into staging.
					TriggeredHelp.instance.ShowHelp(2);
					cardEnteredStagingHelpShown = true;
				}

			} else { // unable to draw a card; deal flat damage
								
				// DamagePlayer routes index 0 to the opponent, matching playerTurn.
				DamagePlayer(playerTurn, 2, null);

				if(playerTurn == 1) {
					statusText.text = "<color=white>Turn " + (turnCounter + 1) + ": </color>" + Player.instance.displayName + " was unable to draw a card and <color=red> took 2 damage </color>";				
					// Outside solver mode the damage lands after its effect delay, so the amount still to come counts.
					if(Player.instance.health - (solverMode ? 0 : Player.instance.lastDamageAmount) <= 0) playerDiedByNoCards = true;
					
				} else {
					statusText.text =  "<color=white>Turn " + (turnCounter + 1) + ": </color>" + Player.opponentInstance.displayName + " was unable to draw a card and <color=red> took 2 damage </color>";
					// Help 1 is shown every time the opponent cannot draw.
					TriggeredHelp.instance.ShowHelp(1);
				}

				var effect = Instantiate(noCardEffectPrefab);

				if(playerTurn == 0) {
					effect.transform.SetParent(p1Info.transform, false);
				} else {
					effect.transform.SetParent(p2Info.transform, false);
				}
			}
		}
       
		return card;
	}

    /// <summary>
    /// Creates a new card in the acting side's first empty play spot and sends the same entry
    /// notifications as a card entering from staging. Returns null and creates nothing when the
    /// play area is full.
    /// </summary>
    public Card SummonCard(CardData summonCardData, bool applyMoraleBuff = true) {

		
        Card card = null;

		CardSpot playSpot = cardSpots.Get(playerTurn, CardSpot.types.PLAY, true);

		if(playSpot) {
	
			card  = Factory.MakeCard(summonCardData, true);
	
			// The mono-element defense bonus can be skipped by passing false.
			if(applyMoraleBuff && card.cardData.cardColor == heroes[playerTurn].heroRace
 && card.cardData.monoBonusApplied == false) {
				card.cardData.maxDefense++;
				card.cardData.defense++;
				card.cardData.monoBonusApplied = true;
			}

            card.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
			card.ConfigureAll();
			
			// The spot is moved to the first sibling position and the card takes the spot's scale.
			playSpot.add(card, true);
            card.transform.localScale = playSpot.transform.localScale;
			playSpot.transform.SetAsFirstSibling();

			List<CardSpot> playSpots = CardSpots.instance.GetSpots(playerTurn, CardSpot.types.PLAY);
			List<CardSpot> opponentSpots = CardSpots.instance.GetSpots(1 - playerTurn, CardSpot.types.PLAY);

			lastCardEntered = card;

			for(int i = 0; i < playSpots.Count; i++) {
				if(playSpots[i] != playSpot) {
					if(playSpots[i].isFull()) playSpots[i].cards[0].NotifySpecials("OnAllyCardEnteredPlay");
				}
			}

			for(int i = 0; i < opponentSpots.Count; i++) {
				if(opponentSpots[i].isFull()) opponentSpots[i].cards[0].NotifySpecials("OnEnemyCardEnteredPlay");
			}
		
			// The owner is set before the players and the new card are notified.
			if(playerTurn == 0) {
				card.SetOwner(Player.opponentInstance);
				Player.opponentInstance.NotifySpecials("OnAllyCardEnteredPlay");
				Player.instance.NotifySpecials("OnEnemyCardEnteredPlay");
			} else {
				card.SetOwner(Player.instance);
                Player.instance.NotifySpecials("OnAllyCardEnteredPlay");
				Player.opponentInstance.NotifySpecials("OnEnemyCardEnteredPlay");
			}

			CardData cData = card.cardData;
			for(int i = 0; i < cData.specials.Count; i++) {
				// Twin specials on a summoned card are flagged as summoned before
				// OnCardEnteredPlay reaches them.
				if(cData.specials[i].specialName == "Twin") {
					Special_Twin twin =  cData.specials[i].GetComponent<Special_Twin>();
					twin.summoned = true;
				}
			}

			card.NotifySpecials("OnCardEnteredPlay");
		}

        return card;
    }

    /// <summary>
    /// Index 0 damages player1, the opponent, and 1 damages player2, the local player; the panel
    /// effect plays only outside solver mode.
    /// </summary>
    public void DamagePlayer(int playerID, int amount, Special damagedBy) {
        if(playerID == 0) {
            player1.Damage(amount, 0.5f, solverMode, damagedBy);
			if(solverMode == false) p1Info.DamageEffect();
        } else {
            player2.Damage(amount, 0.5f, solverMode, damagedBy);
			if(solverMode == false) p2Info.DamageEffect();
        }
    }

	private void GameOver() {

	}

	/// <summary>
	/// Takes effect from the next step, since each step starts from stepTime.
	/// </summary>
	public void SetSpeed(float newStepTime) {
		stepTime = newStepTime;
	}

    /// <summary>
    /// Set elsewhere when a chest should open right after the reward window; RewardDialogClosed
    /// consumes and clears it.
    /// </summary>
    [HideInInspector]
	public  RewardTable openImmediateChest;

    /// <summary>
    /// First link of the post-victory chain: opens the pending chest if one is set, otherwise
    /// continues to RewardsFinished. OpenChestClosed also ends in RewardsFinished.
    /// </summary>
    public void RewardDialogClosed() {

        if(openImmediateChest != null) {
			openChest.gameObject.SetActive(true);
            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            openChest.heroData = Player.instance.selectedHero;
			openChest.GetComponent<PanelHideShow>().Show();
			openChest.transform.SetAsLastSibling();
			openChest.Show(openImmediateChest);
			openImmediateChest = null;
		} else {
            RewardsFinished();
        }
    }

	public void OpenChestClosed() {
		RewardsFinished();
	}

    /// <summary>
    /// Shows the rank-up dialog, or the level-up popup if there was no rank-up, or exits.
    /// RankUpDialogClosed and LevelUpDialogClosed continue the chain, so both dialogs can appear in
    /// that order.
    /// </summary>
    public void RewardsFinished() {
        if(rankedUp) {
            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            rankUpDialog.gameObject.SetActive(true);
            rankUpDialog.transform.SetAsLastSibling();
            rankUpDialog.GetComponent<PanelHideShow>().Show();
        } else if(leveledUp) {
            NotifyPopup.instance.ShowLevelUp();
        } else {
			ExitBattle();
		}
    }

    public void RankUpDialogClosed() {
        if(leveledUp) {
            NotifyPopup.instance.ShowLevelUp();
        } else {
            ExitBattle();
        }
    }

    public void LevelUpDialogClosed() {
        ExitBattle();
    }

    /// <summary>
    /// Sets PAUSE so the loop keeps polling without progressing.
    /// </summary>
    public void PauseGame() {
		MyUtils.Log("Game Paused");
		if(currentPhase != phases.PAUSE) lastPhase = currentPhase;
		currentPhase = phases.PAUSE;
		
	}

	/// <summary>
	/// Restores the phase saved by PauseGame; calling it without a preceding pause restores
	/// whatever lastPhase last held.
	/// </summary>
	public void ResumeGame() {
		MyUtils.Log("Game Resumed");
		currentPhase = lastPhase;
	}

	/// <summary>
	/// Counts a bot catch if the bot test dialog is still active, cleans up both decks, restores
	/// normal time, and loads the scene for the mode.
	/// </summary>
	public void ExitBattle() {

        if(botTestDialog.gameObject.activeInHierarchy) {
            MyUtils.Log("flagged as bot");
            Player.instance.botCatches++;
            PlayerSaveManager.instance.SaveImmediately();
        }

        Player.instance.deck.CleanUp();
        Player.opponentInstance.deck.CleanUp();

        MyUtils.Log("exiting battle");

		Time.timeScale = 1;

        // Arena, gauntlet and tournament return to arena; direct and crew battles to crew;
        // missions to mission; any other mode, such as replay, revenge or coliseum, to the last
        // main level.
        switch(gameMode) {
			
			case gameModes.ARENA:
			case gameModes.GAUNTLET:
			case gameModes.TOURNEY:
			LevelManager.instance.LoadLevelFade("arena");
			break;

            case gameModes.DIRECT:

            LevelManager.instance.LoadLevelFade("crew");
            break;

            default:
                MyUtils.Log("Exit battle - loading last level");
                LevelManager.instance.LoadLastMainLevelFade();
                break;

            case gameModes.MISSION:
                LevelManager.instance.LoadLevelFade("mission");
                break;

            case gameModes.CREWOFFENSE:
            case gameModes.CREWDEFENSE:
                LevelManager.instance.LoadLevelFade("crew");
                break;



        }

	}

    /// <summary>
    /// Removes a card from its spot after removeDelay, then either recycles it to the graveyard or
    /// destroys its object after destroyTime.
    /// </summary>
    public void RemoveFromPlay(Card whichCard, float removeDelay = 0, float destroyTime = 1, bool recycle = false) {
        StartCoroutine(RemoveFromPlayDelay(whichCard, removeDelay, destroyTime, recycle));
    }

    IEnumerator RemoveFromPlayDelay(Card whichCard, float removeDelay = 0, float destroyTime = 1, bool recycle = false) {
        yield return new WaitForSeconds(removeDelay);

        whichCard.currentCardSpot.remove(whichCard);

        if(recycle) {		
            whichCard.MoveToGraveyard(true);
        } else {
            Destroy(whichCard.gameObject, destroyTime);
        }	
    }

    /// <summary>
    /// Ignored until the coin flip has finished. Replays exit at once; other modes pause and ask
    /// for confirmation.
    /// </summary>
    public void ForfeitBattle() {

        if(!battleStarted) return;

        SpeedControl.instance.Pause(false);

        if(gameMode == gameModes.REPLAY) {

            ForfeitConfirmed();

        } else {

            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            forfeitDialog.Show();
            forfeitDialog.transform.SetAsLastSibling();
            PauseGame();
        }

	}

    /// <summary>
    /// Hides the dialog and resumes both the speed control and the saved phase.
    /// </summary>
    public void ForfeitCanceled() {
        forfeitDialog.Hide();
        SpeedControl.instance.Resume(false);
        ModalBlock.instance.Hide();
        ResumeGame();
    }

    /// <summary>
    /// Ends the battle as a loss with no delay, unless it has already reached END.
    /// </summary>
    public void ForfeitConfirmed() {
        forfeitDialog.Hide();
        ModalBlock.instance.Hide();
        SpeedControl.instance.Resume(false);

        Debug.Log("Setting timescale to 1");
        Time.timeScale = 1;

        if(currentPhase != phases.END) {
            currentPhase = phases.END;
            // Each confirmed forfeit counts; a third one in a row, unless a win resets the count,
            // turns off the rating loss for arena defeats.
            Player.instance.forfeitCount++;

            // 3rd forfeit ELO stop
            if(Player.instance.forfeitCount > 2) loseEloOnForfeit = false;

            StartCoroutine(PlayerLoses(0));
        }
    }

    // notified all cards that an effect has taken place
    public void NotifyAllSpecials(int player, string notification) {
        // Only cards in play for that side and that side's hero are notified; player 0 maps to the
        // opponent's hero.
        List<CardSpot> spots = CardSpots.instance.GetSpots(player, CardSpot.types.PLAY);
        for(int i = 0; i < spots.Count; i++) {
            if(spots[i].isFull()) {
                spots[i].cards[0].NotifySpecials(notification);
            }
        }
        if(player == 0) {
            Player.opponentInstance.selectedHero.NotifySpecials(notification);
        } else {
            Player.instance.selectedHero.NotifySpecials(notification);
        }
    }

    #region ProtectedVariables

    /// <summary>
    /// Read by PlayerLoses for arena defeats; ForfeitConfirmed can only set it to false.
    /// </summary>
    bool loseEloOnForfeit = true;

    #endregion
}

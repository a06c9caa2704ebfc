/*
 * Maintains the arena opponent pool and the bookkeeping around each battle. In server mode,
 * opponents come from a per-player PlayerPrefs cache while it is younger than refreshSeconds;
 * otherwise a server request asks for an elo window around the player. AddMissions widens that
 * window and asks again when too few opponents arrive, then drops opponents already challenged,
 * sorts the rest by elo and prices gold and XP through GenerateOpponents. A coroutine that
 * reschedules itself every second forces a refresh when the pool expires. The Start methods set
 * currentOpponent, missionType and generateChallenge before the battle scene loads, and NotifyWin
 * or NotifyLoss later reads them to report the duel and apply the result for that mode.
 */
#define USE_LOGS

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class QuickbattleManager : MonoBehaviour
{
    /// <summary>
    /// Singleton handle assigned in Awake, so the most recently awakened manager is the one other
    /// code reaches.
    /// </summary>
    public static QuickbattleManager instance;

    /// <summary>
    /// Width of the elo search window below the player's elo; the window reaches twice as far
    /// above. GetMissionsFromServer resets it to 250, and each retry in AddMissions adds 250 up to
    /// 1000. Example: a player at 1200 with variance 250 asks for 950..1450.
    /// </summary>
    public int eloVariance = 50;
    public List<MissionData> localMissions;
    public List<MissionData> serverMissions;

    public RewardTable[] arenaRewards;
    /// <summary>
    /// Read with the same index as arenaRewards, so it must have at least as many entries; each
    /// value is the chance in 0..1 that the matching table qualifies.
    /// </summary>
    public float[] rewardChances;

    /// <summary>
    /// Lifetime of the opponent cache and interval of the automatic refresh, compared against
    /// SystemTime.Delta(lastRefreshTime).
    /// </summary>
    public int refreshSeconds = 900;
    public int xpReward = 500;
    public int goldBaseReward = 50;
    /// <summary>
    /// calcGold multiplies the elo difference by this factor, clamped to ±bonusEloDiffMax, and
    /// multiplies the opponent's elo by bonusEloTotal, capped at bonusEloTtlMax.
    /// </summary>
    public float bonusEloDiff = 0.25f;
    public int bonusEloDiffMax = 50;
    public float bonusEloTotal = 0.03f;
    public int bonusEloTtlMax = 100;
    public int numOpponents = 5;
    public int minOpponents = 3;
    public int energyCost = 1;
    public int maxChallenged = 10;
    public enum dataModes { LOCAL_ONLY, SERVER };
    public dataModes dataMode = dataModes.SERVER;
    /// <summary>
    /// Seed shared with Player.instance for ARENA and REVENGE battles and sent with the duel
    /// record, so the same fight can be replayed from it.
    /// </summary>
    private int battleSeed;
    /// <summary>
    /// True only between starting an ARENA or REVENGE battle and the next NotifyWin or NotifyLoss,
    /// so each such battle reports at most one duel.
    /// </summary>
    private bool generateChallenge;

    public System.DateTime seasonEndsTime;
    public System.DateTime serverTime;
    public System.DateTime timeWhenServerTimeFetched;
    public bool seasonActive;
    public bool isPlayingMission;

    /// <summary>
    /// Set by a DIRECT win and consumed, then cleared, by CheckChatAnnouncements when the arena
    /// scene loads.
    /// </summary>
    private bool announceWin;
    public GamePlayer.gameModes missionType;
    /// <summary>
    /// Opponents offered to the player; holds the same objects as serverMissions, and finished
    /// ARENA opponents are removed from this list only.
    /// </summary>
    public List<MissionData> opponents;
    public bool missionsLoaded;
    public MissionData missionDataPrefab;
    public MissionData currentOpponent;
    private HeroData savedHero;
    private HeroData savedOpponentHero;
    private Deck savedDeck;
    private Deck savedOpponentDeck;
    private DuelData lastDuel;
    private string savedName;

    private MissionData lastMission;
    /// <summary>
    /// Opponent names already fought in this pool, mirrored to PlayerPrefs as a count key plus one
    /// key per index so it survives restarts.
    /// </summary>
    public List<string> challengedList;
    /// <summary>
    /// Counts short server results within one fetch; reset by GetMissionsFromServer and whenever a
    /// result is accepted.
    /// </summary>
    private int retryGetMissionsCount;
    private System.DateTime lastRefreshTime;
	/// <summary>
	/// Ensures the tick coroutine is started by the first RefreshServerMissions call only.
	/// </summary>
	private bool intialized;
    private Coroutine tickRoutine;

    void Awake()
    {
        instance = this;
        challengedList = new List<string>();
    }

    void LoadLocalMissions()
    {
        MyUtils.Log("**** Quickbattle manager loading local opponent deck cache", false);
        // The foreach casts each loaded asset to GameObject, so every asset under Resources/Decks
        // must be one.
        Object[] datas = Resources.LoadAll("Decks");
        foreach (GameObject go in datas)
        {
            if (go)
            {
                MissionData md = go.GetComponent<MissionData>();
                if (md)
                {
                    // Local decks have no separate alias, so the display name is copied from the
                    // internal name.
                    md.opponentDisplayName = md.opponentName;
                    // Appends to whatever localMissions already holds; the list is not cleared
                    // here.
                    localMissions.Add(md);
                }
            }
        }
        // Ascending elo order, matching the order AddMissions gives server opponents.
        localMissions = localMissions.OrderBy(a => a.eloScore).ToList();

    }
    /// <summary>
    /// Rebuilds the pool: local decks in LOCAL_ONLY mode, otherwise a still-valid per-player cache,
    /// otherwise a server request whose result arrives later, so missionsLoaded can stay false
    /// after this returns.
    /// </summary>
    public void RefreshServerMissions()
	{
		if (!intialized) 
		{
			intialized = true;
			tickRoutine = StartCoroutine (UpdateTick ());
		}
        missionsLoaded = false;
        if (serverMissions != null)
        {
            for (int c = 0; c < serverMissions.Count; c++)
            {
                // Old opponents are scene objects parented to this manager, so they are destroyed
                // before the list is replaced.
                Destroy(serverMissions[c].gameObject);
            }
        }
        serverMissions = new List<MissionData>();

        if (dataMode == dataModes.LOCAL_ONLY)
        {
            MyUtils.Log("**** Quickbattle manager data mode = local, using local decks only", false);
            LoadLocalMissions();
            lastRefreshTime = SystemTime.Now;
            missionsLoaded = true; 
        }
        else
        {
            // Cache keys are prefixed with the player name, so each account on the device has its
            // own cached opponents and timestamp.
            if (PlayerPrefs.HasKey(Player.instance.playerName + "_ArenaTime"))
            {
                lastRefreshTime = System.DateTime.Parse(PlayerPrefs.GetString(Player.instance.playerName + "_ArenaTime"));
                if (SystemTime.Delta(lastRefreshTime) < refreshSeconds)
                {
                    MyUtils.Log("Loading opponents from cache", false);
                    string missionData = PlayerPrefs.GetString(Player.instance.playerName + "_ArenaData");
                    List<MissionData> l = ServerManager.instance.ParseMissionString(missionData);
                    // A single entry with no hero or with elo 0 rejects the whole cached list and
                    // triggers a fresh fetch.
                    bool isOK = true;
                    if (l == null || l.Count == 0)
                    {
                        isOK = false;
                    }
                    else
                    {
                        for (int c = 0; c < l.Count; c++)
                        {
                            if (l[c].opponentHero == null || l[c].eloScore == 0)
                            {
                                isOK = false;
                                break;
                            }
                        }
                    }
                    if (isOK)
                    {
                        // The challenged list is restored first so AddMissions can skip opponents
                        // already fought before the restart.
                        RestoreChallenged();
                        // No error and allowRetries false: a short cached list is used as it is
                        // rather than widening the search.
                        AddMissions(l, string.Empty,false);
                    }
                    else
                    {
                        GetMissionsFromServer();
                    }

                }
                else
                {
                    MyUtils.Log("cache expired, fetching new opponents", false);
                    GetMissionsFromServer();
                }
            }
            else
            {
                MyUtils.Log("no cache located, fetching new opponents", false);
                GetMissionsFromServer();
            }
        }
    }


    /// <summary>
    /// Starts a new pool: resets retries, narrows the window to 250 and forgets who was challenged.
    /// Example: elo 1000 requests numOpponents opponents rated 750..1500.
    /// </summary>
    void GetMissionsFromServer()
    {
        MyUtils.Log("**** Getting Opponent Decks from Server", false);
        retryGetMissionsCount = 0;
        eloVariance = 250;
        ClearWasChallenged();
        lastRefreshTime = SystemTime.Now;
        ServerManager.instance.GetMissionsMinMax((int)Player.instance.eloScore - eloVariance, (int)Player.instance.eloScore + (eloVariance * 2), numOpponents);
    }

    /// <summary>
    /// Waits one second, forces a refresh once the pool is older than refreshSeconds, then starts a
    /// fresh copy of itself and keeps its handle for Stop.
    /// </summary>
    IEnumerator UpdateTick()
    {
		yield return new WaitForSeconds (1.0f);
        double tick = SystemTime.Delta(lastRefreshTime);
        if(tick > refreshSeconds)
        {
            ForceServerRefresh();
        }
		tickRoutine = StartCoroutine (UpdateTick ());
    }

	/// <summary>
	/// Halts the tick chain through the handle of the latest coroutine; RefreshServerMissions will
	/// not restart it because intialized stays true.
	/// </summary>
	public void Stop()
	{
		if (tickRoutine != null)
		{
			StopCoroutine (tickRoutine);
		}
	}

    /// <summary>
    /// Seconds left before the automatic refresh; negative once overdue, e.g. 900 - 1000 elapsed =
    /// -100.
    /// </summary>
    public double GetRefreshTimeRemaining()
    {
        double tick = SystemTime.Delta(lastRefreshTime);
        return refreshSeconds - tick;
    }

    /// <summary>
    /// Used by the tick once the pool expires; the challenged list is cleared so previously fought
    /// opponents may appear again.
    /// </summary>
    public void ForceServerRefresh()
    {
        opponents = new List<MissionData>();
        ClearWasChallenged();
        RefreshServerMissions();
        // Restamped after the refresh so the tick does not fire again every second while a server
        // request is still pending.
        lastRefreshTime = SystemTime.Now;
    }




    /// <summary>
    /// Copies references, so removing an entry from opponents leaves serverMissions unchanged;
    /// rewards are then written onto the shared objects.
    /// </summary>
    public void GenerateOpponents()
    {
        opponents = new List<MissionData>();

        for (int c = 0; c < serverMissions.Count; c++)
        {
            opponents.Add(serverMissions[c]);
        }

        for (int c = 0; c < opponents.Count; c++)
        {
            opponents[c].goldReward = calcGold(opponents[c].eloScore, (int)Player.instance.eloScore);
            opponents[c].XPReward = xpReward;
        }
    }

    /// <summary>
    /// Example with base 50 and player 1000: an opponent at 1100 gives d=100, bonusELO=25,
    /// bonusMatch=(int)33.0=33, reward 108. An opponent at 700 gives -75, clamped to -50, plus 21,
    /// for 21. The int casts truncate toward zero.
    /// </summary>
    public int calcGold(int opponentElo, int playerElo)
    {
        int reward = goldBaseReward;
        int d = opponentElo - playerElo;
        int bonusELO = (int)(d * bonusEloDiff);
        if (bonusELO > bonusEloDiffMax)
        {
            bonusELO = bonusEloDiffMax;
        }
        else if (bonusELO < -bonusEloDiffMax)
        {
            bonusELO = -bonusEloDiffMax;
        }

        int bonusMatch = (int)(opponentElo * bonusEloTotal);
        if (bonusMatch > bonusEloTtlMax)
        {
            bonusMatch = bonusEloTtlMax;
        }
        reward = reward + (bonusELO + bonusMatch);
        return reward;
    }

    /// <summary>
    /// Matches by opponentName, so two missions that share a name count as one opponent.
    /// </summary>
    public bool WasChallenged(MissionData mission)
    {
        for (int c = 0; c < challengedList.Count; c++)
        {
            if (mission.opponentName == challengedList[c])
            {
                return true;
            }
        }
        return false;
    }






    /// <summary>
    /// Writes the new count, then stores the name at index count-1, which keeps the PlayerPrefs
    /// keys in the order RestoreChallenged reads them. A repeated name is stored again.
    /// </summary>
    public void AddChallenged(MissionData mission)
    {
        challengedList.Add(mission.opponentName);
        PlayerPrefs.SetInt(Player.instance.playerName + "_ArenaChallengedCount", challengedList.Count);
        PlayerPrefs.SetString(Player.instance.playerName + "_Challenged" + (challengedList.Count - 1), mission.opponentName);
    }

    /// <summary>
    /// Rebuilds the list from keys 0..count-1; without a count key the list stays empty.
    /// </summary>
    public void RestoreChallenged()
    {
        challengedList = new List<string>();
        if (PlayerPrefs.HasKey(Player.instance.playerName + "_ArenaChallengedCount"))
        {
            int len = PlayerPrefs.GetInt(Player.instance.playerName + "_ArenaChallengedCount");
            for (int c = 0; c < len; c++)
            {
                string s = PlayerPrefs.GetString(Player.instance.playerName + "_Challenged" + c);
                challengedList.Add(s);
            }
        }
    }

    /// <summary>
    /// Only the count is reset; old indexed names stay in PlayerPrefs but are unreachable, and
    /// AddChallenged overwrites them from index 0.
    /// </summary>
    public void ClearWasChallenged()
    {
        challengedList = new List<string>();
        PlayerPrefs.SetInt(Player.instance.playerName + "_ArenaChallengedCount", 0);
    }



    /// <summary>
    /// Shared entry for ARENA, TOURNEY and other modes. The previous mission is cleaned up first.
    /// The battle starts only with more than 9 cards and enough energy, or when energy is off. Only
    /// ARENA seeds the battle, rolls a reward and records the opponent as challenged.
    /// </summary>
    public void StartMission(MissionData whichMission, GamePlayer.gameModes type = GamePlayer.gameModes.ARENA)
    {
        missionType = type;

        if (lastMission)
        {
            lastMission.CleanUp();
        }
        lastMission = whichMission;
        // Cleared before any check, so a start refused for cards or energy leaves no duel pending
        // from an earlier battle.
        generateChallenge = false;
        MissionManager.instance.ClearMission();

        // TOURNEY keeps the draft deck StartDraft loaded, and REPLAY keeps the deck it borrowed;
        // other modes fight with the selected deck slot.
        if (type != GamePlayer.gameModes.TOURNEY && type != GamePlayer.gameModes.REPLAY)
        {
            Player.instance.deck.Copy(Player.instance.deckSlots[Player.instance.selectedDeck]);
        }

        if (Player.instance.deck.cards.Count > 9)
        {
            if (Player.instance.energy >= energyCost || !GlobalSetup.instance.useEnergy)
            {
                if(GlobalSetup.instance.useEnergy)
                {
                    Player.instance.energy -= energyCost;
                }

                // Energy is deducted before the opponent deck is built, and only when useEnergy is
                // on.
                whichMission.BuildOpponentDeck(0);
                currentOpponent = whichMission;
                MyUtils.Log("set current opponent to " + whichMission, false);

                if (type == GamePlayer.gameModes.ARENA)
                {
                    battleSeed = MyUtils.GetSeed();
                    Player.instance.battleSeed = battleSeed;

                    // Can be null when no reward table passes its roll.
                    whichMission.rewardTable = GenerateArenaReward();
                    MyUtils.Log("mission opponent name = " + whichMission.opponentName, false);
                    // The opponent is marked challenged when the fight starts, so it leaves the
                    // pool on the next AddMissions whether the player wins or loses.
                    AddChallenged(whichMission);

                    generateChallenge = true;
                }

                isPlayingMission = true;
                LevelManager.instance.LoadLevelFade("battle");
            }
            else
            {
                // Refused for energy: apart from clearing the mission and copying the deck,
                // currentOpponent and the other fields keep their earlier values.
                NotifyPopup.instance.ShowNavigate("Out of Energy!", "You are out of energy. Refresh your energy for 1 <sprite=4>?", "refreshEnergy");
                MyUtils.LogWarning("need energy");
            }
        }
        else
        {
            NotifyPopup.instance.ShowNavigate("Army Needed!", "You need at least 10 units in your army to battle. Build an army now?", "deck");
        }


    }

    /// <summary>
    /// Sends the pending duel with a false result, then applies the loss for the current mode.
    /// </summary>
    public void NotifyLoss()
    {
        MyUtils.Log("Quickbattle - Mission lost", false);
        isPlayingMission = false;
        if (generateChallenge)
        {
            if (currentOpponent)
            {
                MyUtils.Log("NotifyLoss adding duel - current opponent = " + currentOpponent, false);
                // Uses the heroes and decks held by both Player instances when the battle ends,
                // plus the seed chosen when it started.
                ServerManager.instance.AddDuel(currentOpponent.opponentName, battleSeed, Player.instance.selectedHero, Player.instance.deck, Player.opponentInstance.selectedHero, Player.opponentInstance.deck, (int)Player.instance.eloScore, (int)Player.opponentInstance.eloScore, false);
            }
            else
            {
                MyUtils.LogWarning("Notify loss has no current opponent", false);
            }
            generateChallenge = false;
        }

        switch (missionType)
        {
            case GamePlayer.gameModes.REVENGE:
                // The revenged duel is removed locally and on the server whatever the result;
                // lastDuel must have been set by StartRevenge.
                DuelsManager.instance.RemoveDuel(lastDuel);
                ServerManager.instance.DeleteDuel(lastDuel.duelID);
                break;
            case GamePlayer.gameModes.ARENA:
                MetricsManager.Write(MetricsManager.StatType.PVP_LOST, 1);
                    opponents.Remove(currentOpponent);
                break;

            case GamePlayer.gameModes.TOURNEY:
                ServerManager.instance.SetTourneyElo((int)Player.instance.tourneyElo);
                MetricsManager.Write(MetricsManager.StatType.PVP_LOST, 1);
                // Puts the hero from the selected slot back in place of the draft hero StartDraft
                // chose.
                Player.instance.selectedHero = Player.instance.heroSlots[Player.instance.selectedDeck];
                break;
            case GamePlayer.gameModes.COLISEUM:
                MetricsManager.Write(MetricsManager.StatType.GAUNTLET_LOST, 1);
                    // A loss moves the coliseum rank up by one, capped at 100; the int casts turn
                    // the Player fields into numbers before the arithmetic.
                    Player.instance.coliseumRank = (int)(Player.instance.coliseumRank) + 1;
                    Player.instance.nextColiMission = 0;
                    if ((int)Player.instance.coliseumRank > 100)
                    {
                        Player.instance.coliseumRank = 100;
                    }
                break;

            case GamePlayer.gameModes.CREWDEFENSE:
                CrewManager.instance.ReportBattleResults(false, false);
                break;

            case GamePlayer.gameModes.CREWOFFENSE:
                CrewManager.instance.ReportBattleResults(false, true);
                break;


        }
    }

    /// <summary>
    /// Mirrors NotifyLoss, reporting the pending duel with a true result before applying the mode's
    /// win effects.
    /// </summary>
    public void NotifyWin()
    {
        MyUtils.Log("Quickbattle - Mission won!", false);

        if (generateChallenge)
        {
            if (currentOpponent)
            {
                MyUtils.Log("generate challenge adding duel - current opponent =" + currentOpponent, false);
                ServerManager.instance.AddDuel(currentOpponent.opponentName, battleSeed, Player.instance.selectedHero, Player.instance.deck, Player.opponentInstance.selectedHero, Player.opponentInstance.deck, (int)Player.instance.eloScore, (int)Player.opponentInstance.eloScore, true);
            }
            else
            {
                MyUtils.LogWarning("Generate challenge had no current opponent", false);
            }
            generateChallenge = false;
        }

        isPlayingMission = false;
        switch (missionType)
        {
            case GamePlayer.gameModes.DIRECT:
                announceWin = true;
                break;

            case GamePlayer.gameModes.REVENGE:
                DuelsManager.instance.RemoveDuel(lastDuel);
                ServerManager.instance.DeleteDuel(lastDuel.duelID);
                break;
            case GamePlayer.gameModes.ARENA:
                MetricsManager.Write(MetricsManager.StatType.PVP_WON, 1);
                System.DateTime now = SystemTime.Now;
                // Wins add to the chest counter only once the next chest time has passed; wins
                // before that time are not counted.
                if (Player.instance.nextArenaChest < now)
                {
                    MyUtils.Log("advancing arena chest", false);
                    Player.instance.arenaChestWins = (int)Player.instance.arenaChestWins + 1;
                }
                opponents.Remove(currentOpponent);
                break;

            case GamePlayer.gameModes.TOURNEY:
                ServerManager.instance.SetTourneyElo((int)Player.instance.tourneyElo);
                MetricsManager.Write(MetricsManager.StatType.PVP_WON, 1);
                Player.instance.selectedHero = Player.instance.heroSlots[Player.instance.selectedDeck];
                break;
            case GamePlayer.gameModes.COLISEUM:
                MetricsManager.Write(MetricsManager.StatType.GAUNTLET_WON, 1);
                    Player.instance.coliseumWins = (int)(Player.instance.coliseumWins) + 1;
                    // A win lowers the rank by two with a floor of 0, e.g. rank 1 becomes -1 and
                    // then 0.
                    Player.instance.coliseumRank = (int)(Player.instance.coliseumRank) - 2;
                    Player.instance.nextColiMission = 0;
                    if ((int)Player.instance.coliseumRank < 0)
                    {
                        Player.instance.coliseumRank = 0;
                    }
                break;
            case GamePlayer.gameModes.CREWOFFENSE:
                CrewManager.instance.ReportBattleResults(true, true);
                break;
            case GamePlayer.gameModes.CREWDEFENSE:
                CrewManager.instance.ReportBattleResults(true, false);
                break;
        }
    }

    /// <summary>
    /// Keeps references to both sides' heroes and decks and the display name so RestorePlayer can
    /// put them back after a replay. Player saving stays suspended until then.
    /// </summary>
    void StorePlayer()
    {
        savedHero = Player.instance.selectedHero;
        savedDeck = Player.instance.deck;
        savedName = Player.instance.displayName;
        savedOpponentDeck = Player.opponentInstance.deck;
        savedOpponentHero = Player.opponentInstance.selectedHero;
        MyUtils.Log("Saving player deck... card count = " + savedDeck.count);
        ServerManager.instance.suspendSavePlayer = true;
    }

    /// <summary>
    /// Must follow StorePlayer; the saved fields start as null, so an earlier call would write
    /// nulls into Player.
    /// </summary>
    public void RestorePlayer()
    {
        Player.instance.selectedHero = savedHero;
        Player.instance.deck = savedDeck;
        Player.instance.displayName = savedName;
        Player.opponentInstance.selectedHero = savedOpponentHero;
        Player.opponentInstance.deck = savedOpponentDeck;
        ServerManager.instance.suspendSavePlayer = false;
    }

    /// <summary>
    /// Sets up no opponent and costs no energy; whatever opponent state already exists is used.
    /// </summary>
    public void StartDirectChallenge()
    {
        MyUtils.Log("Mission manager starting direct challenge");
        isPlayingMission = true;
        missionType = GamePlayer.gameModes.DIRECT;
        LevelManager.instance.LoadLevelFade("battle");
    }

    /// <summary>
    /// Replays a recorded duel from the defender's side: the player takes the defender's hero and
    /// deck, the attacker becomes the opponent, and the stored seed repeats the fight. Rewards are
    /// zero and generateChallenge is false, so no duel is reported.
    /// </summary>
    public void StartReplay(DuelData duelData)
    {
        StorePlayer();
        //fake up some mission stuff to trick battle
        MissionData tempMission = Instantiate(missionDataPrefab) as MissionData;
        // Parenting under the duel object means the temporary mission is destroyed together with
        // it.
        tempMission.transform.SetParent(duelData.transform);

        currentOpponent = tempMission;
        currentOpponent.opponentDisplayName = duelData.attackerNameAlias;
        currentOpponent.opponentName = duelData.attackerName;
        currentOpponent.goldReward = 0;
        currentOpponent.XPReward = 0;
        currentOpponent.cards = duelData.attackerDeck.cards;
        currentOpponent.opponentHero = duelData.attackerHero;
        Player.instance.battleSeed = duelData.battleSeed;
        MyUtils.Log("Battle seed for replay set to " + Player.instance.battleSeed);
        missionType = GamePlayer.gameModes.REPLAY;
        MissionManager.instance.currentMission = null;
        Player.opponentInstance.selectedHero = duelData.attackerHero;
        Player.opponentInstance.deck = duelData.attackerDeck;
        Player.opponentInstance.displayName = duelData.attackerNameAlias;
        Player.opponentInstance.playerName = duelData.attackerName;
		generateChallenge = false;
        Player.instance.selectedHero = duelData.defenderHero;
        Player.instance.deck = duelData.defenderDeck;
        Player.instance.deck.shuffleFirst = true;

        Player.instance.displayName = duelData.defenderNameAlias;
        // Runs after both heroes are assigned, because it configures and assigns the specials of
        // the heroes now in place.
        FixSpecials();
        MyUtils.Log("opponent hero = " + duelData.attackerHero.heroName + " level " + Player.opponentInstance.selectedHero.level);
        MyUtils.Log("my hero = " + Player.instance.selectedHero.heroName + " level " + Player.instance.selectedHero.level);

        LevelManager.instance.LoadLevelFade("battle");
    }

    public void StartDraft(MissionData opponent)
    {
        Player.instance.selectedHero = Player.instance.draftHero;
        Player.instance.LoadDraftDeck();
        StartMission(opponent, GamePlayer.gameModes.TOURNEY);
    }

	/// <summary>
	/// Rebuilds each hero's specials and then binds every one of them to the side that now holds
	/// that hero.
	/// </summary>
	void FixSpecials()
	{
		Player.instance.selectedHero.ConfigureSpecials ();
		Player.opponentInstance.selectedHero.ConfigureSpecials ();

		List<Special> opSpecs = Player.instance.selectedHero.heroSpecials;
		int c = 0;
		for (c = 0; c < opSpecs.Count; c++)
		{
			opSpecs [c].SetOwner (Player.instance);
		}

		List<Special> opponentSpecs = Player.opponentInstance.selectedHero.heroSpecials;
		for (c = 0; c < opponentSpecs.Count; c++)
		{
			opponentSpecs [c].SetOwner (Player.opponentInstance);
		}
	}

    /// <summary>
    /// The player fights with their own selected deck against the duel's attacker. A new seed and
    /// generateChallenge=true make the result a new duel, and lastDuel lets NotifyWin or NotifyLoss
    /// delete the old one.
    /// </summary>
    public void StartRevenge(DuelData duelData)
    {
        MissionManager.instance.currentMission = null;

        Player.instance.deck.Copy(Player.instance.deckSlots[Player.instance.selectedDeck]);
        MissionData tempMission = Instantiate<MissionData>(missionDataPrefab);
        tempMission.transform.SetParent(duelData.transform);
        currentOpponent = tempMission;
        MyUtils.Log("revenge set opponent to " + tempMission, false);
        currentOpponent.opponentDisplayName = duelData.attackerNameAlias;
        currentOpponent.opponentName = duelData.attackerName;
        currentOpponent.goldReward = DuelsManager.instance.revengeGoldReward;
        currentOpponent.XPReward = DuelsManager.instance.revengeXPReward;
        currentOpponent.cards = duelData.attackerDeck.cards;
        currentOpponent.opponentHero = duelData.attackerHero;
        currentOpponent.eloScore = duelData.attackerElo;
        missionType = GamePlayer.gameModes.REVENGE;
        Player.opponentInstance.selectedHero = duelData.attackerHero;
        Player.opponentInstance.deck = duelData.attackerDeck;
        Player.opponentInstance.playerName = duelData.attackerName;
        Player.opponentInstance.displayName = duelData.attackerNameAlias;
        Player.opponentInstance.eloScore = duelData.attackerElo;
        battleSeed = MyUtils.GetSeed();
        Player.instance.battleSeed = battleSeed;
        generateChallenge = true;
        lastDuel = duelData;
		FixSpecials();
        LevelManager.instance.LoadLevelFade("battle");
    }


    /// <summary>
    /// Replaces serverMissions with the given list. An error message is only logged; isOK stays
    /// true, so the list passed in is still processed.
    /// </summary>
    public void AddMissions(List<MissionData> missionList, string errorMsg,bool allowRetries)
    {
        int c;


        if (serverMissions != null)
        {
            for (c = 0; c < serverMissions.Count; c++)
            {
                Destroy(serverMissions[c].gameObject);
            }
        }
        serverMissions = new List<MissionData>();

        bool isOK = true;

        if (errorMsg != string.Empty && errorMsg != null)
        {
            MyUtils.Log("Failed to load missions, error: " + errorMsg);
        }
        else
        {
            if (missionList.Count < numOpponents)
            {
                if (allowRetries)
                {
                    retryGetMissionsCount++;
                    // Example starting from variance 250: the first three short results retry at
                    // 500, 750 and 1000, and the fourth short result is accepted as it is.
                    if (retryGetMissionsCount < 4)
                    {
                        eloVariance = eloVariance + 250;
                        if (eloVariance > 1000)
                        {
                            eloVariance = 1000;
                        }
                        foreach (MissionData g in missionList)
                        {
                            // The short result's objects are destroyed before the wider request is
                            // sent.
                            Destroy(g.gameObject);
                        }

                        ServerManager.instance.GetMissionsMinMax((int)Player.instance.eloScore - eloVariance, (int)Player.instance.eloScore + (eloVariance * 2), numOpponents);

                        isOK = false;
                    }
                    else
                    {
                        isOK = true;
                    }
                }
            }
        }

        if (isOK)
        {
            retryGetMissionsCount = 0;
            int serverCount = 0;
            foreach (MissionData m in missionList)
            {
                // Skips opponents already challenged and stops once numOpponents have been taken.
                if (!WasChallenged(m))
                {
                    serverMissions.Add(m);
                    // Accepted opponents are parented to the manager, which later destroys them on
                    // refresh.
                    m.transform.SetParent(transform);
                    serverCount++;
                    if (serverCount >= numOpponents)
                    {
                        break;
                    }
                }
            }

            serverMissions = serverMissions.OrderBy(a => a.eloScore).ToList();

            missionsLoaded = true;
            GenerateOpponents();

            if (ArenaSceneManager.instance)
            {
                ArenaSceneManager.instance.Refresh();
            }
        }
    }

    /// <summary>
    /// Removes only the cached opponents; the timestamp key is kept.
    /// </summary>
    void ClearMissionCache()
    {
        PlayerPrefs.DeleteKey(Player.instance.playerName + "_ArenaData");
    }

    public void CheckChatAnnouncements()
    {
        if (announceWin)
        {
            StartCoroutine(AnnounceWin());
        }
        announceWin = false;
    }

    /// <summary>
    /// Only waits one second.
    /// </summary>
    IEnumerator AnnounceWin()
    {
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Runs the chat check whenever the active scene is named "arena".
    /// </summary>
    public void OnLevelWasLoaded(int levelID)
    {
        string levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (levelName == "arena")
        {
            CheckChatAnnouncements();
        }
    }

    /// <summary>
    /// Each table passes or fails its own roll; one table is then picked uniformly from those that
    /// passed. Example: chances [0.5, 0.2] with both passing gives each a 50% pick, and null is
    /// returned when none pass.
    /// </summary>
    public RewardTable GenerateArenaReward()
    {
        List<RewardTable> results = new List<RewardTable>();
        for (int c = 0; c < arenaRewards.Length; c++)
        {
            if (Random.value < rewardChances[c])
            {
                results.Add(arenaRewards[c]);
            }
        }

        if (results.Count > 0)
        {
            return results[Random.Range(0, results.Count)];
        }
        return null;
    }

    /// <summary>
    /// Gem tiers by rank: 1→150, 2–5→125 and so on down to 901–1000→5. Ranks above 1000 give 0, and
    /// rank 0 or below falls into the rank&lt;=5 tier and gives 125.
    /// </summary>
    public int GetGemReward(int rank)
    {
        int r = 0;
        if (rank == 1)
        {
            r = 150;
        }
        else if (rank <= 5)
        {
            r = 125;
        }
        else if (rank <= 10)
        {
            r = 100;
        }
        else if (rank <= 25)
        {
            r = 80;
        }
        else if (rank <= 50)
        {
            r = 70;
        }
        else if (rank <= 100)
        {
            r = 60;
        }
        else if (rank <= 150)
        {
            r = 50;
        }
        else if (rank <= 200)
        {
            r = 45;
        }
        else if (rank <= 300)
        {
            r = 40;
        }
        else if (rank <= 400)
        {
            r = 35;
        }
        else if (rank <= 500)
        {
            r = 30;
        }
        else if (rank <= 600)
        {
            r = 25;
        }
        else if (rank <= 700)
        {
            r = 20;
        }
        else if (rank <= 800)
        {
            r = 15;
        }
        else if (rank <= 900)
        {
            r = 10;
        }
        else if (rank <= 1000)
        {
            r = 5;
        }
        return r;
    }




}

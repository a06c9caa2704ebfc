/*
 * Runs the tournament screen by talking to the game server through JSON-over-HTTP coroutines and
 * choosing which panel to show from the reply. ShowTourney rebuilds the table of TourneyData
 * prefabs and restores the challenged list, then GetTourneyInfo maps the server's tourney type IDs
 * onto those prefabs. TourneyInfoRetrieved then opens the entry dialog, the draft picker or the
 * opponent list. Opponent lists, their fetch time and the names already challenged are cached in
 * PlayerPrefs under keys prefixed with the player name. A self-restarting 0.25 s coroutine updates
 * the refresh countdown and detects the tourney's end, which triggers a delayed re-fetch of the
 * tourney info.
 */
#define USE_LOGS

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using TMPro;

public class TourneyManager : MonoBehaviour
{                     
    public enum tourneyModes
    {
        GEM,
        EQUIPMENT,
        BALANCE
    }

    public tourneyModes tourneyMode = tourneyModes.EQUIPMENT;

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened component.
    /// </summary>
    public static TourneyManager instance;
    public static bool testMode;

    public TourneyEntryDialog entryPanel;
    public GameObject tourneyLoadingPanel;
    public TourneyOpponentsPanel tourneyPanel;
    public TextMeshProUGUI errorText;
    public MissionData missionDataPrefab;
    /// <summary>
    /// Compared with the EloRewards level derived from Player.bountyXP; the lock is applied only
    /// outside debug builds.
    /// </summary>
    public int minFameLevel = 10;
    public GameObject fameLock;
    /// <summary>
    /// Shown by TourneyInfoRetrieved once Player.tourneyCacheMisses exceeds 4.
    /// </summary>
    public GameObject tourneyCheatLock;

    // tourney variables
    public ObscuredInt battlesPerTourney = 30;
    /// <summary>
    /// Seconds added to lastRefreshTime to get the next refresh moment; 720 gives a twelve-minute
    /// countdown.
    /// </summary>
    public ObscuredInt tourneyRefreshSeconds = 720;
    /// <summary>
    /// Sent as the "limit" of get_tourney_opps, while opponentRankRange is sent as both range_down
    /// and range_up.
    /// </summary>
    public ObscuredInt numTourneyOpponents = 10;
    public ObscuredInt opponentRankRange = 10;
    /// <summary>
    /// Not deducted here; WaitForJoinTourneyRequest adds this amount back to the player's gems when
    /// joining fails.
    /// </summary>
    public ObscuredInt entryCost = 10;
    /// <summary>
    /// goldPerBattle and xpPerBattle are copied into every opponent MissionData built by
    /// ParseTourneyOpponentsText.
    /// </summary>
    public ObscuredInt goldPerBattle = 100;
    public ObscuredInt xpPerBattle = 500;
    /// <summary>
    /// After each info fetch, a server pot_size below this is raised to it, so GetGemReward never
    /// works from a smaller pool than this after a successful fetch.
    /// </summary>
    public int minPrizePool = 300;

    /// <summary>
    /// Lookup table from prefabs under Resources/Tournies, rebuilt on every ShowTourney; server
    /// tourney type IDs are matched against TourneyData.ID here.
    /// </summary>
    public List<TourneyData> allTournies;
    /// <summary>
    /// Holds only the server tourneys whose IDs matched a prefab, in server order; entry 0 is
    /// treated as the active tourney everywhere in this class.
    /// </summary>
    public List<TourneyData> currentTournies;

    public ObscuredInt prizePool;
    public ObscuredInt numPlayers;
    public bool tourneyLoaded;

    public bool inTourney = false;

    public GameObject noOpponentsNotifier;
    public SimpleButton coinRefreshButton;
    public Tooltip coinRefreshTooltip;

    /// <summary>
    /// Instantiated MissionData objects from the last parsed opponent JSON, either cached or fresh.
    /// </summary>
    List<MissionData> opponents;             // opponents in current round
    /// <summary>
    /// Holds opponentName values, not display names. It is mirrored in PlayerPrefs as a count key
    /// plus one indexed key per entry, and stays null until RestoreChallenged or ClearWasChallenged
    /// runs.
    /// </summary>
    List<string> challengedList;

    /// <summary>
    /// Static, so it outlives this component; -1 means no tourney recorded yet. It is compared with
    /// currentTournies[0].ID to detect that the tourney has rolled over.
    /// </summary>
    public static int lastTourneyID = -1;
    public static bool wasInTourney;

    /// <summary>
    /// Base time for the refresh countdown; set both from the PlayerPrefs cache and whenever
    /// opponents are requested.
    /// </summary>
    public DateTime lastRefreshTime;

    public DraftPickerDialog draftPickerDialog;
    public Deck deckPrefab;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Stops every coroutine on this component, including pending request waits, before the
        // countdown loop is restarted for an active tourney.
        StopAllCoroutines();
        if (inTourney)
            StartCoroutine(UpdateRefreshTimeText());
    }

    // *** external ***

    public void ShowTourney()
    {
        MyUtils.Log("tourney manager starting");
        errorText.text = string.Empty;

        // Must run before any challenged-list lookup, because WasChallenged and AddChallenged use
        // challengedList directly.
        RestoreChallenged();      // load challenged list from player prefs

        // The loading panel stays up until TourneyInfoRetrieved or ShowOpponents replaces it.
        tourneyLoadingPanel.SetActive(true);
        entryPanel.gameObject.SetActive(false);
        tourneyPanel.gameObject.SetActive(false);
        tourneyCheatLock.gameObject.SetActive(false);

        // cache asset arrays
        allTournies = new List<TourneyData>();
        // Each prefab is expected to carry a TourneyData component.
        GameObject[] tourneyItems = Resources.LoadAll<GameObject>("Tournies");
        foreach (GameObject item in tourneyItems)
        {
            TourneyData td = item.GetComponent<TourneyData>();
            allTournies.Add(td);
        }

        // Asynchronous; the panels are chosen later in TourneyInfoRetrieved, while the fame lock
        // below is set straight away.
        GetTourneyInfo();

        if (!Debug.isDebugBuild && EloRewards.instance.GetLevel((int)Player.instance.bountyXP) < minFameLevel)
        {
             fameLock.SetActive(true);
        }
        else
        {
            fameLock.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses what to show after tourney info arrives, and is also called when the server answers
    /// "Not in tourney!". The locally saved inTourneyID is compared with the active tourney's ID,
    /// so a player who joined still counts as in it.
    /// </summary>
    void TourneyInfoRetrieved()
    {
        MyUtils.Log("tourny info retrieved - in tourney = " + inTourney);

        tourneyLoaded = true;

        if (currentTournies[0] && (int)Player.instance.inTourneyID == currentTournies[0].ID)
        {
            inTourney = true;
            wasInTourney = true;
        }

        // Runs before the rollover check below, so a player with no battles left gets this message
        // and wasInTourney is cleared, which keeps the rollover message from also showing.
        if (wasInTourney && (int)Player.instance.tourneyBattlesLeft == 0)
        {
            NotifyPopup.instance.Show("You have completed all of your battles for this tourney. Final results and rewards will be mailed to you when the tourney is over.");          
            wasInTourney = false;
            Player.instance.tourneyCacheMisses = 0;
        }

        // tourney is completed - show message
        if (currentTournies[0] &&  lastTourneyID != -1 && wasInTourney && lastTourneyID != currentTournies[0].ID)
        {
            // Rollover: the recorded tourney differs from the current one while the player was in
            // a tourney. For example, if lastTourneyID is 7 and the server now reports 8, the
            // record moves to 8 and the player's tourney fields are reset.
            NotifyPopup.instance.Show("<color=white>The tourney is over!</color> Final results and rewards will be mailed to you shortly.");          
            lastTourneyID = currentTournies[0].ID;  // clear out last tourney
            wasInTourney = false;
            Player.instance.tourneyCacheMisses = 0;
            Player.instance.inTourneyID = -1;
            inTourney = false;
        }

        // Opponents are fetched only with battles remaining. A draft tourney also needs a draft
        // deck of at least 20 cards; otherwise the draft picker is reopened to resume picking.
        if (inTourney && (int)Player.instance.tourneyBattlesLeft > 0)                        // don't show if there are no battles left - or if we are not in the current tourney type
        {
            if (currentTournies[0].draft)
            {
                if (Player.instance.draftDeck == null || Player.instance.draftDeck.cards.Count < 20)            // still deciding
                {
                    MyUtils.Log("draft interrupted - restoring draft pick");
                    draftPickerDialog.Show(currentTournies[0], true);           // draft was interrupted - show draft picker
                }
                else
                {
                    MyUtils.Log("draft is valid - getting opponents");
                    GetOpponents();
                }
            }
            else
            {
                MyUtils.Log("draft is valid - getting opponents");
                GetOpponents();
            }
        }
        else
        {
            tourneyLoadingPanel.SetActive(false);
            entryPanel.gameObject.SetActive(true);
            entryPanel.Show(currentTournies, prizePool);
            coinRefreshButton.gameObject.SetActive(false);
        }

        // Cache misses only count while in a tourney.
        if (!inTourney) // clear this out
            Player.instance.tourneyCacheMisses = 0;

        // Five or more opponent fetches that found no cached time key show the lock.
        if (Player.instance.tourneyCacheMisses > 4)                    
        {
            tourneyCheatLock.gameObject.SetActive(true);
        }
        else
        {
            tourneyCheatLock.gameObject.SetActive(false);
        }
    }

    public void GetOpponents()
    {
        MyUtils.Log("getting opponents...");

        // The time key alone decides whether the cache is used; the data key is read without its
        // own check. RefreshOpponents writes the time key before its request finishes.
        if (PlayerPrefs.HasKey(Player.instance.playerName + "_TourneyTime"))
        {
            string json = PlayerPrefs.GetString(Player.instance.playerName + "_TourneyData");
            lastRefreshTime = DateTime.Parse(PlayerPrefs.GetString(Player.instance.playerName + "_TourneyTime"));
            opponents = ParseTourneyOpponentsText(json);
            ShowOpponents();
        }
        else
        {
            // Each server fetch here counts as a cache miss, which feeds the cheat lock in
            // TourneyInfoRetrieved.
            Player.instance.tourneyCacheMisses += 1;
            MyUtils.Log("getting opponents from server");
            GetTourneyOpponents(opponentRankRange, opponentRankRange, numTourneyOpponents);     // get some opponents
        }
    }

    void ShowOpponents()
    {
        MyUtils.Log("showing opponents...");
        tourneyLoadingPanel.SetActive(false);
        tourneyPanel.gameObject.SetActive(true);
        entryPanel.gameObject.SetActive(false);
        tourneyPanel.ShowOpponents(opponents);

        // Restarts the countdown loop so only one chain of UpdateRefreshTimeText runs; this also
        // cancels any other coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(UpdateRefreshTimeText());
    }

    /// <summary>
    /// Counts opponents whose name is not in challengedList; an empty result means every shown
    /// opponent has been challenged.
    /// </summary>
    int GetRemainingOpponentCount()
    {
        int num = opponents.Count;
        for (int i = 0; i < opponents.Count; i++)
        {
            if (WasChallenged(opponents[i]))
            {
                num--;
            }
        }
        return num;
    }

    /// <summary>
    /// Forces a new opponent list. The time stamp is written to PlayerPrefs immediately, so the
    /// countdown restarts even before the server replies.
    /// </summary>
    public void RefreshOpponents()
    {
        ClearWasChallenged();
        if (TourneyOpponentsPanel.instance)
        {
            TourneyOpponentsPanel.instance.Clear();
        }
        PlayerPrefs.SetString(Player.instance.playerName + "_TourneyTime", SystemTime.Now.ToString());
        lastRefreshTime = SystemTime.Now;
        GetTourneyOpponents(opponentRankRange, opponentRankRange, numTourneyOpponents);     // get some opponents
        noOpponentsNotifier.SetActive(false);
    }

    /// <summary>
    /// Time until the active tourney's end. When that is zero or less, or there is no tourney at
    /// all, an open draft picker ends the tourney without a popup. With no tourney it returns zero,
    /// which the countdown loop does not treat as ended because it tests for a negative value.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        if (currentTournies != null && currentTournies.Count > 0)
        {
            DateTime endTime = currentTournies[0].tourneyEndTime;
            TimeSpan timeLeft = SystemTime.TimeTo(endTime);
            if (timeLeft.TotalSeconds <= 0 && draftPickerDialog.gameObject.activeInHierarchy)
            {
                EndTourney(false);
            }
            return timeLeft;
        }
        if (draftPickerDialog.gameObject.activeInHierarchy)
        {
            EndTourney(false);
        }
        return new TimeSpan(0);
    }

    public void StartBattle(MissionData opponentData)
    {
        // Both checks must pass; otherwise nothing happens and no battle is used.
        if (currentTournies[0].ValidateArmy() && (int)Player.instance.tourneyBattlesLeft > 0) 
        {
            // The decrement is saved before the battle starts, so the battle is spent whether or
            // not it finishes.
            Player.instance.tourneyBattlesLeft -= 1;                // decrement count 
            PlayerSaveManager.instance.SaveImmediately();           // do an immediate save     

            AddChallenged(opponentData);
            // Moves the chosen opponent out of the tourney panel's hierarchy and under
            // QuickbattleManager before the battle starts.
            opponentData.transform.SetParent(QuickbattleManager.instance.transform);

            if (currentTournies[0].draft)
            {
                QuickbattleManager.instance.StartDraft(opponentData);
            }
            else
            {
                // Non-draft battles first upload the selected deck and current tourney elo.
                PushTourneyDeck();
                QuickbattleManager.instance.StartMission(opponentData, GamePlayer.gameModes.TOURNEY);
            }
        }
    }

    /// <summary>
    /// Appends to the list and its PlayerPrefs mirror; the third challenge, for example, writes
    /// count 3 and stores the name under key suffix "_TChallenged2".
    /// </summary>
    public void AddChallenged(MissionData mission)
    {
        MyUtils.Log("adding " + mission.opponentDisplayName + " to challenged list");
        challengedList.Add(mission.opponentName);
        PlayerPrefs.SetInt(Player.instance.playerName + "_TourneyChallengedCount", challengedList.Count);
        PlayerPrefs.SetString(Player.instance.playerName + "_TChallenged" + (challengedList.Count - 1), mission.opponentName);
    }

    /// <summary>
    /// Linear match on opponentName; display aliases are not compared.
    /// </summary>
    public bool WasChallenged(MissionData mission)
    {
        for (int i = 0; i < challengedList.Count; i++)
        {
            if (mission.opponentName == challengedList[i])
            {
                MyUtils.Log("waschallenged = true");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the list from keys 0 to count-1; with no count key the list stays empty.
    /// </summary>
    public void RestoreChallenged()
    {
        challengedList = new List<string>();

        if (PlayerPrefs.HasKey(Player.instance.playerName + "_TourneyChallengedCount"))
        {
            int numChallenged = PlayerPrefs.GetInt(Player.instance.playerName + "_TourneyChallengedCount");

            for (int i = 0; i < numChallenged; i++)
            {
                string challengeName = PlayerPrefs.GetString(Player.instance.playerName + "_TChallenged" + i);
                challengedList.Add(challengeName);
            }
        }
    }

    public void ClearWasChallenged()
    {
        MyUtils.Log("Clearing challenged list");
        challengedList = new List<string>();
        // Only the count is reset; the old indexed keys stay, but later adds overwrite them and
        // restores never read past the count.
        PlayerPrefs.SetInt(Player.instance.playerName + "_TourneyChallengedCount", 0);
    }

    /// <summary>
    /// Display loop that updates the countdown texts, refreshes opponents when the timer has run
    /// out and all are challenged, and checks for the tourney's end. After each 0.25 s wait it
    /// starts a new copy of itself instead of looping; the chain stops only when the tourney ends
    /// or StopAllCoroutines runs.
    /// </summary>
    IEnumerator UpdateRefreshTimeText()
    {
        // display only
        if (inTourney)
        {
            TextMeshProUGUI text = noOpponentsNotifier.GetComponentInChildren<TextMeshProUGUI>();
            string timeText = string.Empty;

            // Example: if 625 seconds of the 720 have passed, 95 seconds remain, giving minsLeft 1
            // and secsLeft 35, shown as "1m 35s".
            DateTime nextRefreshTime = lastRefreshTime.AddSeconds(tourneyRefreshSeconds);
            TimeSpan timeToNextRefresh = SystemTime.TimeTo(nextRefreshTime);

            int totalSecs = (int)timeToNextRefresh.TotalSeconds;
            int minsLeft = totalSecs / 60;
            int secsLeft = totalSecs % 60;

            if (totalSecs > 0)
            {
                timeText = "Tourney will refresh in:\n\n<sprite=11> <color=white>" + minsLeft + "m " + secsLeft + "s</color>.";      // epic sprite
            }
            else
            {
                // Past the refresh time, opponents are refreshed only once every current opponent
                // has been challenged; until then the text says so.
                totalSecs = 0;
                timeText = "Tourney will refresh when all current opponents have been defeated.";

                if (GetRemainingOpponentCount() <= 0)
                {
                    RefreshOpponents();
                }
            }

            text.text = timeText;

            // coin tooltip
            if (totalSecs > 0)
            {
                // The tooltip repeats the same remaining minutes and seconds as the countdown
                // text.
                coinRefreshTooltip.tooltipText = "Use a rare coin to refresh your tourney opponents!\n\\nTourney will refresh when all current opponents have been defeated and <color=white>" + minsLeft + "m " + secsLeft + "s </color> has passed.";
            }
            else
            {
                coinRefreshTooltip.tooltipText = "Use a rare coin to refresh your tourney opponents!\n\\nTourney will refresh when all current opponents have been defeated.";
            }

            // The end check runs after the wait, and the popup is requested only on this
            // in-tourney path.
            yield return new WaitForSeconds(0.25f);
            TimeSpan timeLeft = GetTimeLeft();
            if (timeLeft.TotalSeconds < 0)
            {
                EndTourney(true);
            }
            else
            {
                StartCoroutine(UpdateRefreshTimeText());
            }
        }
        else // still check for tourney end
        {
            // Outside a tourney the loop only watches for the end time, ending silently.
            yield return new WaitForSeconds(0.25f);
            TimeSpan timeLeft = GetTimeLeft();
            if (timeLeft.TotalSeconds < 0)
            {
                EndTourney(false);
            }
            else
            {
                StartCoroutine(UpdateRefreshTimeText());
            }
        }
    }

    /// <summary>
    /// Closes the draft picker, clears the tourney build on ServerManager and shows the loading
    /// panel. The player's saved tourney fields are left for TourneyInfoRetrieved to reconcile
    /// after the delayed re-fetch.
    /// </summary>
    public void EndTourney(bool showNotif)
    {
        MyUtils.Log("ending tourney...");
        inTourney = false;

        if (draftPickerDialog)
        {
            draftPickerDialog.GetComponent<PanelHideShow>().HideAll();
        }

        ServerManager.instance.SetTourneyBuild(null);

        if (showNotif)
        {
            NotifyPopup.instance.Show("<color=white>The tourney is over!</color> Final results and rewards will be mailed to you shortly.");
        }

        SoundPlayer.instance.Play("Short piece 7 (Horns 1)", 0.75f);
        tourneyPanel.gameObject.SetActive(false);
        tourneyLoadingPanel.gameObject.SetActive(true);
        // Starts the 5 s delay before GetTourneyInfo runs again.
        StartCoroutine(PauseAndRefresh());
        entryPanel.gameObject.SetActive(false);
    }

    IEnumerator PauseAndRefresh()
    {
        // wait 5 seconds, then refresh the tourney info  - a bit of lag so that the player doesn't see an immediate next tourney
        yield return new WaitForSeconds(5);
        GetTourneyInfo();
    }

    /// <summary>
    /// Percentage of prizePool by final rank. With a pool of 1000, rank 1 gets 150, ranks 2–3 get
    /// 100, ranks 4–5 get 75, ranks 6–10 get 50 and ranks 11–20 get 30. Any rank above 20 gets 0.
    /// </summary>
    public int GetGemReward(int rank)
    {
        float rewardPercent = 0;

        // top 3 get serious rewards
        if (rank == 1)
        {
            rewardPercent = .15f;
        }
        else if (rank < 4)
        {
            rewardPercent = .10f;
        }
        else if (rank < 6)
        {
            rewardPercent = .075f;
        }
        else if (rank < 11)
        {
            rewardPercent = .05f;
        }
        else if (rank < 21)
        {
            rewardPercent = .03f;
        }

        // Mathf.RoundToInt rounds the float product to the nearest integer.
        return Mathf.RoundToInt(prizePool * rewardPercent);
    }

    /// <summary>
    /// Maps a win count to a TextMeshPro colour-tagged tier label: 20 or more wins gives Epic,
    /// 15–19 gives Gold, anything lower gives Silver.
    /// </summary>
    public string GetEquipReward(int wins)
    {
        if (wins >= 20)
        {
            return "<#AD05C1>Epic</color>";
        }
        else if (wins >= 15)
        {
            return "<#EADF25>Gold</color>";
        }
        else
        {
            return "<#AAAAAA>Silver</color>";
        }
    }

    /// <summary>
    /// Clears tourneyLoaded until a successful reply reaches TourneyInfoRetrieved.
    /// </summary>
    public void GetTourneyInfo()
    {
        tourneyLoaded = false;
        JSONObject request = new JSONObject();
        request.AddField("cmd", "get_tourney_info");
        request.AddField("name", Player.instance.playerName);
        MyUtils.Log("fetching tourney info");
        StartCoroutine(WaitForGetTourneyInfoRequest(ServerManager.instance.DoJSONRequestOverHTTP(request)));
    }

    IEnumerator WaitForGetTourneyInfoRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            if (@global.showServerResponses)
            {
                MyUtils.Log("get_tourney_info request answered: " + www.text, true);
            }

            JSONObject json = new JSONObject(www.text);
            // A JSON null error field stringifies to "null"; quotes are trimmed so string errors
            // compare and display without them.
            string errorMsg = json.GetField("error").ToString().Trim(new char[] { '"' });

            if (errorMsg == "null" && json.HasField("result"))
            {
                JSONObject result = json.GetField("result");
                // When the result has no "tourneys" field, neither an error text nor
                // TourneyInfoRetrieved follows, and the loading panel stays up.
                if (result && result.HasField("tourneys"))
                {
                    JSONObject tourneys = result.GetField("tourneys");
                    currentTournies = new List<TourneyData>();
                    // Counts only matched tourneys, so start and end times land on the entry just
                    // added to currentTournies even when unknown IDs are skipped.
                    int index = 0;
                    foreach (JSONObject tourney in tourneys.list)
                    {
                        int tourneyID = (int)tourney.GetField("type").i;
                        bool tourneyFound = false;
                        for (int i = 0; i < allTournies.Count; i++)
                        {
                            if (allTournies[i].ID == tourneyID)
                            {
                                tourneyFound = true;
                                currentTournies.Add(allTournies[i]);
                                // If parsing fails, TryParse leaves DateTime.MinValue in the
                                // field.
                                DateTime.TryParse(tourney.GetField("start_time").str, out currentTournies[index].tourneyStartTime);
                                DateTime.TryParse(tourney.GetField("end_time").str, out currentTournies[index].tourneyEndTime);
                                index++;
                                break;
                            }
                        }
                        if (!tourneyFound)
                        {
                            MyUtils.LogWarning("unknown tourney id encountered: " + tourneyID);
                        }
                    }

                    int isInTourney = 0;
                    if (result.HasField("in_tourney"))
                    {
                        isInTourney = (int)result.GetField("in_tourney").i;
                    }

                    // A nonzero in_tourney adopts the server's elo. lastTourneyID is set only when
                    // still -1, so later fetches can notice that the current ID has moved on.
                    if (isInTourney != 0)
                    {
                        Player.instance.tourneyElo = (int)result.GetField("tourney_elo").i;
                        inTourney = true;
                        wasInTourney = true;
                        if (lastTourneyID == -1)
                        {
                            lastTourneyID = currentTournies[0].ID;
                        }
                    }
                    else
                    {
                        Player.instance.tourneyElo = 0;
                        inTourney = false;
                    }

                    // set num players and prize pool
                    if (result.HasField("num_players"))
                    {
                        numPlayers = (int)result.GetField("num_players").i;
                    }

                    if (result.HasField("pot_size"))
                    {
                        prizePool = (int)result.GetField("pot_size").i;
                    }

                    if ((int)prizePool < minPrizePool)
                    {
                        prizePool = minPrizePool;
                    }

                    // Runs only after currentTournies, the flags and prizePool are all set.
                    TourneyInfoRetrieved();
                }
            }
            else
            {
                errorText.text = "Unable to retrieve tourney in progress: " + errorMsg;
            }
        }
        else
        {
            errorText.text = "Unable to retrieve tourney in progress: " + www.error;
        }
    }

    /// <summary>
    /// Starts a join request with the draft deck or the selected deck slot. The challenged list and
    /// cache misses are reset first because a new tourney starts with none.
    /// </summary>
    public void JoinTourney(bool draft = false)
    {             
        ClearWasChallenged(); 
        Player.instance.tourneyCacheMisses = 0;

        JSONObject request = new JSONObject();
        MyUtils.Log("joining tourney...");

        request.AddField("cmd", "join_tourney");
        request.AddField("name", Player.instance.playerName);
        // The pot is always sent as 10, independent of entryCost.
        request.AddField("pot", 10);

        if (draft)
        {
            MyUtils.Log("adding draft - hero = " + Player.instance.draftHero + " deck = " + Player.instance.draftDeck);
            request.AddField("deck", ServerManager.instance.DeckToJSON(Player.instance.draftHero, Player.instance.draftDeck));
        }
        else
        {
            MyUtils.Log("joining regular tourney");
            request.AddField("deck", ServerManager.instance.DeckToJSON(Player.instance.selectedHero, Player.instance.deckSlots[Player.instance.selectedDeck]));
        }

        MyUtils.Log("request json = " + request);
        StartCoroutine(WaitForJoinTourneyRequest(ServerManager.instance.DoJSONRequestOverHTTP(request)));
    }

    /// <summary>
    /// On success the opponent fetch is started first, then the local tourney state is set and
    /// saved: elo 400, a full battle count and the active tourney's ID. On any failure entryCost
    /// gems are added back and inTourneyID is cleared.
    /// </summary>
    IEnumerator WaitForJoinTourneyRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            if (@global.showServerResponses)
            {
                MyUtils.Log("join_tourney_request request answered: " + www.text);
            }

            JSONObject json = new JSONObject(www.text);
            string errorMsg = json.GetField("error").ToString().Trim(new char[] { '"' });

            if (errorMsg == "null")
            {
                entryPanel.gameObject.SetActive(false);
                // GetOpponents may return from the PlayerPrefs cache straight away, or finish
                // later through a server request.
                GetOpponents();
                inTourney = true;

                Player.instance.tourneyElo = 400;
                Player.instance.tourneyBattlesLeft = battlesPerTourney;
                Player.instance.inTourneyID = currentTournies[0].ID;
                PlayerSaveManager.instance.SaveImmediately(true);
            }
            else
            {
                errorText.text = "Unable to join tourney: " + errorMsg;
                NotifyPopup.instance.Show("Unable to join tourney: " + errorMsg + ". Your gems have been refunded.");
                Player.instance.inTourneyID = -1;
                MyUtils.FadeText(errorText, 1f, 1f);
                Player.instance.gems += entryCost;
            }
        }
        else
        {
            NotifyPopup.instance.Show("Unable to join tourney: " + www.error + ". Your gems have been refunded.");
            errorText.text = "Unable to join tourney: " + www.error;
            MyUtils.FadeText(errorText, 1f, 1f);
            Player.instance.inTourneyID = -1;
            Player.instance.gems += entryCost;
        }
    }

    /// <summary>
    /// Uploads the selected deck with the current tourney elo; the reply is only logged.
    /// </summary>
    void PushTourneyDeck()
    {
        MyUtils.Log("Storing player tourney deck");
        JSONObject request = new JSONObject();
        request.AddField("cmd", "push_tourney_deck");
        request.AddField("elo", (int)Player.instance.tourneyElo);
        request.AddField("name", Player.instance.playerName);
        request.AddField("deck", ServerManager.instance.DeckToJSON(Player.instance.selectedHero, Player.instance.deckSlots[Player.instance.selectedDeck]));
        StartCoroutine(WaitForPushTourneyDeckRequest(ServerManager.instance.DoJSONRequestOverHTTP(request)));
    }

    IEnumerator WaitForPushTourneyDeckRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            if (@global.showServerResponses)
            {
                MyUtils.Log("push_tourney_deck request answered: " + www.text);
            }
        }
    }

    void GetTourneyOpponents(int rangeDown, int rangeUp, int numOpponents)
    {
        // Every fetch starts a fresh challenged list, since a new set of opponents replaces the
        // old one.
        ClearWasChallenged();

        JSONObject request = new JSONObject();
        request.AddField("cmd", "get_tourney_opps");
        request.AddField("range_down", rangeDown);
        request.AddField("range_up", rangeUp);
        request.AddField("limit", numOpponents);
        request.AddField("name", Player.instance.playerName);
        request.AddField("session", ServerManager.instance.session);

        // Stamped at request time and again when a good reply arrives.
        lastRefreshTime = SystemTime.Now;

        StartCoroutine(WaitForGetTourneyOpponentsRequest(ServerManager.instance.DoJSONRequestOverHTTP(request)));
    }

    /// <summary>
    /// A "kicked" result only sets error text and leaves the shown opponents unchanged. A good
    /// reply is cached raw in PlayerPrefs with its time, so GetOpponents can parse it again later.
    /// </summary>
    IEnumerator WaitForGetTourneyOpponentsRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            if (@global.showServerResponses)
            {
                MyUtils.Log("get tourney opponents request answered: " + www.text);
            }

            JSONObject json = new JSONObject(www.text);
            string errorMsg = json.GetField("error").ToString().Trim(new char[] { '"' });

            if (errorMsg == "null")
            {
                JSONObject results = json.GetField("result");

                if (results.HasField("kicked"))
                {
                    errorText.text = "Unable to retrieve tourney opponents: Too many restarts.  Ejected from tournament.";
                }
                else
                {
                    lastRefreshTime = SystemTime.Now;
                    PlayerPrefs.SetString(Player.instance.playerName + "_TourneyData", www.text);
                    PlayerPrefs.SetString(Player.instance.playerName + "_TourneyTime", SystemTime.Now.ToString());
                    opponents = ParseTourneyOpponentsText(www.text);
                    ShowOpponents();
                }
            }
            else if (errorMsg == "Not in tourney!")
            {
                // Clearing inTourneyID first stops TourneyInfoRetrieved from matching the active
                // tourney again, so it falls through to the entry panel.
                Player.instance.inTourneyID = -1;
                inTourney = false;
                TourneyInfoRetrieved();
            }
            else
            {
                errorText.text = "Unable to retrieve tourney opponents: " + errorMsg;
            }
        }
        else
        {
            errorText.text = "Unable to retrieve tourney opponents: " + www.error;
        }
    }
   
    /// <summary>
    /// Turns a server reply into new MissionData instances; the same parser reads both cached and
    /// fresh text. An error or a missing "missions" field yields an empty list.
    /// </summary>
    List<MissionData> ParseTourneyOpponentsText(string wwwText)
    {
        if (@global.showServerResponses)
        {
            MyUtils.Log("parsing string = " + wwwText);
        }

        List<MissionData> results = new List<MissionData>();

        JSONObject json = new JSONObject(wwwText);
        string errorMsg = json.GetField("error").ToString().Trim(new char[] { '"' });

        if (errorMsg == "null" && json.HasField("result"))
        {
            JSONObject result = json.GetField("result");
            if (result.HasField("missions"))
            {
                JSONObject jsonMissions = result.GetField("missions");

                // parse all missions and add to list
                foreach (JSONObject jsonMission in jsonMissions.list)
                {
                    // Each mission is a new instance of the prefab.
                    MissionData newMission = Instantiate(missionDataPrefab);

                    newMission.opponentName = jsonMission.GetField("name").ToString().Trim(new char[] { '"' });

                    // Without an alias, the opponent's name is shown.
                    if (jsonMission.HasField("alias"))
                        newMission.opponentDisplayName = jsonMission.GetField("alias").ToString().Trim(new char[] { '"' });
                    else
                        newMission.opponentDisplayName = newMission.opponentName;

                    newMission.eloScore = (int)jsonMission.GetField("elo").i;

                    JSONObject jsonDeck = jsonMission.GetField("deck");
                    // Equipment slots are optional and filled only when present in the deck.
                    if (jsonDeck.HasField("eq1"))
                    {
                        string eq1name = jsonDeck.GetField("eq1").ToString().Trim(new char[] { '"' });
                        newMission.eq1 = EquipmentManager.instance.GetData(eq1name);      // no error
                    }

                    if (jsonDeck.HasField("eq2"))
                    {
                        string eq2name = jsonDeck.GetField("eq2").ToString().Trim(new char[] { '"' });
                        newMission.eq2 = EquipmentManager.instance.GetData(eq2name);      // no error
                    }

                    JSONObject jsonHero = jsonDeck.GetField("hero");
                    // The hero is looked up by the deck's hero name, and the hero level becomes
                    // the opponent level.
                    HeroData opponentHeroData = HeroManager.instance.GetHero(jsonHero.GetField("name").str, false);
                    newMission.opponentHero = opponentHeroData;
                    newMission.isBot = false;

                    newMission.opponentLevel = (int)jsonHero.GetField("level").i;
                    newMission.goldReward = goldPerBattle;
                    newMission.XPReward = xpPerBattle;

                    JSONObject jsonCards = jsonDeck.GetField("cards");
                    newMission.cards = new List<CardData>();
                    foreach (JSONObject jsonCard in jsonCards.list)
                    {
                        // Card names arrive quoted from ToString and are trimmed before the
                        // Factory lookup.
                        string cardName = jsonCard.GetField("name").ToString();
                        cardName = cardName.Trim(new char[] { '"' });
                        newMission.cards.Add(Factory.GetCardData(cardName));
                    }

                    results.Add( newMission );
                }
            }
        }

        return results;
    }

    // *********************************************

    IEnumerator WaitForGetTourneyLeaderboardRequest(WWW www)
    {
        // Unlike the other handlers, the error string is not trimmed, so a string error reaches
        // GetTourneyLeaderboardFailed with its quotes.
        yield return www;
        if (www.error == null)
        {
            if (@global.showServerResponses)
            {
                MyUtils.Log("tourney_leader got request answered: " + www.text);
            }

            JSONObject json = new JSONObject(www.text);

            string errorMsg = json.GetField("error").ToString();
            if (errorMsg == "null")
            {
                JSONObject results = json.GetField("result");
                JSONObject ranking = results.GetField("ranking");
                // A "top" value of 1 sets isTop; any other value clears it.
                bool isTop = ((int)results.GetField("top").i == 1);                 // rank number only or both name and rank?
                LeaderboardManager.instance.GetTourneyLeaderboardSuccess(isTop, ranking);
            }
            else
            {
                LeaderboardManager.instance.GetTourneyLeaderboardFailed(errorMsg);
            }
        }
        else
        {
            MyUtils.LogError("tourney_leader error: " + www.error);
            LeaderboardManager.instance.GetTourneyLeaderboardFailed(www.error);
        }
    }

    /// <summary>
    /// Sends the row count and top flag; results go to LeaderboardManager's success or failure
    /// callbacks.
    /// </summary>
    public void GetTourneyLeaderboard(int numToShow, int isTop)
    {
        JSONObject request = new JSONObject();
        request.AddField("cmd", "tourney_leader");
        request.AddField("num", numToShow);
        request.AddField("name", Player.instance.playerName);
        request.AddField("top", isTop);
        StartCoroutine(WaitForGetTourneyLeaderboardRequest(ServerManager.instance.DoJSONRequestOverHTTP(request)));
    }
}

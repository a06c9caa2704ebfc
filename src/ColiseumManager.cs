using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Runs the timed Coliseum: fetches opponents, tracks the countdown from the saved start time,
/// picks opponents by rank, and pays gems at the end.
/// </summary>
public class ColiseumManager : MonoBehaviour
{
    public static ColiseumManager instance;

    [Tooltip("seconds elapsed needed to know coliseum is complete")]
    public ObscuredInt coliseumSeconds = 30;

    [Tooltip("XP each oponent gives upon victory")]
    public ObscuredInt xpPerBattle = 100;

    [Tooltip("Gold each opponent gives upon victory")]
    public ObscuredInt goldPerBattle = 150;

    [Tooltip("Number of opponents for each battle")]
    public ObscuredInt opponentCount = 100;

    [Tooltip("Number of games you need to win")]
    public ObscuredInt opponentsToDefeat = 20;

    [Tooltip("Max number of games you can play to get rewards")]
    public ObscuredInt maxBattlesAllowed = 30;

    [Tooltip("Max gem bonus that can be awarded")]
    public ObscuredInt maxGemBonus = 25;

    public PlayMakerFSM myFSM; // assigned in editor
    [Tooltip("True if the Coliseum is currently active")]
    public bool coliseumInProgress;
    [Tooltip("Time when the Coliseum was last started")]
    public System.DateTime coliseumStartTime;
    [Tooltip("The dialog to show the rewards")]
    public ChallengeComplete challengeDialog;

    double coliseumSecs;
    public string timeRemainingString = "Coliseum not started";
    public double secondsLeft;
    public bool rewardAvailable;
    public bool coliseumMissionsLoaded;

    List<int> lastPicks;
    Coroutine timerRoutine;

    void Awake()
    {
        instance = this;

        // Rank 0 means the top was reached, so no further mission is auto-selected.
        if (Player.instance.coliseumInProgress && (int)Player.instance.coliseumRank == 0)
        {
            // player has won all battles, no need to fetch more missions
            MissionManager.instance.autoSelectMission = false;
        }
    }

    void Start()
    {
        // Kept as a double so the countdown maths with TimeSpan.TotalSeconds stays in doubles.
        coliseumSecs = (int)coliseumSeconds; // converting into double

        // Set from player saved data upon load.
        coliseumStartTime = Player.instance.coliseumStartTime;
        coliseumInProgress = Player.instance.coliseumInProgress;

        if (coliseumInProgress)
        {
            // you've won all the available battles, its time to show rewards
            if (@global.giveOldColiRewards || (int)Player.instance.coliseumBattlesLeft == 0 || (int)Player.instance.coliseumWins >= (int)opponentsToDefeat)
            {
                if (@global.giveOldColiRewards)
                {
                    // set start time back so that timer says open (for get time remaining)
                    Player.instance.coliseumStartTime = new System.DateTime(1970, 1, 1);
                }
                rewardAvailable = true;
                coliseumInProgress = false;
                ShowRewards();
            }
            else
            {
                timerRoutine = StartCoroutine(CheckTimeElapsed(0));
            }
        }
    }

    public void LoadColiseum()
    {
        if (coliseumInProgress)
        {
            // We have to reload from server
            if (ColiseumMissions.instance.missions == null || ColiseumMissions.instance.missions.Count < 10)
            {
                FetchMissions();
            }
            else
            {
                coliseumMissionsLoaded = true;

                // option for easy test layout (will happen when updating missions)
                if ((int)Player.instance.coliseumRank >= ColiseumMissions.instance.missions.Count)
                {
                    // Clamped to the last valid index so the rank can index the missions list.
                    Player.instance.coliseumRank = ColiseumMissions.instance.missions.Count - 1;
                }
            }
        }
    }

    public void StartColiseum()
    {
        MyUtils.Log("Starting the coliseum!");
        // Set the current date
        coliseumStartTime = Player.instance.coliseumStartTime = SystemTime.Now;
        coliseumInProgress = Player.instance.coliseumInProgress = true;

        // Start it at the bottom!
        Player.instance.coliseumRank = opponentCount;
        Player.instance.coliseumBattlesLeft = maxBattlesAllowed;
        Player.instance.coliseumWins = 0;
        // New runs always go to the server; only a resumed run tries the cache.
        FetchMissions(true); // get new missions for new run
        timerRoutine = StartCoroutine(CheckTimeElapsed(0));
    }
   
    //--------------
    public void FetchMissions(bool newMissions = false)
    {
        MyUtils.Log("fetching coliseum opponents...");

        if (newMissions)
        {
            GetServerMissions();
        }
        else
        {
            // This is probably a power close/restart, so try and load the missions from cache
            if (LoadMissionCache() && ColiseumMissions.instance.missions.Count > (int)opponentsToDefeat)
            {
                MyUtils.Log("Coliseum fetched mission cache");

                // OK we have cached missions
                coliseumMissionsLoaded = true;

                // option for easy test layout (will happen when updating missions)
                if ((int)Player.instance.coliseumRank >= ColiseumMissions.instance.missions.Count)
                {
                    // Unlike the other clamps this sets rank to Count, one past the last index;
                    // GetMission's LimitRank brings it back in range.
                    Player.instance.coliseumRank = ColiseumMissions.instance.missions.Count;
                }
            }
            else
            {
                GetServerMissions();
            }
        } // if Not new missions
    } // fetchMissions

    //----------------------
    private void GetServerMissions()
    {
        // Get the AI missions plus a bit of variation
        int eloScore = (int)Player.instance.coliseumScore;
        // Player's coliseum score raised by twice the hero level and 20 per rarity step averaged
        // over the deck, e.g. score 1000, level 5, average rarity 1.5 gives 1000 + 10 + 30 = 1040.
        eloScore += Player.instance.selectedHero.level * 2;
        float avgRarity = 0f;
        int cardCount = Player.instance.deck.cards.Count;

        for (int i = 0; i < cardCount; i++)
        {
            avgRarity += (int)Player.instance.deck.cards[i].rarity * 20;
        }
        // An empty deck makes this 0/0, NaN, and the int cast of NaN gives an undefined value.
        avgRarity /= cardCount;
        eloScore += (int)avgRarity;
        MyUtils.Log("Coliseum getting " + opponentCount + " server missions");
        ServerManager.instance.StartGauntlet("standard", (int)opponentCount, eloScore, Player.instance.selectedHero, Player.instance.deck);
    }

    // want to poll the system time until the time difference is greater that the 
    IEnumerator CheckTimeElapsed(float delay)
    {
        yield return new WaitForSeconds(delay);

        // reset elapsed time as people can change their phone time
        System.DateTime currentTime = SystemTime.Now;
        // Elapsed time is recomputed from the stored start each tick, so a changed device clock
        // moves the countdown.
        System.TimeSpan difference = currentTime.Subtract(coliseumStartTime);

        double totalSecondsElapsed = difference.TotalSeconds;
        secondsLeft = coliseumSecs - totalSecondsElapsed;
        if (secondsLeft < 0) secondsLeft = 0;

        System.TimeSpan t = System.TimeSpan.FromSeconds(secondsLeft);
        string timeString = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        timeRemainingString = timeString;

        // Exactly 0 is reliable here because negative values were clamped to 0 above.
        if (secondsLeft == 0)
        {
            rewardAvailable = true;
            coliseumInProgress = false;
            timerRoutine = null;
            ShowRewards();
        }
        else
        {
            // Polls once a second until the time runs out.
            timerRoutine = StartCoroutine(CheckTimeElapsed(1));
        }
    }

    //---------------------
    public string GetTimeRemainingString()
    {
        System.DateTime currentTime = SystemTime.Now;
        System.TimeSpan difference = currentTime.Subtract(Player.instance.coliseumStartTime);
        double totalSecondsElapsed = difference.TotalSeconds;
        // Shows hours and minutes only, so 3,725 seconds left reads "01 : 02".
        if (totalSecondsElapsed < (int)instance.coliseumSeconds)
        {
            int totalSecondsRemaining = (int)instance.coliseumSeconds - (int)totalSecondsElapsed;
            int hh = totalSecondsRemaining / 3600;
            totalSecondsRemaining -= (hh * 3600);
            int mm = totalSecondsRemaining / 60;
            string timeString = string.Format("{0:D2} : {1:D2}", hh, mm);

            return timeString;
        }
        return "Open!";
    }

    // Based on the current position, what is available
    public int GetGemReward()
    {
        int r = (int)Player.instance.coliseumWins; // 20 gems for 20 wins max is default

        // Gems equal wins, e.g. 12 wins pays 12; reaching opponentsToDefeat pays a fixed 25
        // whatever the setting.
        if (r >= (int)opponentsToDefeat)
        {
            r = 25; // 25 gems for an undefeated run
        }
        return r;
    }

    // this method is only use to figure our what rewards were awarded at the client patch in the old system where you moved up. it will never be used again after the patch is released.
    public int GetOldGemReward(int rank)
    {
        // Rank 0 pays maxGemBonus; otherwise 20 minus half the rank rounded up, never below 0,
        // e.g. rank 5 gives 20 - 3 = 17 and rank 6 gives 17.
        if (rank == 0) return (int)maxGemBonus;
        ObscuredInt r = (ObscuredInt)20;
        if (rank % 2 == 0) r = (ObscuredInt)((int)r - rank/2);
        else
        {
            r = (ObscuredInt)((int)r - (rank/2+1));
        }
        if ((int)r < 0) r = (ObscuredInt)0;

        return (int)r;
    }

    // Triggered byt he FMit to show the result screen
    public void ShowRewards()
    {
        MyUtils.Log("Showing coliseum rewards");

        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
        }

        int gemReward = 0;

        // The reward has to be read before the flag is cleared below, or the old payout is lost.
        if (@global.giveOldColiRewards)
        {
            gemReward = GetOldGemReward((int)Player.instance.coliseumRank);
        }
        else
        {
            gemReward = GetGemReward();
        }
        // give out the reward of the old system only once
        @global.giveOldColiRewards = false;

        // Close the page if it's active
        if (ColiseumDialog.instance && ColiseumDialog.instance.gameObject.activeInHierarchy)
        {
            ColiseumDialog.instance.CloseDialog();
        }

        rewardAvailable = false;
        // Both the local and saved flags are cleared so a reload doesn't show rewards again.
        Player.instance.coliseumInProgress = coliseumInProgress = false; // Stop the stupid coliseum animation

        challengeDialog.gameObject.SetActive(true);
        challengeDialog.title = "Coliseum Complete!";
        challengeDialog.description = "You defeated <color=white>" + Player.instance.coliseumWins + " warlords</color> in\n<color=white>The Coliseum</color>!";
        challengeDialog.rewardType = ChallengeComplete.rewardTypes.GEMS;
        challengeDialog.reward = gemReward;
        challengeDialog.GetComponent<PanelHideShow>().Show();
        GameCanvas.instance.ShowModalBlock();
        // The modal block goes on top first and the dialog after it, so the dialog ends up above
        // the block.
        ModalBlock.instance.transform.SetAsLastSibling();
        challengeDialog.transform.SetAsLastSibling();
        challengeDialog.notifyFSM = myFSM;
        challengeDialog.StartAnim();

        // add and celebrate the gems and play anim
        Player.instance.gems += gemReward;
        Player.instance.gemsFromGauntlet += gemReward;
        Player.instance.totalGemsEarned += gemReward;

        // Set a new eloScore based on current result plus how long it took to get there!
        int battles = (int)Player.instance.coliseumRank;
        // Climbing from opponentCount, wins are opponentCount minus the final rank, e.g. 100 - 80
        // = 20.
        int numWins = (int)opponentCount - battles;

        // Weights the old score two to one against the wins, e.g. (900*2 + 20) / 3 = 606 with
        // integer division.
        Player.instance.coliseumScore = (((int)Player.instance.coliseumScore * 2) + numWins) / 3; // don't trust wins for score awarding.
        
        // reset for next run
        Player.instance.coliseumWins = 0;
        Player.instance.coliseumBattlesLeft = opponentsToDefeat;

        //Force a save to store the rewarded state in of the achievement in the case of a crash in the victory dialog. 
        PlayerSaveManager.instance.SaveImmediately();
    } // Show Rewards

    // Triggered by the FMit to go back to the title screen.
    public void RewardsComplete()
    {
    }

    // This method is called by the ServerManager when the new missions are arrived.
    public void AddMissions(List<MissionData> missions, string error)
    {
        // Old mission objects are destroyed before new ones are added, even if the list is empty.
        CleanMissions();
        MyUtils.Log("Coliseum Manager - Missions recieved count = " + missions.Count);
        // A null list throws at the log line above before this check is reached.
        if (missions.Count == 0)
        {
            MyUtils.LogError("Coliseum mission count = 0");
        }
        else
        {
            // Same situation here, just re-order by elo. the list is append only.
            missions = missions.OrderByDescending(a => a.eloScore).ToList();
            ColiseumMissions.Add(missions); // Added to the ColiseumMission
            coliseumMissionsLoaded = true;

            // option for easy test layout (will happen when updating missions)
            if ((int)Player.instance.coliseumRank >= ColiseumMissions.instance.missions.Count)
            {
                Player.instance.coliseumRank = ColiseumMissions.instance.missions.Count - 1;
            }
        }
    } // AddMissions

    //--------------------
    public List<MissionData> GetMissions()
    {
        return ColiseumMissions.instance.missions;
    }

    //-----------------
    public void LimitRank()
    {
        // option for easy test layout (will happen when updating missions)
        if ((int)Player.instance.coliseumRank >= ColiseumMissions.instance.missions.Count)
        {
            Player.instance.coliseumRank = ColiseumMissions.instance.missions.Count - 1;
        }

        // Don't take the ones that pay out above this
        if ((int)Player.instance.coliseumRank < 10)
        {
            Player.instance.coliseumRank = 10;
        }
    }

    //----------------------
    public MissionData GetMission()
    {
        //last battle, should be a defeated strong mission
        int battleNumber = (int)Player.instance.coliseumRank;
        LimitRank();
        battleNumber = (int)Player.instance.coliseumRank;

        int nextMissionID = 0;

        // A stored pick of 0 means none is pending; any other value is reused so a restart gives
        // the same opponent.
        if ((int)Player.instance.nextColiMission == 0)
        {
            if (lastPicks == null) lastPicks = new List<int>();

            // Up to 10 tries for an index not among the last 7 picks; if all fail the last try is
            // kept and not recorded.
            for (int i = 0; i < 10; i++) // try to avoid these lame repeats
            {
                // Pick a random opponent near the current rank
                if (battleNumber > 10)
                {
                    // Picks one of the 10 indices from battleNumber - 9 up to battleNumber.
                    nextMissionID = battleNumber - Random.Range(0, 10);
                }
                else
                {
                    nextMissionID = Random.Range(0, battleNumber + 1);
                }

                bool foundMatch = false;
                // Are we the same as this one
                for (int j = 0; j < lastPicks.Count; j++)
                {
                    if (lastPicks[j] == nextMissionID)
                    {
                        foundMatch = true;
                        break;
                    }
                } // for j

                if (!foundMatch)
                {
                    lastPicks.Add(nextMissionID);
                    if (lastPicks.Count > 7) lastPicks.RemoveAt(0);
                    break;
                }
            }// for i

            Player.instance.nextColiMission = nextMissionID;
        }
        else
        {
            nextMissionID = (int)Player.instance.nextColiMission;
        }

        MyUtils.Log("nextMissionID = " + nextMissionID + " missions length = " + ColiseumMissions.instance.missions.Count);
        if (nextMissionID >= ColiseumMissions.instance.missions.Count)
        {
            MyUtils.LogWarning("mission index out of range");
            nextMissionID = ColiseumMissions.instance.missions.Count - 1;
        }

        // Only false when the list is empty, where the clamp above gives -1 and the function
        // returns null.
        if (nextMissionID < ColiseumMissions.instance.missions.Count)
        {
            MissionData m = ColiseumMissions.instance.missions[nextMissionID];
            m.BuildOpponentDeck(0);
            return ColiseumMissions.instance.missions[nextMissionID];
        }

        return null;
    } //GetMission

    // ----------------------------
    public void StartBattle(MissionData opponentData)
    {
        MyUtils.Log("Starting Coliseum battle ");

        opponentData.goldReward = (int)goldPerBattle;
        opponentData.XPReward = (int)xpPerBattle;
        // start the next gauntlet battle

        if (Player.instance.deck.cards.Count >= @global.minCardsForGauntletBattle)
        {
            QuickbattleManager.instance.StartMission(opponentData, GamePlayer.gameModes.COLISEUM);
        }
        else if (Player.instance.selectedHero.armySize >= 20)
        {
            NotifyPopup.instance.ShowNavigate("Not enough cards", "You must have " + @global.minCardsForGauntletBattle + " cards in your deck to participate in the Coliseum.\nAdd cards to your army now?", "deck");
        }
        else
        {
            NotifyPopup.instance.Show("You must have 20 cards in your deck to participate in the Coliseum. <color=white>" + Player.instance.selectedHero.displayName + "</color> must reach <color=white>level 4</color> to enter.");
        }
    }  //StartBattle

    //-------------------------------------
    private void CleanMissions()
    {
        // Mission objects live as children of this manager, so destroying them clears the old set.
        MissionData[] ma = GetComponentsInChildren<MissionData>();
        foreach (MissionData m in ma)
        {
            Destroy(m.gameObject);
        } // foreach
    } // CleanMissions   

    //---------------------
    // Cache the missions to avoid refetching on power button retsarts
    // fetching gauntlet needs effort, so if cache fetch works out, just use that.
    private bool LoadMissionCache()
    {
        string key = "_ColiseumData";
        MyUtils.Log("checking for cache: " + key);
        if (PlayerPrefs.HasKey(key))
        {
            CleanMissions(); // first clear out the missions container
            string json = PlayerPrefs.GetString(key);
            List<MissionData> theTasks = ServerManager.instance.ParseGauntletString(json);
            ColiseumMissions.Add(theTasks);

            // Sort control to maintain stable but interesting gauntlet, also fix the
            ColiseumMissions.instance.missions = (from m in ColiseumMissions.instance.missions
                                                  orderby m.eloScore descending
                                                  select m).ToList<MissionData>();
            return true;
        }
        MyUtils.Log("missions not in cache");
        return false;
    } //LoadMissionCache

    //---------------------------------
    void ClearMissionCache()
    {
        string key = "_ColiseumData";
        PlayerPrefs.DeleteKey(key);
    }

}

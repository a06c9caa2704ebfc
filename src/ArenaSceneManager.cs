/*
 * Drives the arena screen. On start it raises the player's Elo to at least 400, fills the fame
 * slider and text, sends the deck (or only the Elo) to the server and asks QuickbattleManager for
 * opponents. Refresh rebuilds the opponent list from QuickbattleManager, and a coroutine redraws
 * the refresh countdown every second. SelectTab switches among four content groups and saves the
 * choice per player name in PlayerPrefs. StartMission checks deck size and chest room and keeps
 * the mission in lastMission, so the chest warning's OK button can start it later. Player info
 * travels as a five-field comma string that GetPlayerInfo builds and PlayerInfoRecieved parses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArenaSceneManager : MonoBehaviour
{
	public static ArenaSceneManager instance;
	public Slider rankSlider;
	public TextMeshProUGUI rankText;
	public RectTransform[] opponentWindows;
	public GameObject noChestRoomDialog;
	public GameObject modalBlock;
	/// <summary>
	/// Mission chosen in StartMission, kept so OkNoChest can start the same battle after the chest
	/// warning.
	/// </summary>
	private MissionData lastMission;
	public GameObject arenaGroupDisplay;
	public GameObject tourneyStatsDisplay;
	public GameObject noOpponentsNotifier;
	public Tooltip coinRefreshTooltip;
	public ButtonGoodies refreshButton;
	public BountyWindow bountyWindowPrefab;
	public ItemListManager items;
	public PlayMakerFSM challengeChecker;
	public PlayerDetails playerDetailsDialog;
	public TabGroup bountyTabs;
	public GameObject bountyGroup;
	public GameObject leaderboardGroup;
	public GameObject battlesGroup;
	public GameObject tourneyGroup;
	public GameObject seasonArenaLock;
	public int energyCost = 1;
	public float serverLoadTimeout = 2f;
	/// <summary>
	/// Set by ShowVision and read by ShowVisionDialog once the potion use is confirmed.
	/// </summary>
	private MissionData opponentMission;

	private void Awake()
	{
		ArenaSceneManager.instance = this;
	}

	private void Start()
	{
		if (MusicPlayer.instance.TrackPlaying() != 0)
		{
			MusicPlayer.instance.PlayTrack(0);
		}
		this.noOpponentsNotifier.SetActive(false);
		int elo = (int)Player.instance.eloScore;
		int bountyXP = (int)Player.instance.bountyXP;
		// 400 is the Elo floor, and the trophies shown are elo - 400. A floored player shows 0,
		// and an Elo of 1250 shows 850.
		if (elo < 400)
		{
			elo = 400;
			Player.instance.eloScore = 400;
		}
		// The slider spans the XP band of the current fame level. For example, if level 3 starts
		// at 300 XP and level 4 at 500, then 420 XP puts the handle 60% along.
		int level = EloRewards.instance.GetLevel(bountyXP);
		int nextLevelXP = EloRewards.instance.GetXP(level + 1);
		int levelXP = EloRewards.instance.GetXP(level);
		this.rankSlider.minValue = (float)levelXP;
		this.rankSlider.maxValue = (float)nextLevelXP;
		this.rankSlider.value = (float)bountyXP;
		this.rankText.text = string.Concat(new object[]
		{
			"fame: ",
			level,
			"\n",
			(elo - 400).ToString(),
			" <sprite=9>"
		});
		// Sends the deck, or only the Elo for a fixed defense, and requests a fresh opponent list.
		this.LoadOpponents(elo);
		this.challengeChecker.SendRemoteFsmEvent("START");
		this.refreshButton.gameObject.SetActive(true);
		// The default name "Player" ignores any saved tab and starts on tab 0.
		// bountyTabs.SelectTab updates the tab strip, and the local SelectTab shows the matching
		// group and saves the index again.
		if (Player.instance.playerName != "Player" && PlayerPrefs.HasKey(Player.instance.playerName + "_SelectedBountyTab"))
		{
			int selectedTab = PlayerPrefs.GetInt(Player.instance.playerName + "_SelectedBountyTab");
			this.bountyTabs.SelectTab(selectedTab, false);
			this.SelectTab(selectedTab);
		}
		else
		{
			this.bountyTabs.SelectTab(0, false);
			this.SelectTab(0);
		}
		// Starts the countdown loop that redraws itself once a second.
		base.StartCoroutine(this.UpdateRefreshTimeText());
	}

	private void LoadOpponents(int curElo)
	{
		// A deck below the minimum card count is not pushed, but opponents are still requested.
		if (Player.instance.deck.cards.Count >= @global.minCardsForArenaBattle)
		{
			if (!Player.instance.fixedDefense)
			{
				ServerManager.instance.PushDeckToServer(Player.instance.playerName, Player.instance.selectedHero, Player.instance.deck, curElo);
			}
			else
			{
				ServerManager.instance.SetElo(curElo);
			}
		}
		QuickbattleManager.instance.RefreshServerMissions();
	}

	public void Refresh()
	{
		// Old windows are cleared first, so repeated calls do not duplicate entries.
		this.items.ClearItems();
		if (QuickbattleManager.instance.seasonActive)
		{
			// Estimates the current server time as the fetched server time plus the local time
			// elapsed since the fetch. For example, 90 s after the fetch the estimate is
			// serverTime + 90 s. The arena lock shows once seasonEndsTime has been reached.
			DateTime now = SystemTime.Now;
			TimeSpan sinceFetched = now.Subtract(QuickbattleManager.instance.timeWhenServerTimeFetched);
			DateTime serverNow = QuickbattleManager.instance.serverTime.Add(sinceFetched);
			TimeSpan seasonLeft = QuickbattleManager.instance.seasonEndsTime.Subtract(serverNow);
			float totalSeconds = (float)seasonLeft.TotalSeconds;
			MyUtils.Log("secs left for season = " + totalSeconds, false);
			this.seasonArenaLock.SetActive(totalSeconds <= 0f);
		}
		List<MissionData> opponents = QuickbattleManager.instance.opponents;
		if (opponents.Count == 0)
		{
			this.noOpponentsNotifier.SetActive(true);
		}
		else
		{
			this.noOpponentsNotifier.SetActive(false);
			for (int i = 0; i < opponents.Count; i++)
			{
				BountyWindow bountyWindow = UnityEngine.Object.Instantiate<BountyWindow>(this.bountyWindowPrefab);
				bountyWindow.opponentData = opponents[i];
				this.items.AddItem(bountyWindow.gameObject, 0, 0);
				FadeInOnEnable component = bountyWindow.GetComponent<FadeInOnEnable>();
				// Staggers the fade-ins by 0.1 s per row, so the fifth window (i = 4) starts after
				// 0.4 s.
				component.startDelay = (float)i * 0.1f;
			}
		}
		// Marks the loading panel ready even when the list is empty.
		base.GetComponent<LoadingPanelMonitor>().ready = true;
	}

	/// <summary>
	/// Draws the countdown once, waits one second, then starts a fresh copy of itself, which gives
	/// a one-second loop.
	/// </summary>
	private IEnumerator UpdateRefreshTimeText()
	{
		TextMeshProUGUI text = this.noOpponentsNotifier.GetComponentInChildren<TextMeshProUGUI>();
		string timeText = "Arena will refresh in\n\n<sprite=11><color=white>";
		int totalSecs = (int)QuickbattleManager.instance.GetRefreshTimeRemaining();
		// For example, 125 seconds remaining gives 2m 5s.
		int minsLeft = totalSecs / 60;
		int secsLeft = totalSecs % 60;
		timeText = timeText + string.Concat(new object[]
		{
			minsLeft,
			"m ",
			secsLeft,
			"s</color>"
		});
		text.text = timeText;
		// The coin tooltip carries the timer only while the button is in arena mode. In tourney
		// mode it is left unchanged.
		if (this.refreshButton.mode == ButtonGoodies.modes.ARENA_REFRESH)
		{
			this.coinRefreshTooltip.tooltipText = string.Concat(new object[]
			{
				"Use a rare coin to refresh your arena opponents!\n\nArena will refresh in: <color=white>",
				minsLeft,
				"m ",
				secsLeft,
				"s </color>"
			});
		}
		yield return new WaitForSeconds(1f);
		base.StartCoroutine(this.UpdateRefreshTimeText());
		yield break;
	}

	public void ForceRefresh()
	{
		MyUtils.Log("forcing full arena refresh...", false);
		this.items.ClearItems();
		// Clears the player's saved _ArenaTime entry and hides the empty-list notice while the
		// server refresh runs.
		PlayerPrefs.DeleteKey(Player.instance.playerName + "_ArenaTime");
		base.StopCoroutine(this.UpdateRefreshTimeText());
		this.noOpponentsNotifier.SetActive(false);
		QuickbattleManager.instance.ForceServerRefresh();
	}

	/// <summary>
	/// Hides all four groups, then shows one: 0 is arena bounties, 1 is the tourney, 2 is the
	/// leaderboard and 3 is battles. Any other index leaves every group hidden and the refresh
	/// button unchanged, but the index is still saved.
	/// </summary>
	public void SelectTab(int tabIndex)
	{
		this.bountyGroup.SetActive(false);
		this.leaderboardGroup.SetActive(false);
		this.battlesGroup.SetActive(false);
		this.tourneyGroup.SetActive(false);
		if (tabIndex != 0)
		{
			if (tabIndex != 1)
			{
				if (tabIndex != 2)
				{
					if (tabIndex == 3)
					{
						this.battlesGroup.SetActive(true);
						this.refreshButton.gameObject.SetActive(false);
					}
				}
				else
				{
					// Tabs 2 and 3 hide the refresh button and leave the arena and tourney stat
					// displays as they were.
					this.leaderboardGroup.SetActive(true);
					this.refreshButton.gameObject.SetActive(false);
				}
			}
			else
			{
				this.tourneyGroup.SetActive(true);
				this.arenaGroupDisplay.SetActive(false);
				this.tourneyStatsDisplay.SetActive(true);
				this.refreshButton.gameObject.SetActive(true);
				// The button mode also decides whether UpdateRefreshTimeText writes the tooltip.
				this.refreshButton.mode = ButtonGoodies.modes.TOURNEY_REFRESH;
				TourneyManager.instance.ShowTourney();
			}
		}
		else
		{
			this.bountyGroup.SetActive(true);
			this.tourneyStatsDisplay.SetActive(false);
			this.arenaGroupDisplay.SetActive(true);
			this.refreshButton.gameObject.SetActive(true);
			this.refreshButton.mode = ButtonGoodies.modes.ARENA_REFRESH;
		}
		// Stored under the player's name so each local profile keeps its own tab. Start reads this
		// key.
		PlayerPrefs.SetInt(Player.instance.playerName + "_SelectedBountyTab", tabIndex);
		PlayerPrefs.Save();
	}

	public void StartMission(MissionData opponentData, SimpleButton battleButton)
	{
		this.lastMission = opponentData;
		// Reloads the active deck so the card-count check sees the current deck.
		Player.instance.LoadActiveDeck();
		if (Player.instance.deck.cards.Count >= @global.minCardsForArenaBattle)
		{
			// The no-room warning appears only while @global.chestWarningShown is false. After
			// that, or when there is room, the battle starts directly.
			if (!Player.instance.HasRoomForChest() && !@global.chestWarningShown)
			{
				GameCanvas.instance.ShowModalBlock();
				ModalBlock.instance.transform.SetAsLastSibling();
				this.noChestRoomDialog.SetActive(true);
				this.noChestRoomDialog.transform.SetAsLastSibling();
				this.noChestRoomDialog.GetComponent<PanelHideShow>().Show();
				@global.chestWarningShown = true;
			}
			else
			{
				QuickbattleManager.instance.StartMission(opponentData, GamePlayer.gameModes.ARENA);
			}
		}
		else
		{
			// The battle button is re-enabled only on this failure path, so the player can try
			// again.
			if (battleButton)
			{
				battleButton.Enable();
			}
			// A hero whose army holds 20 or more is sent to the deck screen. A smaller army is
			// told the hero must reach level 4.
			if (Player.instance.selectedHero.armySize >= 20)
			{
				NotifyPopup.instance.ShowNavigate("Not enough cards", "You must have " + @global.minCardsForArenaBattle + " cards in your deck to participate in the Arena.\nAdd cards to your army now?", "deck");
			}
			else
			{
				NotifyPopup.instance.Show("You must have 20 cards in your deck to participate in the arena. <color=white>" + Player.instance.selectedHero.displayName + "</color> must reach <color=white>level 4</color> to enter.", null, null);
			}
		}
	}

	public void OkNoChest()
	{
		ModalBlock.instance.Hide();
		this.noChestRoomDialog.GetComponent<PanelHideShow>().Hide();
		// Starts the mission that StartMission kept before showing the warning.
		QuickbattleManager.instance.StartMission(this.lastMission, GamePlayer.gameModes.ARENA);
	}

	public void CancelNoChest()
	{
		ModalBlock.instance.Hide();
		this.noChestRoomDialog.GetComponent<PanelHideShow>().Hide();
	}

	public void PlayerInfoRequested(string player)
	{
	}

	/// <summary>
	/// Builds heroName,level,elo,cardCount,bountyXP, the exact five-field layout that
	/// PlayerInfoRecieved expects.
	/// </summary>
	public string GetPlayerInfo()
	{
		string text = string.Empty;
		text = text + Player.instance.selectedHero.heroName + ",";
		text = text + Player.instance.selectedHero.level + ",";
		text = text + Player.instance.eloScore + ",";
		text = text + Player.instance.collection.cardCount + ",";
		return text + Player.instance.bountyXP;
	}

	public void PlayerInfoRecieved(string player, string playerInfo)
	{
		char[] separator = new char[]
		{
			','
		};
		// A hero name containing a comma yields more than five fields and is rejected below.
		string[] array = playerInfo.Split(separator);
		MyUtils.Log(string.Concat(new object[]
		{
			"player info recieved - ",
			playerInfo,
			" parses length = ",
			array.Length
		}), false);
		// For example, "Name,5,1400,230,900" shows hero level 5, 1000 trophies (1400 - 400) and
		// 230 cards. A field that is not an integer makes int.Parse throw.
		if (array.Length == 5)
		{
			string heroName = array[0];
			int heroLevel = int.Parse(array[1]);
			int elo = int.Parse(array[2]);
			int cardCount = int.Parse(array[3]);
			int bountyXP = int.Parse(array[4]);
			this.modalBlock.gameObject.SetActive(true);
			ModalBlock.instance.Show(false);
			this.playerDetailsDialog.gameObject.SetActive(true);
			this.playerDetailsDialog.transform.SetAsLastSibling();
			this.playerDetailsDialog.playerName = player;
			this.playerDetailsDialog.heroLevel = heroLevel;
			this.playerDetailsDialog.hero = HeroManager.instance.GetHero(heroName, false);
			this.playerDetailsDialog.trophies = elo - 400;
			this.playerDetailsDialog.collection = cardCount;
			this.playerDetailsDialog.battleRank = EloRewards.instance.GetLevel(bountyXP);
			this.playerDetailsDialog.Show();
		}
		else
		{
			MyUtils.LogError("Unable to show player info - bad data received", false);
		}
	}

	public void ShowVision(MissionData mission)
	{
		// ShowVisionDialog is named as a string in the confirmation call below, so renaming it
		// breaks that link.
		this.opponentMission = mission;
		InventoryItem item = TreasureManager.instance.GetItem("Potion of Vision");
		// A missing entry and a zero count are both treated as having no potions.
		if (item == null || (int)item.itemCount == 0)
		{
			NotifyPopup.instance.ShowNavigate("No potions!", "You do not currently have any<color=white>Potions of Vision</color>. Purchase some now?", "shop");
		}
		else
		{
			NotifyPopup.instance.ShowConfirmation("Use potion?", string.Concat(new object[]
			{
				"Use a <color=white>Potion of Vision</color> to view <color=white>",
				mission.opponentDisplayName,
				"'s</color> army? (",
				item.itemCount,
				" potions left)"
			}), base.gameObject, "ShowVisionDialog", string.Empty);
		}
	}

	private void ShowVisionDialog()
	{
		// Shows the army, consumes one potion and saves at once so the use is stored immediately.
		NotifyPopup.instance.ShowVision(this.opponentMission);
		TreasureManager.instance.ConsumeItem("Potion of Vision");
		PlayerSaveManager.instance.SaveImmediately(false);
	}
}

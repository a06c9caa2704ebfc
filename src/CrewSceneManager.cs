/*
 * Runs the crew scene: Start asks CrewManager for the current crew, and the result comes back
 * through the Success and Failure callbacks here. On success it fills the status texts, sets the
 * player's gold bonus and runs the reward check. On the first load it also reopens the tab saved
 * in PlayerPrefs under "crewtabs". A "Not in crew" failure fetches public crews instead. The
 * Select methods show one of five panels and save that tab's index, and the GetCrew*Reward methods
 * map a rank to a reward amount.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CrewSceneManager : MonoBehaviour {
	public static CrewSceneManager instance;
	
	public TextMeshProUGUI errorText;
	public CrewPanel crewPanel;
	public ViewPlayerDialog viewPlayer;
	public CrewData myCrew;
	public GameObject crewStatusPanel;
	public GameObject messagePanel;
	public GameObject rankingsPanel;
	public GameObject battlesPanel;
	public GameObject rewardsPanel;
	public TMPro.TextMeshProUGUI crewElo;
	public TMPro.TextMeshProUGUI crewShields;
	public TMPro.TextMeshProUGUI crewGoldBonus;
	public TMPro.TextMeshProUGUI crewSkulls;
	public TMPro.TextMeshProUGUI playerHonor;
	public CrewMember myMember;
	public ViewCrewDialog viewCrewDialog;
	public TabGroup tabGroup;
	private bool initialized;
	public int numCrewsToShow = 50;
	
	/// <summary>
	/// Awake replaces this with crewBattlesTestTime in debug builds.
	/// </summary>
	public int crewBattlesTime = 43200;		// 12 hours in seconds
	public int crewBattlesTestTime = 300; 	// 5 minutes in seconds
	
	public int battlesPerRefresh = 10;
	public int battleRewardGold = 100;
	public int battleXPReward = 500;

	void Awake() {
		instance = this;
		// Only the crew panel is visible until a tab is chosen or restored.
		crewStatusPanel.SetActive(false);
		crewPanel.gameObject.SetActive(true);
		messagePanel.SetActive(false);
		rankingsPanel.SetActive(false);
		battlesPanel.SetActive(false);
		rewardsPanel.SetActive(false);
		
		if (Debug.isDebugBuild) {
			crewBattlesTime = crewBattlesTestTime;
		}
	}

	void Start() {
		CrewManager.instance.GetCurrentCrew();
		// The flag is cleared after the popup so the honor notice appears once.
		if (global.giveHonorPoint) {
			NotifyPopup.instance.Show("you have earned 1 <sprite=1> for participating in a crew battle");
			global.giveHonorPoint = false;
		}
	}
	
	public void RefreshCrew() {
		MyUtils.Log("Crew scene manager refreshing...");
		// Unity's bool check on the object; member objects and the crew are destroyed before a new
		// crew is requested, and GetCurrentCrewSuccess replaces myCrew.
		if (myCrew) {
			for (int i = 0; i < myCrew.members.Count; i++) {
				Destroy (myCrew.members[i].gameObject);
			}
			Destroy(myCrew);
		}
		CrewManager.instance.GetCurrentCrew();
	}
	
	public void GetCurrentCrewSuccess(CrewData crew) {
		MyUtils.Log ("successfully loaded crew");
		myCrew = crew;
		// Null when the player's name is not among the members, which makes inCrew false.
		myMember = FindCrew(Player.instance.playerName);
		CrewPanel.instance.ShowShowCrew(crew);
		crewStatusPanel.SetActive(true);
		CalcGoldBonus();
		// The shown rating is elo minus 400, floored at 0: elo 350 shows 0, and elo 1650 shows
		// 1250.
		int c = crew.elo - 400;
		if (c < 0) {
			c = 0;
		}
		crewElo.text = c.ToString();
		crewShields.text = crew.size + "/" + crew.max_size;
		// The fraction set by CalcGoldBonus is shown as a rounded percent: 0.13 becomes "+13%".
		float goldBonus = (float)Player.instance.crewGoldBonus * 100f;
		goldBonus = Mathf.Round(goldBonus);
		crewGoldBonus.text = "+" + goldBonus + "%";
		crewSkulls.text = crew.skulls.ToString();
		playerHonor.text = Player.instance.crewHonor.ToString();
		GetComponent<LoadingPanelMonitor>().ready = true;
		// Called before the crewJoined block below; Check returns early while crewJoined is still
		// true, so a newly joined crew's past battles never trigger results.
		CrewRewardsChecker.instance.Check();
		if (battlesPanel.activeInHierarchy) {
			CrewBattles.instance.Refresh ();
		}
		if (CrewManager.instance.crewJoined) {
			MyUtils.Log ("wiping reward state for old battles");
			// Copies the crew's battle timestamps to the player and zeroes the battle, glow and
			// chest counters, so only battles after joining can reward. It then clears crewJoined
			// and saves.
			Player.instance.prevDefTimestamp = myCrew.prevDefTime;
			Player.instance.prevOffTimestamp = myCrew.prevOffTime;
			Player.instance.offTimestamp = myCrew.offTime;
			Player.instance.defTimestamp = myCrew.defTime;
			Player.instance.defBattlesRemaining = 0;
			Player.instance.offBattlesRemaining = 0;
			Player.instance.defGlowsRemaining = 0;
			Player.instance.offGlowsRemaining = 0;
			Player.instance.awardDefChest = 0;
			Player.instance.awardOffChest = 0;
			CrewManager.instance.crewJoined = false;
			PlayerSaveManager.instance.SaveImmediately();
		}

		// Tab restore runs only on the first successful load, so later refreshes keep the current
		// tab. Indices match the Select methods: 0 crew, 1 messages, 2 battles, 3 rankings, 4
		// rewards.
		if (!initialized) {
			initialized = true;
			if (PlayerPrefs.HasKey("crewtabs")) {
				int tabToShow = PlayerPrefs.GetInt("crewtabs");
				switch (tabToShow) {
				case 0 : {
					SelectCrew();
					tabGroup.SelectTab(0, false);
					break;
				}
				case 1 : {
					tabGroup.SelectTab(1, false);
					SelectMessages();
					break;
				}
				case 2 : {
					tabGroup.SelectTab(2, false);
					SelectBattles();
					break;
				}
				case 3 : {
					tabGroup.SelectTab(3, false);
					SelectRankings();
					break;
				}
				case 4 : {
					tabGroup.SelectTab(4, false);
					SelectRewards();
					break;
				}
				default : break;
				}
			}
		}


	}

	public void GetCurrentCrewFailure(string errorMessage) {
		MyUtils.Log ("crew load failure - error = " + errorMessage);
		// Exact string match; any other message is treated as an error.
		if (errorMessage == "Not in crew") {
			CrewManager.instance.GetPublicCrews(numCrewsToShow);
			Player.instance.crewGoldBonus = 0f;
			crewGoldBonus.text = "+0 %";
		} else {
			errorText.text = errorMessage;
			MyUtils.FadeText(errorText, 0.5f, 2f);
			// Marks loading as ready on errors too, so the loading panel is released.
			GetComponent<LoadingPanelMonitor>().ready = true;
		}
	}

	public CrewMember FindCrew(string member_name) {
		for (int i = 0; i < myCrew.members.Count; i++) {
			// Both names are lowercased, so the match ignores case.
			if (myCrew.members[i].member_name.ToLower() == member_name.ToLower()) {
				return myCrew.members[i];
			}
		}
		return null;
	}

	public void GetPublicCrewSuccess(List<CrewData> crews) {
		MyUtils.Log ("get public crew success!");
		CrewPanel.instance.ShowFindCrew(crews);
		GetComponent<LoadingPanelMonitor>().ready = true;
	}

	public void GetPublicCrewFailure(string error) {
		errorText.text = error;
		GetComponent<LoadingPanelMonitor>().ready = true;
	}

	public void GetPlayerInfoSuccess(MissionData player, CrewMember.privledges privledge) {
		HotkeyManager.instance.Enable();
		viewPlayer.gameObject.SetActive(true);
		viewPlayer.Show(player, privledge);
	}

	public void GetPlayerInfoFailed(string errorMessage) {
		errorText.text = errorMessage;
		MyUtils.FadeText(errorText, 0.5f, 2f);
	}

	public void ShowMember (CrewMember member) {
		MyUtils.Log ("trying to show " + member.member_name);
		CrewManager.instance.GetPlayerInfo(member.member_name);
	}
	
	public void JoinCrew(CrewData crew) {
		crewPanel.HideAll();
		// CrewManager reports back by calling the named methods on this object.
		CrewManager.instance.messageOnResult = gameObject;
		CrewManager.instance.failMessage = "JoinCrewFailed";
		CrewManager.instance.successMessage = "JoinCrewSuccess";
		CrewManager.instance.JoinCrew(crew.crew_id);
		PlayerSaveManager.instance.SaveImmediately();
	}

	public void JoinCrewFailed(string errorMessage) {
		errorText.text = errorMessage;
		MyUtils.FadeText(errorText, 0.5f, 2f);
	}
	
	public void JoinCrewSuccess() {
		// Reloads the crew so GetCurrentCrewSuccess shows the joined crew.
		CrewManager.instance.GetCurrentCrew ();
	}
	
	public void LeaveCrew() {
		crewPanel.HideAll();
		CrewManager.instance.LeaveCrew();
		// Clearing myMember makes inCrew false until a crew loads again.
		myMember = null;
		CrewManager.instance.GetPublicCrews(numCrewsToShow);
		crewStatusPanel.SetActive(false);
		if (MessagesPanel.crewInstance) {
			MessagesPanel.crewInstance.clearMessages = true;
		}
	}

	public void SelectCrew() {
		HotkeyManager.instance.Enable();
		crewPanel.gameObject.SetActive(true);
		messagePanel.SetActive(false);
		rankingsPanel.SetActive(false);
		battlesPanel.SetActive(false);
		rewardsPanel.SetActive(false);
		PlayerPrefs.SetInt("crewtabs", 0);
	}

	public void SelectMessages() {
		// The messages tab is the only one that disables hotkeys; the others enable them.
		HotkeyManager.instance.Disable();
		crewPanel.gameObject.SetActive(false);
		messagePanel.SetActive(true);
		rankingsPanel.SetActive(false);
		battlesPanel.SetActive(false);
		rewardsPanel.SetActive(false);
		PlayerPrefs.SetInt("crewtabs", 1);
		MyUtils.Log ("set player prefs crewtabs to 1");
	}
	
	public void SelectRankings() {
		HotkeyManager.instance.Enable();
		crewPanel.gameObject.SetActive(false);
		messagePanel.SetActive(false);
		rankingsPanel.SetActive(true);
		battlesPanel.SetActive(false);
		rewardsPanel.SetActive(false);
		PlayerPrefs.SetInt("crewtabs", 3);
	}

	public void SelectBattles() {
		HotkeyManager.instance.Enable();
		crewPanel.gameObject.SetActive(false);
		messagePanel.SetActive(false);
		rankingsPanel.SetActive(false);
		battlesPanel.SetActive(true);
		rewardsPanel.SetActive(false);
		PlayerPrefs.SetInt("crewtabs", 2);
	}

	public void SelectRewards() {
		HotkeyManager.instance.Enable();
		crewPanel.gameObject.SetActive(false);
		messagePanel.SetActive(false);
		rankingsPanel.SetActive(false);
		battlesPanel.SetActive(false);
		rewardsPanel.SetActive(true);
		PlayerPrefs.SetInt("crewtabs", 4);
	}

	/// <summary>
	/// True when the player was found in the loaded crew's member list.
	/// </summary>
	public bool inCrew {
		get { 
			if (myMember != null) {
				return true;
			} else {
				return false;
			}
			
		}
	}

	public void ViewCrew(string crewName) {
		// Routes the lookup result to ViewCrewSuccess or ViewCrewFailure on this object.
		CrewManager.instance.SetResultMessage(gameObject, "ViewCrewSuccess", "ViewCrewFailure");
		CrewManager.instance.GetSpecificCrew(crewName);
	}

	public void ViewCrewSuccess(CrewData crew) {
		viewCrewDialog.gameObject.SetActive(true);
		viewCrewDialog.Show(crew);
	}

	public void ViewCrewFailure(string error) {
		NotifyPopup.instance.Show ("Unable to retrieve crew information: " + error);
	}

	/// <summary>
	/// Tiers by rank: rank 1 gets 70, rank 4 gets 60, rank 12 gets 40, rank 28 gets 10, and ranks
	/// above 30 get 0.
	/// </summary>
	public int GetCrewGemReward(int rank) {
		if (rank == 1) {
			return 70;
		} else if (rank == 2) {
			return 65;
		} else if (rank <= 5) {
			return 60;
		} else if (rank <= 10) {
			return 50;
		} else if (rank <= 15) {
			return 40;
		} else if (rank <= 20) {
			return 30;
		} else if (rank <= 25) {
			return 20;
		} else if (rank <= 30) {
			return 10;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Same tiers as gems but with smaller amounts: rank 8 gets 30, and ranks above 25 get 0.
	/// </summary>
	public int GetCrewSkullReward(int rank) {
		if (rank == 1) {
			return 50;
		} else if (rank == 2) {
			return 45;
		} else if (rank <= 5) {
			return 40;
		} else if (rank <= 10) {
			return 30;
		} else if (rank <= 15) {
			return 20;
		} else if (rank <= 20) {
			return 10;
		} else if (rank <= 25) {
			return 5;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Only the top five ranks earn honor.
	/// </summary>
	public int GetCrewHonorReward(int rank) {
		if (rank == 1) {
			return 20;
		} else if (rank == 2) {
			return 15;
		} else if (rank <= 5) {
			return 10;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Uses the raw elo, not the offset value on screen, in 200-point bands from 1500: elo 1850
	/// gives 0.16, and anything below 1500 still gives 0.1.
	/// </summary>
	public void CalcGoldBonus() {
		float goldBonus = 0;
		int bonus = myCrew.elo;
		if (bonus < 1500) {
			goldBonus = 0.1f;
		} else if (bonus < 1700) {
			goldBonus = 0.13f;
		} else if (bonus < 1900) {
			goldBonus = 0.16f;
		} else if (bonus < 2100) {
			goldBonus = 0.19f;
		} else if (bonus < 2300) {
			goldBonus = 0.22f;
		} else {
			goldBonus = 0.25f;
		}
		Player.instance.crewGoldBonus = goldBonus;
	}

	public void UpdateCrewHonor() {
		playerHonor.text = Player.instance.crewHonor.ToString();
	}
}

/*
 * Finds challenges that are complete but not yet awarded, and hands out their rewards one per
 * ShowReward call. It pays gems or gold, advances the challenge's level and saves immediately. It
 * also checks HeroManager for a hero unlock and shows the unlock dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeChecker : MonoBehaviour {

	//dupe of challengeUI functionality

	private List<Challenge> currentChallenges;
	/// <summary>
	/// Queue of rewards still to show; ShowReward takes them from the front.
	/// </summary>
	private List<Challenge> completedChallenges;

	public GameObject rewardDialog;
	public TMPro.TextMeshProUGUI rewardDescription;
	public ChallengeComplete challengeComplete;
	public HeroUnlockedDialog heroUnlockedDialog;

	public static ChallengeChecker instance;

	private HeroData heroToUnlock;

	void Awake () {
		instance = this;
	}

	public bool RewardAvailable(){
		//make sure challenges are ready
		if (currentChallenges == null){
			// The scan runs lazily; CheckChallenges clears currentChallenges to force a fresh one.
			InspectChallenges();
		}
		return completedChallenges.Count > 0;
	}

	private void InspectChallenges(){
		MyUtils.Log("inspecting challenges", false);
		currentChallenges = ChallengeManager.instance.allChallenges;
		completedChallenges = new List<Challenge>();
		for (int i = 0; i < currentChallenges.Count; i++){
			if (currentChallenges[i].challengeComplete && !currentChallenges[i].challengeAwarded){
				completedChallenges.Add(currentChallenges[i]);
				// A challenge that finished its last step is also marked allCompleted.
				if (currentChallenges[i].finishedLastStep){
					currentChallenges[i].allCompleted = true;
				}
			}
		}
		MyUtils.Log("completed challenges count = " + completedChallenges.Count, false);
	}

	public void CheckChallenges(){
		MyUtils.Log("Challenge checker checking challenges", false);
		currentChallenges = null;
		bool rewardAvailable = RewardAvailable();
		MyUtils.Log("reward available = " + rewardAvailable, false);
		if (rewardAvailable){
			StartCoroutine(ShowReward(0f));
		}
	}

	public bool CheckHeroUnlocked(){
		// A non-null result is unlocked at once and shown in the dialog; UnlockHero relies on
		// heroToUnlock being set here.
		heroToUnlock = HeroManager.instance.CheckCrownsUnlocks();
		if (heroToUnlock != null){
			UnlockHero();
			return true;
		}
		return false;
	}

	public void UnlockHero(){
		HeroManager.instance.UnlockHero(heroToUnlock);
		heroUnlockedDialog.gameObject.SetActive(true);
		heroUnlockedDialog.unlockedHero = heroToUnlock;
		heroUnlockedDialog.Show();
	}

	public IEnumerator ShowReward(float delay){
		yield return new WaitForSeconds(delay);
		MyUtils.Log("Quest reward checker showing reward dialog", false);
		// Called only after RewardAvailable found at least one entry, so the list is not empty
		// here.
		Challenge challenge = completedChallenges[0];
		if (challenge){
			completedChallenges.Remove(challenge);
			rewardDialog.SetActive(true);
			rewardDialog.transform.SetAsLastSibling();
			rewardDialog.GetComponent<PanelHideShow>().ShowAll();
			// currentLevel counts the tier just reached, so it must be at least 1; special
			// challenges show only their prefix.
			string desc = challenge.missionPrefix + " " + challenge.rewardLevels[challenge.currentLevel - 1] + " " + challenge.missionPostfix;
			if (challenge.challengeType == Challenge.challengeTypes.SPECIAL){
				desc = challenge.missionPrefix;
			}
			challengeComplete.description = desc;
			// The reward is read for the tier just reached before AdvanceLevel moves the challenge
			// on.
			int reward = challenge.GetReward((challenge.currentLevel - 1));
			challengeComplete.reward = reward;
			if (challenge.rewardType == Challenge.rewardTypes.GEMS){
				challengeComplete.rewardType = ChallengeComplete.rewardTypes.GEMS;
				Player.instance.gems += reward;
				Player.instance.totalGemsEarned += reward;
			}
			else{
				challengeComplete.rewardType = ChallengeComplete.rewardTypes.GOLD;
				Player.instance.gold += reward;
			}
			challengeComplete.title = "Challenge Complete!";
			challenge.AdvanceLevel();
			challengeComplete.StartAnim();
			PlayerSaveManager.instance.SaveImmediately();
		}
	}
}

/*
 * Shows each challenge from ChallengeManager in its own UI group, with mission text, reward and a
 * progress slider, fading the groups in one after another. CheckCompleted collects challenges that
 * are complete but not yet awarded, marks them awarded and pays them one reward dialog at a time,
 * with RewardDialogClosed moving on to the next. Loading scene 1 triggers this check after a
 * one-second wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ChallengeUI : MonoBehaviour {

	/// <summary>
	/// These arrays are indexed by the challenge's position in ChallengeManager.allChallenges and
	/// must be at least that long.
	/// </summary>
	public GameObject[] challengeGroups;
	public TMPro.TextMeshProUGUI[] missionTexts;
	public UnityEngine.UI.Slider[] progressSliders;

	public GameObject[] completeBlockers;

	public GameObject rewardDialog;
	public TMPro.TextMeshProUGUI rewardDescription;
	public ChallengeComplete rewardCounter;
	public GameObject modalBlock;

	private List<Challenge> currentChallenges;
	private List<Challenge> completedChallenges;

	public float showQuestDelay = 0.5f;

	void Start () {
		
		//hide ui first
		for (int i = 0; i < challengeGroups.Length; i++){
			challengeGroups[i].SetActive(false);
		}

		StartCoroutine(ShowQuests(showQuestDelay));
	}

	IEnumerator ShowQuests(float delay){
		yield return new WaitForSeconds(delay);

		currentChallenges = ChallengeManager.instance.allChallenges;

		if (currentChallenges != null){
			for (int i = 0; i < currentChallenges.Count; i++){
				// Example: with showQuestDelay 0.5 the groups appear at 0, 0.5 and 1.0 seconds
				// after ShowQuests starts.
				StartCoroutine(ShowQuest(i * showQuestDelay, i));
			}
		}
	}

	IEnumerator ShowQuest(float delay, int challengeID){
		yield return new WaitForSeconds(delay);

		challengeGroups[challengeID].SetActive(true);

		//scale in - canvasgroup alpha
		CanvasGroup cg = challengeGroups[challengeID].GetComponent<CanvasGroup>();
		// Alpha starts at zero so the group fades in rather than popping.
		cg.alpha = 0f;
		cg.DOFade(1f, 0.5f);

		Challenge whichChallenge = currentChallenges[challengeID];
		// A finished challenge keeps showing its last target, as in QuestItem.
		int level = whichChallenge.currentLevel;
		if (level >= whichChallenge.rewardLevels.Length)
			level = whichChallenge.rewardLevels.Length - 1;

		missionTexts[challengeID].text = whichChallenge.missionPrefix + " "
			+ whichChallenge.rewardLevels[level] + " "
			+ whichChallenge.missionPostfix
			+ "\nReward: <color=#F4B81DFF>" + currentChallenges[challengeID].reward + " </color><sprite=0>";

		progressSliders[challengeID].maxValue = whichChallenge.rewardLevels[level];
		progressSliders[challengeID].value = whichChallenge.stepsCompleted;

		TMPro.TextMeshProUGUI pText = progressSliders[challengeID].GetComponentInChildren<TMPro.TextMeshProUGUI>();
		pText.text = "" + whichChallenge.stepsCompleted + "/" + whichChallenge.rewardLevels[level];

		//check completed
		if (whichChallenge.challengeComplete){
			completeBlockers[challengeID].SetActive(true);
			progressSliders[challengeID].gameObject.SetActive(false);
		}
		else{
			completeBlockers[challengeID].SetActive(false);
			progressSliders[challengeID].gameObject.SetActive(true);
		}




	}

	//should be called when prepare panels shown
	public void CheckCompleted(){
		// currentChallenges must already be set by ShowQuests. Challenges are marked awarded here,
		// before their dialogs are shown.
		completedChallenges = new List<Challenge>();
		for (int i = 0; i < currentChallenges.Count; i++){
			if (currentChallenges[i].challengeComplete && !currentChallenges[i].challengeAwarded){
				completedChallenges.Add(currentChallenges[i]);
				currentChallenges[i].challengeAwarded = true;
			}
		}
		MyUtils.Log("Daily challenge ui checking completed... completed count = " + completedChallenges.Count, false);
		if (completedChallenges.Count > 0){
			ShowReward();
		}
	}

	private void ShowReward(){
		Challenge challenge = completedChallenges[0];
		completedChallenges.Remove(challenge);
		modalBlock.SetActive(true);
		modalBlock.transform.SetAsLastSibling();
		rewardDialog.SetActive(true);
		rewardDialog.transform.SetAsLastSibling();
		rewardDialog.GetComponent<PanelHideShow>().Show();
		// currentLevel already counts the tier just reached, so that tier is currentLevel - 1, as in
		// ChallengeChecker.
		rewardDescription.text = challenge.missionPrefix + " " + challenge.rewardLevels[challenge.currentLevel - 1] + " " + challenge.missionPostfix;
		// The reward comes from the challenge's reward value, while ChallengeChecker uses
		// GetReward for the tier.
		rewardCounter.reward = challenge.reward;
		if (challenge.rewardType == Challenge.rewardTypes.GEMS){
			rewardCounter.rewardType = ChallengeComplete.rewardTypes.GEMS;
			Player.instance.gems += challenge.reward;
			Player.instance.totalGemsEarned += challenge.reward;
		}
		else{
			rewardCounter.rewardType = ChallengeComplete.rewardTypes.GOLD;
			Player.instance.gold += challenge.reward;
		}
		rewardCounter.StartAnim();
	}

	public void RewardDialogClosed(){
		// Each close shows the next queued reward; the dialog and modal block hide only when the
		// queue is empty.
		if (completedChallenges.Count > 0){
			ShowReward();
		}
		else{
			modalBlock.SetActive(false);
			rewardDialog.GetComponent<PanelHideShow>().Hide();
		}
	}

	//make sure challenges are checked when at main menu
	public void OnLevelWasLoaded(int level){
		if (level == 1){
			StartCoroutine(StartCheck());
		}
	}

	IEnumerator StartCheck(){
		// The one-second wait runs before CheckCompleted reads the challenge list.
		yield return new WaitForSeconds(1f);
		CheckCompleted();
	}

}

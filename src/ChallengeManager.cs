/*
 * Loads every challenge prefab from the Resources folder "Challenges" as a live copy under this
 * object. It forwards game events such as a win or gold gained to all of them, and applies saved
 * or incremental step counts by challenge name. Setup reports completion to Persistent as a load
 * step.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeManager : MonoBehaviour {

	public static ChallengeManager instance;

	public List<Challenge> allChallenges;

	void Awake () {
		instance = this;
	}

	public void Setup(){
		MyUtils.Log("*** Loading Challenges", false);
		allChallenges = new List<Challenge>();
		//load 
		Object[] tempChallenges = Resources.LoadAll("Challenges");
		foreach (Object tc in tempChallenges){
			// Every asset in the folder must be a GameObject, or this cast throws.
			GameObject gob = (GameObject)tc;
			if (gob){
				Challenge original = gob.GetComponent<Challenge>();
				if (original){
					
					// Runtime progress lives on these instantiated copies rather than the prefab
					// assets.
					Challenge newChal = Instantiate(original);
					newChal.transform.SetParent(transform);
					allChallenges.Add(newChal);
				}
			}
		}
		Persistent.instance.LoadStepFinished();
	}

	public void GameWon(){
		for (int i = 0; i < allChallenges.Count; i++){
			allChallenges[i].CheckGameWon();
		}
	}

	public void GainedGold(int howmuch){
		for (int i = 0; i < allChallenges.Count; i++){
			allChallenges[i].CheckGoldGained(howmuch);
		}
	}

	//used on game start to collect actual data from save
	public void SetSteps(string challengeName, int stepsCompleted){
		// Only the first challenge with a matching name is updated; an unknown name changes
		// nothing.
		for (int i = 0; i < allChallenges.Count; i++){
			if (allChallenges[i].challengeName == challengeName){
				allChallenges[i].stepsCompleted = stepsCompleted;
				break;
			}
		}
	}

	public void AdvanceStep(string challengeName){
		for (int i = 0; i < allChallenges.Count; i++){
			if (allChallenges[i].challengeName == challengeName){
				allChallenges[i].AdvanceStep(1);
				MyUtils.Log("*** challenge " + challengeName + " advancing 1 step ", false);
				break;
			}
		}
	}
}

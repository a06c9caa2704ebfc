/*
 * Shows the results of the crew's last offense battle and then its last defense battle, but only
 * those the player has not yet seen. It grants a chest for an offense result of 1 or a defense
 * result of 0 when the player's matching award flag is 1. Each step runs in a delayed coroutine
 * driven by the shared state field. When a results panel or chest dialog opens, the chain stops
 * until BattleResultsClosed or AwardChestClosed restarts it. Steps with nothing to show go on at
 * once, and the END step saves the player when a chest was awarded.
 */
using UnityEngine;
using System.Collections;

public class CrewRewardsChecker : MonoBehaviour {
	public static CrewRewardsChecker instance;
	public CrewBattleResults battleResults;
	public OpenChestPopup chestDialog;
	private CrewData myCrew;
	
	/// <summary>
	/// Seconds to wait before the first step after Check; nextCheckDelay is the pause after a
	/// dialog closes.
	/// </summary>
	private float initialCheckDelay = 1f;
	private float nextCheckDelay = 0.3f;
	private enum states {
		CHECK_OFF_BATTLE,
		AWARD_OFF_CHEST,
		CHECK_DEF_BATTLE,
		AWARD_DEF_CHEST,
		END
	}
	private states state;
	/// <summary>
	/// Set by AwardChest and read in the defense and END steps to force a save.
	/// </summary>
	private bool chestAwarded;

	void Awake() {
		instance = this;
	}

	public void Check() {
		// Skipped when crewJoined is set, because GetCurrentCrewSuccess then copies the crew's
		// timestamps to the player, so battles from before joining are never shown.
		if (!CrewManager.instance.crewJoined) {
			MyUtils.Log ("checking for crew battle rewards");
			myCrew = CrewSceneManager.instance.myCrew;
			state = states.CHECK_OFF_BATTLE;
			// Stops any chain already running so that a repeated Check cannot run two chains that
			// both advance the shared state.
			StopAllCoroutines();
			StartCoroutine(CheckNext(initialCheckDelay));
		}
	}

	private IEnumerator CheckNext(float delay) {
		yield return new WaitForSeconds(delay);
		bool saveImmediately = false;
		switch (state) {
			case states.CHECK_OFF_BATTLE:
				// A stored timestamp that differs from the crew's means a battle result the player
				// has not seen.
				if (Player.instance.prevOffTimestamp != myCrew.prevOffTime) {
					battleResults.gameObject.SetActive(true);
					battleResults.Show(myCrew, true);
					Player.instance.offGlowsRemaining = 3;
					// On the chest path the timestamp is recorded only in AWARD_OFF_CHEST, after
					// the results dialog closes and the chest is given.
					if (myCrew.prevOffResult == 1 && Player.instance.awardOffChest == 1) {
						state = states.AWARD_OFF_CHEST;
					} else {
						Player.instance.prevOffTimestamp = myCrew.prevOffTime;
						state = states.CHECK_DEF_BATTLE;
					}
					saveImmediately = true;
				} else {
					state = states.CHECK_DEF_BATTLE;
					// Nothing to show, so the next step starts with no delay; otherwise the chain
					// waits for a close callback.
					StartCoroutine(CheckNext(0f));
				}
				break;
			case states.AWARD_OFF_CHEST:
				AwardChest();
				Player.instance.prevOffTimestamp = myCrew.prevOffTime;
				state = states.CHECK_DEF_BATTLE;
				break;
			case states.CHECK_DEF_BATTLE:
				if (Player.instance.prevDefTimestamp != myCrew.prevDefTime) {
					battleResults.gameObject.SetActive(true);
					battleResults.Show(myCrew, false);
					Player.instance.defGlowsRemaining = 3;
					// Defense chests use result 0, while offense chests use result 1.
					if (myCrew.prevDefResult == 0 && Player.instance.awardDefChest == 1) {
						state = states.AWARD_DEF_CHEST;
					} else {
						Player.instance.prevDefTimestamp = myCrew.prevDefTime;
						state = states.END;
					}
					saveImmediately = true;
				} else {
					state = states.END;
					if (chestAwarded) {
						saveImmediately = true;
					}
					StartCoroutine(CheckNext(0f));
				}
				break;
			case states.AWARD_DEF_CHEST:
				AwardChest();
				Player.instance.prevDefTimestamp = myCrew.prevDefTime;
				state = states.END;
				break;
			case states.END:
				if (chestAwarded) {
					saveImmediately = true;
				}
				if (saveImmediately) {
					PlayerSaveManager.instance.SaveImmediately();
				}
				break;
		}
	}

	public void BattleResultsClosed() {
		MyUtils.Log ("battle results closed");
		StartCoroutine(CheckNext(nextCheckDelay));
	}

	private void AwardChest() {
		MyUtils.Log ("awarding chest...");
		chestAwarded = true;
		chestDialog.gameObject.SetActive(true);
		chestDialog.GetComponent<PanelHideShow>().Show();
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		chestDialog.transform.SetAsLastSibling();
		// Seeds Unity's random generator from the stored chest seed before the dialog rolls its
		// contents, then stores a fresh seed for the next chest.
		Random.seed = Player.instance.arenaChestSeed;
		chestDialog.Show(null);
		Player.instance.arenaChestSeed = MyUtils.GetSeed();
	}

	public void AwardChestClosed() {
		MyUtils.Log ("award chest closed...");
		StartCoroutine(CheckNext(nextCheckDelay));
	}
}

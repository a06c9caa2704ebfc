/*
 * Decides on entry whether a daily bonus is due from the hours since lastDailyBonusTime. A gap of
 * 23 to 49 hours advances the streak day, and 49 hours or more resets it to day 0. Either way,
 * that day's type and amount are read from the parallel dayTypes and dayRewards arrays and shown
 * in the dialog. RewardComplete stamps the current time and saves.
 */
using UnityEngine;

public class DailyBonusManager : MonoBehaviour {
	public static DailyBonusManager instance;
	/// <summary>
	/// Static, so the welcome check happens at most once per run across scene loads.
	/// </summary>
	public static bool firstStart;
	public DailyBonusDialog bonusDialog;
	public DailyBonusDialog.rewardTypes[] dayTypes;
	public int[] dayRewards;
	
	void Awake() {
		instance = this;
	}

	public void ShowDailyBonus(bool showFirstStart) {
		instance = this;
		bool showedBonus = false;
		System.TimeSpan elapsed = SystemTime.DeltaSpan(Player.instance.lastDailyBonusTime);
		// A gap of 30 hours advances the day, 60 hours resets it, and 10 hours shows no bonus.
		if (elapsed.TotalHours > 23 && elapsed.TotalHours < 49) {
			Player.instance.dailyBonusDays++;
			// The day wraps from 7 back to 0, so dayTypes and dayRewards are indexed 0 to 7.
			if (Player.instance.dailyBonusDays > 7) {
				Player.instance.dailyBonusDays = 0;
			}
			ShowReward();
			showedBonus = true;
		} else if (elapsed.TotalHours >= 49) {
			Player.instance.dailyBonusDays = 0;
			ShowReward();
			showedBonus = true;
		}
		if (showFirstStart && !firstStart) {
			firstStart = true;
			if (!showedBonus) {
				System.TimeSpan limit = new System.TimeSpan(23, 0, 0);
				System.TimeSpan remaining = limit - elapsed;
				// Time left until the 23-hour mark: after 5 hours elapsed, 18 hours remain, which
				// is below 20, so the welcome popup shows.
				if (remaining.Hours < 20) {
					NotifyPopup.instance.Show ("<color=green>Welcome to Storm Wars!</color>\n\nYou have <color=white>" + remaining.Hours + " hours </color>and<color=white> " + remaining.Minutes + " minutes </color>until your next daily login bonus.");
				}
				// With no bonus dialog open, the home scene is told the bonus step is done, since
				// otherwise the dialog's Close does this.
				HomeSceneManager.instance.DailyBonusComplete();
			}
		}
	}
	
	/// <summary>
	/// Advances the streak and shows its reward without checking elapsed time.
	/// </summary>
	public void TestNext() {
		Player.instance.dailyBonusDays++;
		if (Player.instance.dailyBonusDays > 7) {
			Player.instance.dailyBonusDays = 0;
		}
		ShowReward();
	}

	public void ShowReward() {
		int whichDay = Player.instance.dailyBonusDays;
		bonusDialog.gameObject.SetActive(true);
		bonusDialog.Show(whichDay, dayTypes[whichDay], dayRewards[whichDay]);
	}
	
	public void RewardComplete() {
		// Restarts the 23-hour wait from now.
		Player.instance.lastDailyBonusTime = SystemTime.Now;
		PlayerSaveManager.instance.SaveImmediately();
	}
}

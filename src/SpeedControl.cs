/*
 * Controls battle playback speed. speed indexes timeScales to set Time.timeScale, and is saved to
 * PlayerPrefs under "BattleSpeed" and restored in Awake. Pause and Resume stop and restart the
 * GamePlayer. A manual flag keeps a pause made from the pause button in place until the resume
 * button is used. While paused, a coroutine blinks the pause icon. Every public method does
 * nothing once the battle has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SpeedControl : MonoBehaviour {

	public static SpeedControl instance;

	/// <summary>
	/// Faster uses only this array's length, so speed stays within 0 to speeds.Length - 1 and
	/// indexes timeScales.
	/// </summary>
	public float[] speeds;
	public float[] timeScales;	//time scale
	public int speed = 0;
	public int startingSpeed = 0;

	public TextMeshProUGUI speedText;

	public GameObject pauseButton;
	public GameObject resumeButton;
	public GameObject pauseIcon;

	public float baseTimePerRound = 0.5f;

	public bool paused = false;
	bool pauseFlash = false;

	public float flashSpeed;

	bool manualPause = false;

	void Awake() {
		instance = this;

		if (PlayerPrefs.HasKey("BattleSpeed")) {
			speed = PlayerPrefs.GetInt("BattleSpeed");
		}
		else {
			speed = startingSpeed;
		}

		// Shown one-based: index 0 reads "speed 1x". Awake leaves timeScale at 1; the saved speed
		// takes effect on Resume or UpdateSpeed.
		speedText.text = "speed " + (speed + 1) + "x";

		GamePlayer.instance.SetSpeed(baseTimePerRound);
		Time.timeScale = 1f;
	}

	public void Slower() {
		if (GamePlayer.instance.battleEnded) {
			return;
		}
		speed--;
		if (speed < 0) {
			speed = 0;
		}
		UpdateSpeed();
	}

	public void Faster() {
		if (GamePlayer.instance.battleEnded) {
			return;
		}
		speed++;
		if (speed == speeds.Length) {
			speed--;
		}
		UpdateSpeed();
	}

	public void PauseButton() {
		if (GamePlayer.instance.battleEnded) {
			return;
		}
		Pause(true);
	}

	public void ResumeButton() {
		if (GamePlayer.instance.battleEnded) {
			return;
		}
		Resume(true);
	}

	public void Pause(bool manual = false) {
		if (GamePlayer.instance.battleEnded) {
			return;
		}

		MyUtils.Log("Pausing - manual = " + manual);
		if (!paused) {
			manualPause = manual;
			GamePlayer.instance.PauseGame();
			// timeScale is set to 1 while paused, so the flash coroutine's scaled waits keep
			// running at normal speed.
			Time.timeScale = 1f;
			paused = true;
			speedText.text = "<color=yellow>paused</color>";
			pauseButton.SetActive(false);
			resumeButton.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(FlashPause());
		}
	}

	public void Resume(bool manual) {
		if (GamePlayer.instance.battleEnded) {
			return;
		}

		MyUtils.Log("Resuming - manual = " + manual);
		// Example: after a manual pause, Resume(false) does nothing and Resume(true) resumes.
		// After an automatic pause, either call resumes.
		if (!manualPause || (manualPause && manual == true)) {
			// Before the battle starts, normal speed is used regardless of the chosen speed.
			if (!GamePlayer.instance.battleStarted) {
				Time.timeScale = 1f;
			}
			else {
				Time.timeScale = timeScales[speed];
			}
			// The time scale is applied even when not paused; the GamePlayer and buttons change
			// only on a real resume.
			if (paused) {
				GamePlayer.instance.ResumeGame();
				speedText.text = "speed " + (speed + 1) + "x";
				resumeButton.SetActive(false);
				pauseButton.SetActive(true);
			}
			paused = false;
		}
	}

	public void UpdateSpeed() {
		if (GamePlayer.instance.battleEnded) {
			return;
		}
		speedText.text = "speed " + (speed + 1) + "x";
		Time.timeScale = timeScales[speed];
		// Saved immediately on every speed change.
		PlayerPrefs.SetInt("BattleSpeed", speed);
		PlayerPrefs.Save();
	}

	IEnumerator FlashPause() {
		yield return new WaitForSeconds(flashSpeed);
		// Toggles the icon every flashSpeed seconds. After a resume, the last tick leaves the icon
		// visible.
		pauseFlash = !pauseFlash;
		pauseIcon.SetActive(pauseFlash);

		if (paused) {
			StartCoroutine(FlashPause());
		}
		else {
			pauseIcon.SetActive(true);
		}
	}

}

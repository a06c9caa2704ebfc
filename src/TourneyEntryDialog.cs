/*
 * Shows the first tourney of a supplied list with its title, description, player count, prize pool
 * and countdown, and lets the player pay gems to enter it. Show fills the text and restarts two
 * coroutines: TimeTick refreshes the countdown and signup button every quarter second, and
 * RefreshPage asks TourneyManager for new info once after pageRefreshTime. Entry runs through
 * EnterTourneyButton, a confirmation popup, then EnterTourneyYes, which charges gems, resets
 * tourney state, saves, and opens the draft picker or joins directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ExitGames.Client.Photon.Chat;

public class TourneyEntryDialog : MonoBehaviour {

	public TextMeshProUGUI tourneyTitle;
	public TextMeshProUGUI tourneyDescription;
	public TextMeshProUGUI prizePoolText;
	public TextMeshProUGUI tourneyTimeText;
	public SimpleButton signupButton;
	public TextMeshProUGUI tourneyClosedText;
	public float pageRefreshTime = 20f;
	public TextMeshProUGUI playersInTourneyText;

	private List<TourneyData> tournies;
	public TourneyScheduleDialog scheduleDialog;
	public TourneyPayoutsDialog payoutDialog;
	public GameObject payoutEquipmentDialog;
	public DraftPickerDialog draftPicker;
	/// <summary>
	/// Signup closes when fewer than this many seconds remain before the tourney ends; 900 s is 15
	/// minutes.
	/// </summary>
	public int minSignupSecsLeft = 900;

	public void Show(List<TourneyData> theseTournies, int prizePool)
	{
		gameObject.SetActive(true);
		tournies = theseTournies;
		// Only the first entry is displayed, so the list must hold at least one tourney.
		tourneyTitle.text = "current tourney: <color=green>" + tournies[0].title + "</color>";
		tournies[0].Configure();
		if(TourneyManager.instance.numPlayers == 1)
		{
			playersInTourneyText.text = TourneyManager.instance.numPlayers + " player in tourney";
		}
		else
		{
			playersInTourneyText.text = TourneyManager.instance.numPlayers + " players in tourney";
		}
		tourneyDescription.text = tournies[0].description;
		if(TourneyManager.instance.tourneyMode == TourneyManager.tourneyModes.BALANCE)
		{
			// Prize pool text is set only in BALANCE mode; in other modes it keeps whatever it
			// showed before.
			prizePoolText.text = "prize pool: <color=white>" + prizePool + "<sprite=4>";
		}
		signupButton.Enable();
		// Stays hidden until TimeTick decides whether signup is still open.
		signupButton.gameObject.SetActive(false);
		// Clears the coroutines that OnEnable started when SetActive above activated the object,
		// so only one TimeTick and one RefreshPage run.
		StopAllCoroutines();
		StartCoroutine(TimeTick());
		StartCoroutine(RefreshPage());
	}
	private IEnumerator TimeTick()
	{
		if(tournies != null && tournies[0] != null)
		{
			if(Player.instance.inTourneyID == tournies[0].ID)
			{
				signupButton.Disable();
			}
			else
			{
				signupButton.Enable();
			}
			// Negative once the end time has passed; for example 1 h 5 min left shows "1 hrs, 5
			// mins" and 42 min 10 s left shows "42 mins, 10 secs".
			System.TimeSpan timeLeft = SystemTime.TimeTo(tournies[0].tourneyEndTime);
			if(timeLeft.TotalSeconds < 0)
			{
				tourneyTimeText.text = "<color=red>tourney has ended.</color>";
			}
			else if(timeLeft.TotalHours >= 1)
			{
				tourneyTimeText.text = "ends in <color=white>" + (int)timeLeft.TotalHours + " hrs, " + timeLeft.Minutes + " mins</color>";
			}
			else
			{
				tourneyTimeText.text = "ends in <color=white>" + timeLeft.Minutes + " mins, " + timeLeft.Seconds + " secs </color>";
			}
			// Debug and test builds keep signup open regardless of the remaining time.
			if(timeLeft.TotalSeconds < minSignupSecsLeft && !(Debug.isDebugBuild || global.testBuild))
			{
				tourneyClosedText.gameObject.SetActive(true);
				signupButton.gameObject.SetActive(false);
			}
			else
			{
				tourneyClosedText.gameObject.SetActive(false);
				signupButton.gameObject.SetActive(true);
			}
		}
		else
		{
			tourneyTimeText.text = string.Empty;
			signupButton.gameObject.SetActive(false);
		}
		yield return new WaitForSeconds(0.25f);
		// Starts a fresh copy of itself instead of looping, so ticking continues until
		// StopAllCoroutines runs.
		StartCoroutine(TimeTick());
	}
	private IEnumerator RefreshPage()
	{
		yield return new WaitForSeconds(pageRefreshTime);
		TourneyManager.instance.GetTourneyInfo();
	}
	void OnDisable()
	{
		StopAllCoroutines();
	}
	void OnEnable()
	{
		StopAllCoroutines();
		StartCoroutine(TimeTick());
		StartCoroutine(RefreshPage());
	}
	public void ShowPayoutsButton()
	{
		if(TourneyManager.instance.tourneyMode == TourneyManager.tourneyModes.BALANCE)
		{
			payoutDialog.gameObject.SetActive(true);
			payoutDialog.Show();
		}
		else
		{
			payoutEquipmentDialog.SetActive(true);
			payoutEquipmentDialog.GetComponent<PanelHideShow>().ShowAll();
		}
	}
	public void ShowScheduleButton()
	{
		scheduleDialog.gameObject.SetActive(true);
		scheduleDialog.Show(tournies);
	}
	public void EnterTourneyButton()
	{
		// Draft tourneys skip army validation; their deck is picked after entry through the draft
		// picker.
		if(tournies[0].ValidateArmy() || tournies[0].draft)
		{
			if(Player.instance.gems >= (int)TourneyManager.instance.entryCost)
			{
				// When confirmed, the popup calls EnterTourneyYes on this object by name.
				NotifyPopup.instance.ShowConfirmation("Enter tourney?", "Pay " + TourneyManager.instance.entryCost + " <sprite=4> to enter this tourney?", gameObject, "EnterTourneyYes");
			}
			else
			{
				NotifyPopup.instance.ShowNavigate("Need Gems!", "You do not have enough <sprite=4> to enter the tourney. Get more <sprite=4> now?", "getGems");
			}
		}
	}
	public void EnterTourneyYes()
	{
		StopAllCoroutines();
		Player.instance.gems -= (int)TourneyManager.instance.entryCost;
		Player.instance.inTourneyID = tournies[0].ID;
		Player.instance.tourneyBattlesLeft = TourneyManager.instance.battlesPerTourney;
		TourneyManager.instance.ClearWasChallenged();
		ServerManager.instance.SetTourneyBuild(null);
		if(TourneyOpponentsPanel.instance)
		{
			TourneyOpponentsPanel.instance.Clear();
		}
		PlayerPrefs.DeleteKey(Player.instance.playerName + "_TourneyTime");
		if(Player.instance.draftDeck != null)
		{
			Player.instance.draftDeck.Clear();
		}
		// Saved before the draft picker opens or the join request is sent.
		PlayerSaveManager.instance.SaveImmediately();
		if(tournies[0].draft)
		{
			draftPicker.Show(tournies[0],false);
		}
		else
		{
			TourneyManager.instance.JoinTourney();
		}
	}
}

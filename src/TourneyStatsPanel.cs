/*
 * Shows the running tourney's countdown, the player's tourney score and their remaining battles,
 * refreshing every quarter second while enabled. TimeTick reads TourneyManager and Player on each
 * pass, then waits and starts a fresh copy of itself, so the refresh is a chain of coroutines
 * rather than a loop. OnDisable's StopAllCoroutines ends the chain and OnEnable restarts it. The
 * two buttons activate and open the payout and schedule dialogs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TourneyStatsPanel : MonoBehaviour
{
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI prizeText;
    public TourneyScheduleDialog scheduleDialog;
    public TourneyPayoutsDialog payoutDialog;
    public GameObject eqPayoutDialog;

    void Start()
    {
        timeText.text = string.Empty;
        scoreText.text = "score:";
        prizeText.text = "prize pool:";
        StartCoroutine(TimeTick());
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(TimeTick());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
    
    IEnumerator TimeTick()
    {
        // Until a tourney is loaded the labels keep their previous text, but the chain still
        // reschedules itself.
        if(TourneyManager.instance && TourneyManager.instance.tourneyLoaded)
        {
            System.TimeSpan timeLeft = TourneyManager.instance.GetTimeLeft();

            if(timeLeft.TotalSeconds <= 0)
            {
                timeText.text = "<color=white>tourney is over.</color>";
            }
            else if(timeLeft.TotalSeconds > 3600)
            {
                // Over an hour shows whole hours plus the minutes part, so 5400 s gives 1 hrs, 30
                // mins; 125 s falls to the next branch as 2 mins, 5 secs.
                timeText.text = "<color=white>" + (int)timeLeft.TotalHours + " hrs, " + timeLeft.Minutes + " mins";
            }
            else if(timeLeft.TotalSeconds > 60)
            {
                timeText.text = "<color=white>" + timeLeft.Minutes + " mins, " + timeLeft.Seconds + " secs";
            }
            else
            {
                 timeText.text = "<color=white>" + timeLeft.Seconds + " seconds";
            }


            // Score is tourney Elo above a 400 baseline, clamped at zero: 430 shows 30 and 350
            // shows 0.
            int tourneyScore = (int)Player.instance.tourneyElo - 400;
            if(tourneyScore < 0)
                tourneyScore = 0;

            scoreText.text = "wins: <color=white>" + tourneyScore + "</color>";

            prizeText.text = "battles left:<color=white> " + Player.instance.tourneyBattlesLeft + " </color>";
        }

        yield return new WaitForSeconds(0.25f);
        StartCoroutine(TimeTick());
    }

    public void ShowPayoutsButton()
    {
        eqPayoutDialog.gameObject.SetActive(true);
        eqPayoutDialog.GetComponent<PanelHideShow>().ShowAll();
    }

    public void ShowScheduleButton()
    {
        scheduleDialog.gameObject.SetActive(true);
        scheduleDialog.Show(TourneyManager.instance.currentTournies);
    }
    
}

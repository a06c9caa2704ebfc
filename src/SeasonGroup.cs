/*
 * Shows a countdown that updates once a second for the arena or crew season, depending on mode,
 * and opens a reward panel from its info button. UpdateTimeText waits, updates the text, then
 * starts another copy of itself, so the countdown runs as a chain of coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SeasonGroup : MonoBehaviour
{
	public enum modes {ARENA, CREW};
	public modes mode;
	public TextMeshProUGUI timeText;
	float countdown;
	public PanelHideShow rewardPanel;
	public GameObject seasonArenaLock;

	void OnEnable ()
	{
		// Stopping the old coroutines first keeps re-enabling from running two chains at once.
		StopAllCoroutines();
		StartCoroutine( UpdateTimeText(0f) );
	}

	public IEnumerator UpdateTimeText (float delay)
	{
		yield return new WaitForSeconds(delay);
		switch(mode)
		{
			case modes.ARENA:
				if(QuickbattleManager.instance.seasonActive)
				{
					System.TimeSpan remaining = QuickbattleManager.instance.seasonEndsTime.Subtract(SystemTime.Now);
					string ttext = MyUtils.ParseTimeShort(remaining);
					timeText.text = "ends:<color=green>" + ttext + "</color>";

					// When the arena season has ended, the chain stops and the lock is shown. With
					// no active season it shows TBD and also stops. The crew branch never stops.
					if(remaining.TotalSeconds <= 0d)
					{
						seasonArenaLock.gameObject.SetActive(true);
					} else
					{
						StartCoroutine( UpdateTimeText(1.0f) );
					}
				}else
				{
					timeText.text = "<color=red>TBD</color>";
				}
				break;

			case modes.CREW:
				System.TimeSpan left = SystemTime.TimeTo(CrewManager.instance.crewSeasonEnd);
				string timeString = MyUtils.ParseTimeShort(left);
				timeText.text = "crew battles season\n ends in: <color=green>"+timeString+"</color>";
				StartCoroutine( UpdateTimeText(1.0f) );
				break;
		}
	}

	public void InfoButtonClicked ()
	{
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		rewardPanel.Show();
		rewardPanel.transform.SetAsLastSibling();
	}
}

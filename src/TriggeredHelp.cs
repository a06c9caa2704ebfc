/*
 * Shows one-time help popups during play. ShowHelp checks the player's list of shown help IDs,
 * pauses the game, activates only the chosen help block and records its ID. A coroutine then
 * reveals the background and plays the help sound after the block's delay, and HideHelp closes the
 * panel and resumes play. helpDebug forces display but is cleared outside debug builds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TriggeredHelp : MonoBehaviour
{
	public enum helps { FIRST_HIT }

	public static TriggeredHelp	instance;
	
	public GameObject	helpPanel;
	public GameObject	helpBackground;
	public float		fadeTime = 0.3f;
	public HelpBlock[]	helpBlocks;
	public bool			helpDebug;
	public float		helpSoundVolume;
	public AudioClip	helpSound;

	private void Awake ()
	{
		instance = this;
		helpPanel.SetActive(false);
		if (!Debug.isDebugBuild) { helpDebug = false; }
	}

	public void ShowHelp(int helpIndex)
	{
		List<int> helpShown = Player.instance.triggeredHelpShown;
		int helpID = helpBlocks[helpIndex].helpID;
		bool helpAlreadyShown = false;
		for (int i = 0; i < helpShown.Count; ++i)
		{
			if (helpShown[i] == helpID)
			{
				helpAlreadyShown = true;
				break;
			}
		}

		// The help is shown when helpDebug is on, or when the ID is new and the player name is not
		// exactly "Player".
		if (helpDebug || (!helpAlreadyShown && Player.instance.playerName != "Player"))
		{
			GamePlayer.instance.PauseGame();
			for (int i = 0; i < helpBlocks.Length; ++i)
			{
				helpBlocks[i].gameObject.SetActive(false);
			}

			helpBlocks[helpIndex].gameObject.SetActive(true);
			helpPanel.gameObject.SetActive(true);
			// Being the last sibling draws the panel above the other UI under the same parent.
			helpPanel.transform.SetAsLastSibling();

			// The background stays hidden until the start delay in ShowHelpPanel has passed.
			helpBackground.SetActive(false);

			float delay = helpBlocks[helpIndex].startDelay;
			StartCoroutine(ShowHelpPanel(delay));

			helpBlocks[helpIndex].FadeIn();
			// The ID is recorded as soon as the help is shown, so later calls for the same block
			// are skipped unless helpDebug is on.
			Player.instance.triggeredHelpShown.Add(helpBlocks[helpIndex].helpID);
		}
	}

	IEnumerator ShowHelpPanel(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		helpBackground.SetActive(true);

		SoundPlayer.instance.Play(helpSound, helpSoundVolume, false);
	}

	public void HideHelp()
	{
		helpPanel.SetActive(false);
		GamePlayer.instance.ResumeGame();
	}
}

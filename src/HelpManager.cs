/*
 * Shows a panel of help blocks for a scene, one block at a time. On Start it checks the scene's
 * build index against the player's list of scenes whose help was already shown and, if needed,
 * opens the panel after helpDelay; ShowNextHelp fades out the current block and shows the next,
 * and after the last block HideHelp records the scene so the help is not offered again.
 * helpFinished tells other code the help is done or was skipped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class HelpManager : MonoBehaviour
{
    public static HelpManager instance;

    public float fadeTime = 0.3f;
    public bool autoShowHelp = true;
    public float helpDelay = 2f;
    public GameObject helpPanel;
    public HelpBlock[] helpBlocks;
    private int blockIndex;
    public bool alwaysShowHelp;
    public AudioClip helpSound;
    public string helpSoundName;
    public float helpSoundVolume;
    public bool helpFinished;
	private int sceneNumber;

    void Awake()
    {
        instance = this;
        helpPanel.SetActive(false);
        helpSound = BundleLoader.LoadSound(helpSoundName);
        // Outside development builds the inspector setting is overridden, so help follows the
        // shown-once rule.
        if(!Debug.isDebugBuild)
        {
            alwaysShowHelp = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (autoShowHelp)
        {
            // sceneNumber is set only here; if ShowHelp is called without autoShowHelp, HideHelp
            // records 0.
            sceneNumber = SceneManager.GetActiveScene().buildIndex;
            List<int> helpShown = Player.instance.introHelpShown;
            bool alreadyShown = false;
            for (int i = 0; i < helpShown.Count; i++)
            {
                if (helpShown[i] == sceneNumber)
                {
                    alreadyShown = true;
                    break;
                }
            }
            // check if this help has been shown
            // if generic player name - ensure we're asking for name first
            if (alwaysShowHelp || (alreadyShown == false && Player.instance.playerName!="Player"))
            {
                StartCoroutine(DelayedHelp());
            }
            else
            {
                helpFinished = true;
            }
        }
    }

    IEnumerator DelayedHelp()
    {
        yield return new WaitForSeconds(helpDelay);

        ShowHelp();
    }

    public void ShowHelp()
    {
        helpPanel.SetActive(true);
        helpPanel.transform.SetAsLastSibling();
        blockIndex = 0;
        // Starts at 1 because block 0 is turned on below; at least one block is required.
        for (int i = 1; i < helpBlocks.Length; i++)
        {
            helpBlocks[i].gameObject.SetActive(false);
        }
        helpBlocks[0].gameObject.SetActive(true);
        helpBlocks[0].FadeIn();

        SoundPlayer.instance.Play(helpSound, helpSoundVolume);
    }

	public void HideHelp()
	{
        helpFinished = true;
        Player.instance.introHelpShown.Add(sceneNumber);
        helpPanel.SetActive(false);
	}

    private void ShowHelpBlock()
    {
        helpBlocks[blockIndex].gameObject.SetActive(true);
        helpBlocks[blockIndex].FadeIn();

        SoundPlayer.instance.Play(helpSound, helpSoundVolume);
    }

    public void ShowNextHelp()
    {
        helpBlocks[blockIndex].FadeOut();
        // Past the last block, e.g. index 3 with 3 blocks, the panel closes instead.
        blockIndex++;
        if (blockIndex >= helpBlocks.Length)
        {
            HideHelp();
        }
        else
        {
            ShowHelpBlock();
        }
    }

}

/*
 * Lists the challenges the selected hero qualifies for, rebuilding the list each time the panel is
 * enabled, and turns camera controls off while the panel is enabled. Show puts a modal block
 * behind the panel and shows it through PanelHideShow; Close hides both.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class QuestUI : MonoBehaviour 
{
	List<Challenge> currentChallenges;
	public GameObject questItemPrefab;
	List<QuestItem> questItems;
	public ItemListManager listManager;
    public static QuestUI instance;
    public float showQuestDelay = 0.5f;

    // Use this for initialization
    void Start ()
	{
		MyUtils.Log("showing quests");
		// OnEnable runs before Start, so the first enable builds the list twice; instance is set
		// only after that build.
		ShowQuests();
		instance = this;
	}

	void ShowQuests()
	{
		
		listManager.ClearItems();
		questItems = new List<QuestItem>();

		currentChallenges = ChallengeManager.instance.allChallenges;

		if (currentChallenges != null) 
		{
			for(int i = 0; i < currentChallenges.Count; i++)
			{
				// Only challenges whose minHeroLevel is at most the selected hero's level are
				// shown, and the index passed on points into allChallenges.
				if (currentChallenges [i].minHeroLevel <= Player.instance.selectedHero.level)
				{
					ShowQuest (i);
				}
			}
		}

		listManager.WaitAndReset ();
	}

	void ShowQuest(int challengeID)
	{
		GameObject questObject = Instantiate (questItemPrefab);
		listManager.AddItem (questObject);

		QuestItem item = questObject.GetComponent<QuestItem> ();
		item.myChallenge = currentChallenges [challengeID];
		item.Configure ();
		questItems.Add (item);
	}

	void OnEnable()
	{
        ShowQuests();
        if(CameraController.instance)
        {
            CameraController.instance.controlsEnabled = false;
        }
	}

    void OnDisable()
    {
        if (CameraController.instance)
        {
            CameraController.instance.controlsEnabled = true;
        }
    }

    public void Close()
    {
        ModalBlock.instance.Hide();
        GetComponent<PanelHideShow>().Hide();
    }

    public void Show()
    {
        GameCanvas.instance.ShowModalBlock();
        // The block moves to the top first and the panel above it, so the block sits directly
        // behind the panel.
        GameCanvas.instance.modalBlock.transform.SetAsLastSibling();
        transform.SetAsLastSibling();

		GetComponent<PanelHideShow>().Show();
    }
}

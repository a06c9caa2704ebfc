/*
 * Drives the mission map scene, turning pin selection, the mission detail dialog, pre-mission and
 * post-mission talks and reward dialogs into calls on MissionManager. Start sets up every pin,
 * then FindMission picks the pin for the last played group, the next group in the chain, or the
 * first mission. A PlayMakerFSM sequences the map: it calls the coroutines and reward methods
 * here, and this code sends events such as TALK_COMPLETE, MISSION_STARTED and DIALOG_CLOSED back
 * to it. The reward checks read the cardsToAward and goldToAward values left by MissionManager,
 * and the Give methods pay them out and clear them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class MissionSceneManager : MonoBehaviour {
	public static MissionSceneManager instance;
	public MissionDetail missionDialog;
    public ChallengeComplete areaCompleteDialog;
	public TextMeshProUGUI areaCompleteText;
	public GameObject noRoomForChestDialog;
	public ColiseumDialog coliseumDialog;
    public HeroUnlockedDialog heroUnlockDialog;
	public Image [] goldStars;
	public GameObject modalBlock;
	public Airship airShip;
    MissionPin selectedPin;
    MissionGroup selectedGroup;
    // The group of the mission played last: the map may already have moved on to the next area when its rewards are given.
    MissionGroup playedGroup;
	public MissionPin firstMission;
    public TalkMaker talkMaker;
    MissionData currentMission;
    public PlayMakerFSM myFSM;
    bool talkStarted;
    bool airshipPlaced;
    public bool autoSelectNextMission;
    /// <summary>
    /// The pins are cached once in Start, so pins added later are not seen by FindMission.
    /// </summary>
    MissionPin [] missionPins;

	public bool showMapLines;

    public UnityStandardAssets.ImageEffects.PostEffectsBase globalFog;

    /// <summary>
    /// This copy of MissionManager.missionWon is taken before the post-mission talk clears that
    /// flag, so that CheckTriggeredHelp can still see the win.
    /// </summary>
    bool recentMissionWon;

 
	public void Start()
	{



        MyUtils.Log("Mission scene manager starting", false);
        instance = this;
        airShip.Hide();
        myFSM = GetComponentInChildren<PlayMakerFSM>();

        // Every pin runs Setup before any pin checks its precursors, so each precursor check sees
        // pins that are already set up.
        missionPins = FindObjectsOfType<MissionPin>();
        foreach (MissionPin pin in missionPins)
        {
            pin.Setup();
        }
        foreach (MissionPin pin in missionPins)
        {
            pin.CheckPrecursor();
        }

        if (MusicPlayer.instance.TrackPlaying() != 3)
        {
            MusicPlayer.instance.PlayTrack(3);
        }


        FindMission();

        globalFog.enabled = false;

        CameraController.instance.InitialZoomEffect();

        GetComponent<LoadingPanelMonitor>().ready = true;
    }



  /// <summary>
  /// The local firstMission is a flag that is true once a pin has been selected, and it hides the
  /// field of the same name, which is reached through this. It returns false if no pin matches or
  /// if no next pin in the chain is found.
  /// </summary>
  public bool FindMission()
  {
        bool firstMission = false;
        MyUtils.Log("Finding missions...", false);
        string groupName = MissionManager.instance.groupName;
        if(groupName == null || groupName == string.Empty)
       	{
			firstMission = true;
			CameraController.instance.selectedPin = this.firstMission;
       		SelectMission (this.firstMission);
       	}
       	else
       	{
       		// playedGroup keeps the group that was just played even when the selection moves on to
       		// the next group, so that GiveRewardGold names the right area.
       		selectedGroup = playedGroup = MissionManager.instance.FindGroup(groupName);
	       		for(int i=0; i<missionPins.Length; i++)
				{
					if(missionPins[i].missionGroup.groupName == groupName)
					{
						if(autoSelectNextMission && selectedGroup.ReadyToAdvance())
						{
							// The next group is the pin that lists the played pin among its
							// precursors. The first match wins and ends both loops.
							for(int j=0; j<missionPins.Length && !firstMission; j++)
							{
								for(int k=0; k<missionPins[j].precursors.Length; k++)
								{
									if(missionPins[j].precursors[k] == missionPins[i])
									{
										CameraController.instance.selectedPin = missionPins[j];
										SelectMission(missionPins[j]);
										firstMission = true;
										break;
									}
								}
							}
							if(!firstMission)
							{
								MyUtils.LogWarning("Unable to find next mission group in chain", false);
							}
						}
						else
						{
							CameraController.instance.selectedPin = missionPins[i];
							SelectMission(missionPins[i]);
							firstMission = true;
						}
						
						break;
					}
				}
		}
      

        return firstMission;
        
  }


    IEnumerator ShowMission(float delay)
        {

        yield return new WaitForSeconds(delay);

        MyUtils.Log("Showing mission - selected group = " + selectedGroup, false);
	
	
		// Missions flagged as arena missions open the coliseum dialog and skip the MissionManager
		// state set below.
		if(selectedGroup.currentMission.showArena)
		{
			coliseumDialog.Show();
		}
		else
		{
	        missionDialog.currentGroup = selectedGroup;
	        missionDialog.currentMission = selectedGroup.currentMission;
	        // This hands MissionManager its own copy of the mission and makes this group the one
	        // that later start and win calls use.
	        MissionManager.instance.currentMission = selectedGroup.currentMission;
	        MissionManager.instance.groupName = selectedGroup.groupName;

			// hook for final star
			MissionGroup mg = MissionManager.instance.FindGroup(selectedGroup.groupName);
			// A group already at rank 3 gets no chest on replay, and every other rank re-enables
			// the chest.
			if(mg.completeRank == 3)
			{
				MissionManager.instance.awardChest = false;
			}
			else
			{
				MissionManager.instance.awardChest = true;
			}

	        if (!missionDialog.gameObject.activeInHierarchy)
	        {
	            missionDialog.gameObject.SetActive(true);
	            missionDialog.GetComponent<PanelHideShow>().Show();
	        }
		}
    }
    
    
    
    public void MissionPinSelected()
    {
		MissionPin pin = CameraController.instance.selectedPin;
		SelectMission(pin);
    }




  /// <summary>
  /// Ignored while the camera is being dragged, and does nothing unless the pin has a group with a
  /// current mission.
  /// </summary>
  public void SelectMission(MissionPin pin)
    {
        if (CameraController.instance.isDragging)
        {
            return;
        }
		if(pin && pin.missionGroup && pin.missionGroup.currentMission)
		{
		    // The first selection places the airship at the pin without travel, and later
		    // selections fly it there.
		    if(airshipPlaced)
		    {
			airShip.TravelTo(pin);
			MissionManager.instance.autoSelectMission = false;
		    }
		    else
		    {
			airShip.SetLocation(pin);
			airShip.FadeIn();
			airshipPlaced = true;
		    }



            // The airship is already moved before this check, so an inactive manager still moves
            // it but selects nothing.
            if (!gameObject.activeInHierarchy)
            {
                MyUtils.LogWarning("Mission scene manager disabled - unable to select mission", false);
                return;
            }


            if(this.selectedPin != null)
            {
			this.selectedPin.UnSelect();
		    }
		
		    this.selectedPin = pin;
            
		
		
            pin.locked = false;
            pin.UpdatePin();
            pin.Select();
            currentMission = this.selectedPin.missionGroup.currentMission;
            // The group is looked up again through MissionManager so that the clone it holds is
            // used, and this lookup also makes it the active groupName.
            selectedGroup = MissionManager.instance.FindGroup(this.selectedPin.missionGroup.groupName);
            currentMission = selectedGroup.currentMission;


            // randomMission methods
            RandomMission rm = currentMission.GetComponent<RandomMission>();

            // A random mission builds its content when it is selected, before the detail dialog
            // reads it.
            if(rm)
            {
                rm.MakeMission();
            }

		    CameraController.instance.SetTarget(selectedPin.transform);

            // The auto-select flag opens the detail dialog once and is then cleared.
            if(MissionManager.instance.autoSelectMission)
            {
                myFSM.SetState("ShowMissionDetail");
                MyUtils.Log("mission autoselected", false);
                MissionManager.instance.autoSelectMission = false;
            }

        }

	}



    /// <summary>
    /// Marks the mission's talk as not shown, so that the ShowTalk state plays it again.
    /// </summary>
    public void RestartTalk()
    {
        selectedGroup.SetTalkShown(selectedGroup.currentMission, false);
        myFSM.SetState("ShowTalk");
    }


    IEnumerator StartTalk(float delay)
    {
        yield return new WaitForSeconds(delay);
        talkMaker.gameObject.SetActive(true);
        talkMaker.missionData = currentMission;
        talkMaker.StartTalk(TalkMaker.Modes.PRE_MISSION, selectedGroup);
    }





    IEnumerator StartPostTalk(float delay)
    {
        yield return new WaitForSeconds(delay);

        MissionData mission = MissionManager.instance.currentMission;
        recentMissionWon = MissionManager.instance.missionWon;
        // Post-mission talk only runs for a mission that MissionManager marks as started.
        // ViewTreasure clears that flag to skip it.
        if (mission && MissionManager.instance.missionStarted)
        {

            

            if (MissionManager.instance.missionWon)
            {
                if (mission.winTalks != null  && mission.winTalks.Length > 0)
                {
                    // Win talk plays on the first clear of a group, or on every win when the
                    // mission asks for it.
                    if (mission.showPostAfterComplete || !selectedGroup.completed)
                    {
                        TalkMaker.instance.missionData = mission;
                        TalkMaker.instance.StartTalk(TalkMaker.Modes.MISSION_WON, selectedGroup);
                        // missionWon is cleared once the win talk starts, and recentMissionWon has
                        // already kept its value.
                        MissionManager.instance.missionWon = false;
                        talkStarted = true;
                    }
                }
			    
            }
            else
            {
                if (mission.lossTalks != null && mission.lossTalks.Length > 0)
                {
                    MyUtils.Log("Showing loss talk", false);
                    TalkMaker.instance.missionData = mission;
                    TalkMaker.instance.StartTalk(TalkMaker.Modes.MISSION_LOST, selectedGroup);
                    talkStarted = true;
                }
            }
        }

        // This is cleared in every case, so returning to the map again does not replay the talk.
        MissionManager.instance.missionStarted = false;

        // With no talk started, the FSM is told directly that talk is done so that its reward
        // sequence continues.
        if (!talkStarted)
        {
           
            myFSM.SendRemoteFsmEvent("TALK_COMPLETE");
        }
    }


    public void CenterCameraOnMission()
    {
        if(selectedPin)
        {
            CameraController.instance.SetTarget(selectedPin.transform);
        }
    }



    
    public void StartMission()
    {
		MissionManager.instance.StartMission();
		
    }

    public bool MissionCardsAvailable()
    {
        if(MissionManager.instance.cardsToAward!=null && MissionManager.instance.cardsToAward.Length>0)
        {
            return true;
        }

        return false;
    }


	public bool MissionGoldAvailable()
	{
		if(MissionManager.instance.goldToAward>0)
		{
			return true;
		}
		return false;
	}


	public bool MissionHeroUnlockAvailable()
	{
		HeroData hd = HeroManager.instance.CheckStarUnlocks();
		if(hd)
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// Each reward card is made, shown in the open dialog and added once to the collection. The
	/// metric then reports the new total, which also updates the collection leaderboard.
	/// </summary>
	public void GiveRewardCards()
	{

		CardData [] cards = MissionManager.instance.cardsToAward;
		modalBlock.SetActive(true);
		modalBlock.transform.SetAsLastSibling();
		ModalBlock.instance.Show(false);
		NotifyPopup.instance.ShowCardOpen();


		for(int i=0; i<cards.Length; i++)
		{
			Card card = Factory.MakeCard(cards[i], false);
			CardOpenDialog.instance.AddItem(card);
			Player.instance.collection.Add(card.cardData.cardName, 1, true);
			Player.instance.cardsGained ++;
		}

		MetricsManager.Write (MetricsManager.StatType.GAINED_CARD, (int)Player.instance.cardsGained);
		// The queue is cleared and cardsAwarded is set before saving, so the cards are not given a
		// second time after a reload.
		MissionManager.instance.cardsToAward = null;
		CardOpenDialog.instance.RecalcWidth();
		
		MissionManager.instance.cardsAwarded = true;

		PlayerSaveManager.instance.SaveImmediately(false);

	}

	public void PromptToAdd()
	{
		NotifyPopup.instance.ShowNavigateSmall("Add Cards", "Add your new cards to your army now?", "deck");
	}

	public void GiveRewardGold()
	{
		modalBlock.SetActive(true);
		modalBlock.transform.SetAsLastSibling();

		areaCompleteDialog.gameObject.SetActive(true);
		areaCompleteDialog.transform.SetAsLastSibling();
		areaCompleteDialog.notifyFSM = myFSM;
		areaCompleteDialog.gameObject.GetComponent<PanelHideShow>().Show();
		areaCompleteDialog.title = "Area Cleared";

		// Uses playedGroup because the selection may already show the next area.
		string groupName = playedGroup.displayName;
		areaCompleteDialog.description = "<color=green>" + groupName + "</color> has been completed.";
		int gold = MissionManager.instance.goldToAward;
		// goldToAward is zeroed as soon as it is read, so the gold is credited once even if the
		// dialog opens again.
		MissionManager.instance.goldToAward = 0;

		areaCompleteDialog.reward = gold;
		areaCompleteDialog.rewardType = ChallengeComplete.rewardTypes.GOLD;
		Player.instance.gold += gold;
		
		areaCompleteDialog.StartAnim();

		int stars = playedGroup.completeRank;
		// The stars appear one by one with a delay of 1 + 0.5 × i seconds, so three stars appear
		// at 1, 1.5 and 2 seconds. goldStars needs at least completeRank entries.
		for(int i=0; i<stars; i++)
		{
			goldStars[i].gameObject.SetActive(true);
			goldStars[i].GetComponent<Effect_Scale>().startDelay = 1f + (i * .5f);
			goldStars[i].GetComponent<PlayAudio>().delays[0] = 1f + (i * .5f);
		}

		if(stars == 3)
		{
			areaCompleteText.text = "Congratulations! You have completed this area.";
		}
	}






	

	/// <summary>
	/// Unlocks the hero that CheckStarUnlocks returns, the same check that
	/// MissionHeroUnlockAvailable uses to decide whether this step runs.
	/// </summary>
	public void GiveHeroUnlock()
	{
		HeroData hd = HeroManager.instance.CheckStarUnlocks();
		heroUnlockDialog.unlockedHero = hd;
		heroUnlockDialog.gameObject.SetActive(true);
		heroUnlockDialog.Show();
		HeroManager.instance.UnlockHero(hd);
	}

	/// <summary>
	/// Returns false only after showing the no-room dialog. It returns true when no chest is
	/// awarded, when there is room, or when the warning is not needed.
	/// </summary>
	public bool CheckChestRoom()
	{
		if(MissionManager.instance.awardChest)
		{
			if(Player.instance.HasRoomForChest())
			{
				return true;
			}
			else
			{
				bool warning = false;

				// GOLD is the fallback when the mission has no chest for the current rank and no
				// reward table.
				RewardTable.chestTypes cType = RewardTable.chestTypes.GOLD;

				if(currentMission && selectedGroup)
				{

					RewardTable table = currentMission.GetMissionChest(selectedGroup.completeRank);
					if(table)
					{
						cType = table.chestType;
					}
					else if(currentMission.rewardTable)
					{
						cType = currentMission.rewardTable.chestType;
					}
				
				}
				
				// For a fixed chest, EPIC and GOLD always warn and SILVER warns only the first
				// time. Any other type never warns. A random chest warns only the first time.
				if(!currentMission.randomChest)
				{
					if(cType == RewardTable.chestTypes.EPIC || cType == RewardTable.chestTypes.GOLD)
					{
						warning = true;
					}
					else if(cType == RewardTable.chestTypes.SILVER && !global.chestWarningShown)
					{
						warning = true;
					}
				}
				else
				{
					if(!global.chestWarningShown)
					{
						 warning = true;
					}
				}


				if(warning)
				{
					noRoomForChestDialog.gameObject.SetActive(true);
					noRoomForChestDialog.GetComponent<PanelHideShow>().Show();
					modalBlock.transform.SetAsLastSibling();
					noRoomForChestDialog.transform.SetAsLastSibling();
					// After this flag is set, a SILVER or random chest starts without a warning
					// for as long as the flag stays set.
					global.chestWarningShown = true;
					return false;
				}
				else
				{
					return true;
				}


				
			}
		}
		else
		{
			return true;
		}
	}


	/// <summary>
	/// Confirms starting even though the chest will not fit, and tells the FSM that the mission has
	/// started.
	/// </summary>
	public void OkNoChests()
	{
		noRoomForChestDialog.GetComponent<PanelHideShow>().Hide();

		
		myFSM.SendRemoteFsmEvent("MISSION_STARTED");
		transform.SetAsLastSibling();
	}



	public void CancelNoChests()
	{
	
		noRoomForChestDialog.GetComponent<PanelHideShow>().Hide();
		missionDialog.transform.SetAsLastSibling();
	}




	public void ViewTreasure()
	{
		
		MissionManager.instance.missionStarted = false;

		LevelManager.instance.LoadLevelFade("treasures");


	}


	public void HomeButtonPressed()
	{
        MyUtils.Log("clearing auto select", false);

		LevelManager.instance.LoadLevelFade("home");
	}


	public void NotifyDialogClosed()
	{
		MyUtils.Log("dialog closed event", false);
		myFSM.SendRemoteFsmEvent("DIALOG_CLOSED");
	}


	public void CheckTriggeredHelp()
	{
		MissionData m = MissionManager.instance.currentMission;

		if(m)
		{
			MyUtils.Log("checking triggered help for mission " + m + " = " + m.showTriggeredHelp + " missionWon = " + recentMissionWon, false);
		}
		// A showTriggeredHelp value of -1 means the mission has no help to show, and help only
		// appears after a win.
		if(m && recentMissionWon && m.showTriggeredHelp != -1)
		{
			TriggeredHelp.instance.ShowHelp(m.showTriggeredHelp);
		}
	}

		
}

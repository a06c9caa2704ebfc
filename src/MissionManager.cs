/*
 * Owns the loaded mission groups and the one mission being played, and tracks a played mission
 * from start to its rewards. Setup instantiates every MissionGroup prefab under
 * Resources/MissionGroups as a child of this object; the groups are then looked up by groupName.
 * The string field groupName is shared state: FindGroup overwrites it, StartMission, NotifyWin,
 * NotifyLoss and currentGroup read it, and an empty value means no group has been chosen yet. A
 * round goes StartMission, then NotifyWin or NotifyLoss, and then the scene manager reads
 * cardsToAward and goldToAward and clears them once it has paid them out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class MissionManager : MonoBehaviour {

	public List<MissionGroup> missionGroups;
	public static MissionManager instance;
	MissionData m_currentMission;
	public int missionID;
	public CardData [] cardsToAward;
	public bool cardsAwarded;
	public bool missionStarted;
	public bool missionWon;
	public bool talkCompleted;
	public int goldToAward;

    /// <summary>
    /// These are anti-cheat obscured ints, so the XP formula in GetXPReward cannot easily be
    /// changed in memory.
    /// </summary>
    public ObscuredInt baseMissionXP = 750;
    public ObscuredInt xpPerDifficulty = 250;
    public ObscuredInt reducedXP = 500;


    
    bool m_awardChest = true;
    public bool autoSelectMission;

    /// <summary>
    /// Any reduced difficulty on the current group turns the chest off whatever was assigned, so
    /// the setter alone cannot force a chest back on.
    /// </summary>
    public bool awardChest 
    {
        get 
        {
           if(currentGroup.reducedDifficulty!=-1)
            {
                return false;
            }
            return m_awardChest;
        }
        set
        {
            m_awardChest = value;
        }
    }

    public string groupName = string.Empty;


	void Awake()
	{
		instance = this;
	}



	public void Setup()
	{
		MyUtils.Log("**** Loading Mission Groups", false);
		// The prefabs are cloned rather than used directly, so runtime changes to group progress
		// don't alter the loaded assets.
		Object [] res = Resources.LoadAll ("MissionGroups");
		
		missionGroups = new List<MissionGroup>();

		foreach(Object obj in res)
		{
			GameObject go = obj as GameObject;
			if(go)
			{
				go = Object.Instantiate(go) as GameObject;
				MissionGroup mg = go.GetComponent<MissionGroup>();
				go.transform.SetParent(transform);
			
			

				missionGroups.Add(mg);
			}
		}

		// Reports that this loading step has finished to the persistent loader, even when no
		// groups were found.
		Persistent.instance.LoadStepFinished ();
	}


	public void UnlockMissions()
	{
		// Clears precursors on every pin in the scene before refreshing it, so pins lose their
		// locks and their chain requirements.
		MissionPin [] pins = Object.FindObjectsOfType<MissionPin>();
		
		foreach(MissionPin pin in pins)
		{
			pin.precursors = null;
			pin.locked = false;
			pin.UpdatePin();
		}
	}

	// Utility methods
	public MissionData FindMission(string groupName)
	{
		for(int g = 0; g < missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
			{
				return missionGroups[g].currentMission;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike GetGroup, this also stores the name in groupName, so any lookup changes the group
	/// that later win, loss and XP logic use, even if no group matches.
	/// </summary>
	public MissionGroup FindGroup(string name)
	{	
		groupName = name;
		for(int g=0; g<missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
				{
					return missionGroups[g];
				}
		}

		return null;
	}


	/// <summary>
	/// Leaves groupName alone and logs an error when the name is not found.
	/// </summary>
	public MissionGroup GetGroup(string groupName)
	{

		for(int g=0; g<missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
			{
				return missionGroups[g];
			}
		}
		
		MyUtils.LogError("Mission manager get group could not find " + groupName, false);

		return null;
	}



	/// <summary>
	/// The setter stores a new instance of the assigned mission, parented here, and destroys the
	/// previous copy. The stored value is always that copy, so assigning the same source again
	/// still makes a new one.
	/// </summary>
	public MissionData currentMission
	{
		get{ return m_currentMission;}
		set{ 

            if(value!=null)
            {
                MyUtils.Log("setting mission to " + value + " opponent name = " + value.opponentDisplayName, false);
            }

			if(m_currentMission != value)
			{
				if(m_currentMission)
				{
					Destroy(m_currentMission.gameObject);
				}

				if(value != null)
				{
					m_currentMission = Instantiate(value) as MissionData;
					m_currentMission.transform.SetParent(transform);
				}
				else
				{
					m_currentMission = null;
				}

			
				MyUtils.Log("Mission manager set current mission to " + currentMission, false);
			}
		}
	}



	

	/// <summary>
	/// Returning to the arena scene drops any mission in progress together with its started and won
	/// flags.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		string sceneName = SceneManager.GetActiveScene().name;
		
		if(sceneName == "arena")
		{
			ClearMission();
		}
	}




	public void ClearMission()
	{
		if(m_currentMission)
		{
			Destroy(m_currentMission.gameObject);
		}

		m_currentMission = null;
		missionStarted = false;
		missionWon = false;
	}


	/// <summary>
	/// Only the group named by groupName is told of the loss and only one loss metric is written.
	/// m_currentMission must be set, because CleanUp is called first.
	/// </summary>
	public void NotifyLoss()
	{
		MyUtils.Log("Mission lost", false);

        m_currentMission.CleanUp();
		
		for(int g=0; g<missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
			{
				missionGroups[g].MissionLost();
               
				MetricsManager.Write(MetricsManager.StatType.MISSION_LOST,  1);
				break;
			}
		}
	}





	public void NotifyWin()
	{
		MyUtils.Log("Mission Manager - Mission won! - advancing group", false);

        m_currentMission.CleanUp();
        cardsAwarded = false;
		talkCompleted = false;
		missionWon = true;

		// Reward cards are queued only if the group was not already completed before this win, so
		// replaying a cleared group gives no cards again.
		for(int g=0; g<missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
			{
				if(!missionGroups[g].completed)
				{
					cardsToAward = m_currentMission.rewardCards;
                }
               
                missionGroups[g].MissionWon();
				
				MetricsManager.Write(MetricsManager.StatType.MISSION_WON, 1);

				// if reward owed, set the gold to award and restart the chain
				if(missionGroups[g].rewardOwed)
				{
					// Gold scales with the group's rank, so a completionReward of 100 at
					// completeRank 3 queues 300 gold.
					goldToAward = missionGroups[g].completionReward * missionGroups[g].completeRank;

					// The flag is cleared before Restart so that the next win does not pay the
					// same chain reward twice.
					missionGroups[g].rewardOwed = false;
					missionGroups[g].Restart();
					MyUtils.Log("Mission manager detecting mission chain complete", false);
				}

				break;
			}
		}
		
	}

	// Sets all the missions back to non-complete
	public void ResetMissions()
	{
		MyUtils.Log("mission manager resetting missions", false);
		missionStarted = false;
		missionWon = false;

		for(int g=0; g<missionGroups.Count; g++)
		{
			missionGroups[g].lastCompletedMission = -1;
			missionGroups[g].completed = false;
		}

		// Emptying groupName makes the mission map select its first mission again.
		groupName = string.Empty;

	}




	public void StartMission()
	{

		cardsToAward = null;
		goldToAward = 0;
		cardsAwarded = false;
		missionStarted = true;
		missionWon = false;


		// groupName must name an existing group, because its rank is read without a null check.
		MissionGroup mg = FindGroup(groupName);
		int difficulty = mg.completeRank;

		// A reducedDifficulty of -1 means no reduction. Otherwise it replaces the rank, so rank 3
		// with reducedDifficulty 1 builds at difficulty 1.
		if(mg.reducedDifficulty != -1)
		{
			difficulty = mg.reducedDifficulty;
		}

        // if it's a random mission then force the difficulty setting to zero.
        if(currentMission.GetComponent<RandomMission>() != null)
        {
            difficulty = 0;
        }

		// When energy is off in the global setup, the mission always starts and no energy is
		// spent.
		if(Player.instance.energy > 0 || !GlobalSetup.instance.useEnergy)
		{
			m_currentMission.UpdateMissionChest(difficulty);
			m_currentMission.BuildOpponentDeck(difficulty);
			Player.opponentInstance.displayName = m_currentMission.opponentDisplayName;
			
			if(GlobalSetup.instance.useEnergy)
			{ 
				Player.instance.energy --;
			}
			LevelManager.instance.LoadLevelFade("battle");

		}
		else
		{
			NotifyPopup.instance.ShowNavigate("Out of Energy!",  "You are out of energy. Refresh your energy for 1<sprite=4>?", "refreshEnergy");
			MyUtils.LogWarning("need energy", false);
		}


	}




	/// <summary>
	/// Restores a group's progress by name. Any completeRank above zero marks the group completed,
	/// and names that are not found are ignored.
	/// </summary>
	public void SetMissionIndex(string groupName, int index, int completeRank, int reducedDifficulty)
	{
		for(int g=0; g<missionGroups.Count; g++)
		{
			if(missionGroups[g].groupName == groupName)
			{
				missionGroups[g].lastCompletedMission = index;
				missionGroups[g].completeRank = completeRank;
				missionGroups[g].reducedDifficulty = reducedDifficulty;
				

				if(completeRank > 0)
				{
					missionGroups[g].completed = true;
				}

				break;
			}
		}
		
	}

    /// <summary>
    /// A reduced group or a withheld chest gives the flat reducedXP of 500. Otherwise rank 2 gives
    /// 750 + 2 × 250 = 1250.
    /// </summary>
    public int GetXPReward()
    {
        if(currentGroup.reducedDifficulty!=-1 || !awardChest)
        {
            return reducedXP;
        }

        MissionGroup mg = FindGroup(groupName);
        int rank = mg.completeRank;
        
        return baseMissionXP + (rank * xpPerDifficulty); 
    }

    /// <summary>
    /// Goes through FindGroup, so reading this property also writes groupName back with its own
    /// value.
    /// </summary>
    public MissionGroup currentGroup
    {
        get
        {
            return FindGroup(groupName);
        }
    }


    /// <summary>
    /// Caps every group's rank at 2 and resets progress and reduced difficulty only for the groups
    /// it lowers, then recomputes the star total. For example, ranks 3, 1 and 0 become 2, 1 and 0,
    /// for 3 stars.
    /// </summary>
    public void ResetMissionStars()
    {
        MyUtils.Log("mission manager resetting mission stars", false);

        int totalStars = 0;

        for (int g = 0; g < missionGroups.Count; g++)
        {
            if(missionGroups[g].completeRank > 2)
            {
                missionGroups[g].completeRank = 2;
                missionGroups[g].lastCompletedMission = -1;
                missionGroups[g].reducedDifficulty = -1;
            }

            totalStars += missionGroups[g].completeRank;
        }
        Player.instance.starsCollected = totalStars;

    }
   





    /// <summary>
    /// Fills both name arrays from the actors' length, so each mission needs at least as many
    /// backgrounds as actors.
    /// </summary>
    void CopyNames(GameObject groupObj)
	{
		MissionGroup mg = groupObj.GetComponent<MissionGroup>();

		for(int i=0; i<mg.missions.Length; i++)
		{
			MissionData mission = mg.missions[i];

			int numActors = mission.actors.Length;
			mission.actorFGImageNames = new string[numActors];
			mission.actorBGImageNames = new string[numActors];
				
			MyUtils.Log ("actor count = " + numActors, false);
			for(int a=0; a<numActors; a++)
			{
				mission.actorFGImageNames[a] = mission.actors[a].name;
				mission.actorBGImageNames[a] = mission.backgrounds[a].name;
			}

		}

	}
}

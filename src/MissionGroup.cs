/*
 * Tracks a player's progress through an ordered chain of missions and its completion rank.
 * lastCompletedMission is -1 before the first win, and currentMissionIndex is the next mission,
 * wrapping to 0. MissionWon advances the chain. At the end of the chain it either awards a star
 * and raises the rank (normal difficulty), or resets the chain without a chest when the player
 * chose a reduced difficulty. Per-mission talkShown flags are looked up by MissionData reference.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;


public class MissionGroup: MonoBehaviour 
{
	public int lastCompletedMission = -1;
	public MissionData[] missions;
	private bool[] talkShowns;
	public MissionPin missionPin;
	public int completeRank = 0;
	public int reducedDifficulty = -1;
	public bool completed;
	public int completionReward = 150;
	public string groupName;
	public string displayName;
    public bool doNotAdvance = false;
	public bool rewardOwed;
	public Sprite backgroundSprite;
	public void Start()
	{
		// The flags array only exists after Start, which IsTalkShown and SetTalkShown index into.
		talkShowns = new bool[missions.Length];
		for (int i = 0; i < missions.Length; i++)
		{
			talkShowns[i] = false;
		}
	}
	public int currentMissionIndex
	{
		get
		{
			// With three missions and lastCompletedMission 2, the next index 3 wraps back to 0.
			int nextMission = lastCompletedMission + 1;
			if(nextMission >= missions.Length) nextMission = 0;
			return nextMission;
		}
	}
	public MissionData currentMission
	{
		get
		{
			return missions[currentMissionIndex];
		}
	}

	private bool advanceReady = false;
	public bool ReadyToAdvance()
	{
		return advanceReady;
	}
	
	public void MissionWon()
	{
        if(!doNotAdvance)
        {
			if(completeRank == 0)
				Analytics.CustomEvent("MissionWon", new Dictionary<string, object>{{"funnelID", missions[currentMissionIndex].funnelID}});
			lastCompletedMission++;
			// The chain counts as done when the last index is reached: with three missions,
			// lastCompletedMission becomes 2.
			if(lastCompletedMission >= missions.Length-1)
			{
				if(reducedDifficulty == -1)
				{
					MyUtils.Log ("Mission group reporting chain completed");
					advanceReady = true;
					//award a star if player has not completed rank
					if(completeRank < 3)
					{
						Player.instance.starsCollected++;
						MetricsManager.Write(MetricsManager.StatType.GAINED_STAR, 1);
					}
					completeRank++;
					//if completed rank is greater than 3, cap it at 3 and restart the chain
					if(completeRank > 3)
					{
						completeRank = 3;
						lastCompletedMission = -1;
						rewardOwed = false;
					}
					else
					{
						rewardOwed = true;
					}
					completed = true;
				}
				else
				{
					// Clearing at reduced difficulty restarts the chain, restores normal
					// difficulty and withholds the chest.
					MyUtils.Log ("mission chain completed, but cannot advance");
					lastCompletedMission = -1;
					reducedDifficulty = -1;
					MissionManager.instance.awardChest = false;
				}
				
			}
			else
			{
				advanceReady = false;

				MyUtils.Log ("misison chain not completed, ready to advance = false");
			}
        }
		MyUtils.Log("last completed mission is now " + lastCompletedMission);
	}
	
	public void MissionLost()
	{
		if(completeRank == 0)
			Analytics.CustomEvent("MissionLost", new Dictionary<string, object>{{"funnelID", missions[currentMissionIndex].funnelID}});
	}
	
	public void Reset()
	{
		lastCompletedMission = -1;
		completed = false;
	}
	
	//used for rechallenging the chain
	public void Restart()
	{
		lastCompletedMission = -1;
	}
	
	public bool OnFirstMission()
	{
		if(currentMissionIndex == 0) return true;
		return false;
	}
	
	public void SetDifficulty(int newDifficulty)
	{
		// Picking the rank already earned counts as normal difficulty, which MissionWon treats as
		// -1.
		if(newDifficulty == completeRank)
		{
			//current mission defaults to normal
			reducedDifficulty = -1;
		}
		else
		{
			reducedDifficulty = newDifficulty;
		}
	}
	
	public void DefaultDifficulty()
	{
		reducedDifficulty = -1;
	}
	
	public bool IsTalkShown(MissionData data)
	{
		for(int i= 0; i < missions.Length; i++)
		{
			if(missions[i] == data)
			{
				return talkShowns[i];
			}
		}
		return false;
	}
	
	public void SetTalkShown(MissionData data, bool value)
	{
		for(int i= 0; i < missions.Length; i++)
		{
			if(missions[i] == data)
			{
				talkShowns[i] = value;
				break;
			}
		}
	}
}

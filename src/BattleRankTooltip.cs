/*
 * Sets the tooltip text from the player's fame level. Below the last level (numLevels - 1), it
 * quotes the XP of the next level; at or above it, the player has reached the top.
 */
using UnityEngine;

public class BattleRankTooltip : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		int bounty = (int)Player.instance.bountyXP;
		int rank = EloRewards.instance.GetLevel(bounty);
		int neededXP = 0;
		if (rank < EloRewards.instance.numLevels-1)
		{
			neededXP = EloRewards.instance.GetXP(rank + 1);
			GetComponent<Tooltip>().tooltipText = "Increase your <color=white>fame</color> and earn <sprite=2> by completing arena battles! Earn " + neededXP + " <sprite=9> to reach <color=white>fame level " + (rank+1) + "</color>.";
		}
		else 
		{
			GetComponent<Tooltip>().tooltipText = "Congratulations! You have reached the highest available fame level.";
		}
	}
}

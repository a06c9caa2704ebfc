/*
 * Tracks one multi-tier challenge. Steps are added through CheckGameWon or CheckGoldGained, and
 * the stepsCompleted setter recomputes currentLevel and allCompleted against the thresholds in
 * rewardLevels, which it expects in ascending order. AdvanceStep sets challengeComplete when the
 * tier in progress reaches its threshold. AdvanceLevel claims that tier's mobile achievement and
 * either clears the flags for the next tier or marks everything done. GetReward grows the base
 * reward linearly with the tier.
 */
using UnityEngine;

public class Challenge : MonoBehaviour
{
	public enum challengeTypes
	{
		BATTLE,ARENA,COLLECTGOLD,REVENGE,GAUNTLET,CREW,SPECIAL,MAX
	}

	public enum rewardTypes
	{
		GOLD,GEMS
	};

	public string						challengeName;
	public Challenge.challengeTypes		challengeType;
	public string						missionPrefix;
	public string						missionPostfix;
	public int							minHeroLevel;
	public Challenge.rewardTypes		rewardType;
	public int 							reward;
	public int							rewardAdvance;
	public bool							allCompleted;
	public int[]						rewardLevels;
	public string[]						mobileAchievementNames;

	public int							currentLevel;
	public static int					referralCount = 50;
	public bool							triggerReferral;

	private int							m_stepsCompleted;

	public int							stepsCompleted
	{
		get { return m_stepsCompleted; }
		// currentLevel counts the thresholds reached before the last one, and reaching the last
		// sets allCompleted and currentLevel to rewardLevels.Length. For example, with {5,10,20},
		// 12 steps give level 2 and 20 give level 3. rewardLevels must be non-empty, and
		// allCompleted is never cleared here.
		set { m_stepsCompleted = value;
            currentLevel = 0;
            int finalIndex = rewardLevels.Length - 1;
            if (stepsCompleted >= rewardLevels[finalIndex])
            {
                allCompleted = true;
                currentLevel = rewardLevels.Length;
            }
            else
            {
                for (int i = 0; i < rewardLevels.Length - 1; ++i)
                {
                    if (m_stepsCompleted >= rewardLevels[i])
                    {
                        currentLevel = i + 1;
                    }
                    else
                    {
                        break;
                    }
                }
            } }
	}

	public bool							challengeComplete;
	public bool							challengeAwarded;
	public bool							monoColor;
	public CardData.cardColors			cardColor;
	public bool							monoRarity;
	public CardData.cardRarities		cardRarity;

	public bool							CheckGameWon()
	{
		bool							conditionMet = false;
		switch(challengeType)
		{
			case challengeTypes.BATTLE:
				if (monoColor == false) { conditionMet = true; }
				else if (Player.instance.deck.IsColor(cardColor)) { conditionMet = true; }
				break;
			case challengeTypes.ARENA:
				if (GamePlayer.instance && GamePlayer.instance.gameMode == GamePlayer.gameModes.ARENA) 
				{
					if (monoRarity)
					{
						conditionMet = Player.instance.deck.IsRarity(cardRarity);
					}
					else
					{ 
						conditionMet = true;
					}
				} 
				break;
			case challengeTypes.REVENGE:
				if (GamePlayer.instance && GamePlayer.instance.gameMode == GamePlayer.gameModes.REVENGE) { conditionMet = true; }
				break;
			case challengeTypes.GAUNTLET:
				if (GamePlayer.instance)
				{
					if (GamePlayer.instance.gameMode == GamePlayer.gameModes.GAUNTLET || GamePlayer.instance.gameMode == GamePlayer.gameModes.COLISEUM) { conditionMet = true; }
				}
				break;
			case challengeTypes.CREW:
				if (GamePlayer.instance)
				{
					if (GamePlayer.instance.gameMode == GamePlayer.gameModes.CREWDEFENSE || GamePlayer.instance.gameMode == GamePlayer.gameModes.CREWOFFENSE) { conditionMet = true; }
				}
				break;
		}

		if (conditionMet)
		{
			AdvanceStep();
		}

		return challengeComplete;
	}

	public bool							CheckGoldGained(int gained)
	{
		if (challengeType == challengeTypes.COLLECTGOLD && gained > 0) 
		{
			AdvanceStep(gained);
		}
		
		return challengeComplete;
	}

	public void							AdvanceStep(int numSteps = 1)
	{
	    // currentLevel equals rewardLevels.Length once everything is done, so it is clamped to the
	    // last index before indexing.
	    int reward_level = currentLevel; 
	    if (reward_level >= rewardLevels.Length) {
	        reward_level = rewardLevels.Length - 1;
	    } 

		if (allCompleted == false)
		{
			int prevLevel = rewardLevels[reward_level];
			// The threshold of the tier in progress is captured before adding. For example, with
			// {5,10,20}, level 1 and 9 steps, adding 2 gives 11, which reaches 10 and marks the
			// challenge complete.
			bool wasIncomplete = stepsCompleted < rewardLevels[reward_level];
			stepsCompleted += numSteps;
			// This is an equality test, so it fires only on the advance that lands exactly on
			// referralCount.
			if (triggerReferral && stepsCompleted == referralCount)
			{
				ServerManager.instance.RedeemReferral();
			}

			if (stepsCompleted >= prevLevel)
			{
				// Adding steps may have just set allCompleted; the final tier is awarded only if
				// it was still short of its threshold before this advance.
				if (allCompleted)
				{
					if (wasIncomplete)
					{
						challengeComplete = true;
					}
					else
					{
						MyUtils.Log("Challenges all completed, not giving award");
					}
				}
				else
				{
					MyUtils.Log("Challenge complete!");
					challengeComplete = true;
				}
			}
		}
		else
		{
			MyUtils.Log("Challenges all completed");
			// After every tier is done, steps keep counting but no completion flag is set.
			stepsCompleted += numSteps;
		}
	}

	public void							AdvanceLevel()
	{
		// Tier N's achievement is at index N-1, and the length check skips the claim when no name
		// exists for that tier.
		if (currentLevel > 0 && mobileAchievementNames.Length >= currentLevel) { AndroidManager.instance.AchievementClaimed(mobileAchievementNames[currentLevel - 1]); }
		// While tiers remain, both flags are cleared so the next threshold can complete; otherwise
		// all three are set.
		if (currentLevel < rewardLevels.Length)
		{
			challengeAwarded = false;
			challengeComplete = false;
		}
		else
		{
			challengeComplete = true;
			challengeAwarded = true;
			allCompleted = true;
		}
	}

	public int							GetReward(int challengeLevel = -1)
	{
		// -1 means use currentLevel. For example, reward 100, rewardAdvance 50 and level 2 give
		// 200.
		if (challengeLevel == -1) { return (reward + (currentLevel * rewardAdvance)); }
		else { return (reward + (challengeLevel * rewardAdvance)); }
	}
	
	public bool							finishedLastStep
	{
		get
		{
			// True once steps reach the last threshold, regardless of the award flags.
			int finalIndex = rewardLevels.Length - 1;
			if (stepsCompleted < rewardLevels[finalIndex])
			{
				return false;
			}
			return true;
		}
	}

	public void SpecialProcess()
	{
		// Closes the quest window and shows the ratings prompt, with no step bookkeeping.
		QuestUI.instance.Close();
		NotifyPopup.instance.ShowAboutRatings();
	}
}

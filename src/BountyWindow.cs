/*
 * Fills an opponent card from its MissionData: name, hero portrait, crowns, gold reward and a
 * tooltip with the crowns gained on a win and lost on a loss. CREW windows skip the Elo forecast
 * and hide that tooltip. TOURNEY windows hide the rank box and use the tourney rating and K
 * factor. BattleNow disables the button and hands the opponent to the arena, tourney or crew
 * manager by gameType.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BountyWindow : MonoBehaviour
{
	public enum gameTypes {BOUNTY, CREW, TOURNEY};
	public gameTypes gameType = gameTypes.BOUNTY;

	public MissionData opponentData;
	public SimpleButton battleButton;
	public HeroPortrait heroPortrait;
	public TextMeshProUGUI playerName;
	public TextMeshProUGUI trophyText;
	public TextMeshProUGUI rewardText;
	public GameObject rankBox;
	public Tooltip bountyTooltip;

	void Start()
	{
		playerName.text = opponentData.opponentDisplayName;
		// Clamps the opponent's level inside the shared data itself, so later readers see the
		// capped value.
		if (opponentData.opponentLevel > XPTable.instance.maxLevel)
			opponentData.opponentLevel = XPTable.instance.maxLevel;
		heroPortrait.heroData = opponentData.opponentHero;
		heroPortrait.fixedLevel = opponentData.opponentLevel;
		heroPortrait.Configure();
		ShowHeroDetail shd = GetComponent<ShowHeroDetail>();
		shd.myHero = opponentData.opponentHero;
		shd.heroLevelOverride = opponentData.opponentLevel;
		if (gameType == gameTypes.TOURNEY)
		{
			rankBox.SetActive(false);
		}
		else
		{
			// Displays the score offset by 400; an eloScore of 1200 reads 800.
			trophyText.text = (opponentData.eloScore - 400) + " <sprite=9>";
		}
		
		rewardText.text = "Reward: <#FAE9A4FF>"+opponentData.goldReward+"</color> <sprite=2>";
		
		int playerCrowns = (int)Player.instance.eloScore;
		if (gameType == gameTypes.TOURNEY) playerCrowns = (int)Player.instance.tourneyElo;

		if (gameType == gameTypes.BOUNTY || gameType == gameTypes.TOURNEY)
		{
			int gainCrowns = 0;
			int lossCrowns = 0;

			int K = @global.kFactor;
			if (gameType == gameTypes.TOURNEY) K = @global.tourneyKFactor;

			int winElo = MyUtils.EloCalc(true, playerCrowns, opponentData.eloScore, K, true);
			int loseElo = MyUtils.EloCalc(false, playerCrowns, opponentData.eloScore, K, true);
			// The loss is floored at half the player's best score, capped at 1000. For example,
			// eloBest 1600 gives a floor of 800, so at 820 crowns a loss to 790 becomes 800 and
			// costs 20. This floor also applies in tourney mode.
			int bestHalf = Player.instance.eloBest/2;
			if (bestHalf > 1000) bestHalf = 1000;
			if (loseElo < bestHalf) loseElo = bestHalf;

			gainCrowns = winElo - playerCrowns;
			lossCrowns = playerCrowns - loseElo;
			if (gameType == gameTypes.TOURNEY) 
				bountyTooltip.tooltipText = "<color=white>Trophies</color> represent this player's position on the tourney leaderboard.\n\nIf you battle this player and win, you will earn <color=white>" + gainCrowns + "</color> <sprite=6>. Losing will reduce your <sprite=6> by <color=white>" + lossCrowns + "</color>.";
			else 
				bountyTooltip.tooltipText = "<color=white>Crowns</color> represent this player's overall skill and their position on the global leaderboard.\n\nIf you battle this player and win, you will earn <color=white>" + gainCrowns + "</color> <sprite=9>. Losing will reduce your <sprite=9> by <color=white>" + lossCrowns + "</color>.";
		}
		else 
		{
			bountyTooltip.gameObject.SetActive(false);
		}

		battleButton.Enable();
	}

	public void BattleNow()
	{
		battleButton.Disable();
		if (gameType == gameTypes.BOUNTY)
		{
			ArenaSceneManager.instance.StartMission(opponentData, battleButton);
		}
		else if (gameType == gameTypes.TOURNEY)
		{
			TourneyManager.instance.StartBattle(opponentData);   
		}
		else 
		{
			CrewBattles.instance.StartBattle(opponentData);
		}
	}

	public void ShowVision()
	{
		if (ArenaSceneManager.instance) ArenaSceneManager.instance.ShowVision(opponentData);
	}
}

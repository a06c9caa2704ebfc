/*
 * Runs endless automatic matches between stored decks to rate them. Awake loads every MissionData
 * under Resources/Decks and puts the player into solver mode. SetupDecks picks two different
 * decks, one as the opponent and one as the player. Each reported win or loss updates both decks'
 * Elo, then sets up and starts the next match.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoBattler : MonoBehaviour
{
	public static AutoBattler instance;
	public List<MissionData> missions;
	public GamePlayer player;
	public bool isPlayingMission;
	private MissionData deck1;
	private MissionData deck2;
	/// <summary>
	/// Scale of the rating change: a rating moves by kFactor times (score - expected), so by at
	/// most 32 per game.
	/// </summary>
	public int kFactor = 32;

	private void Awake()
	{
		AutoBattler.instance = this;
		MyUtils.Log("**** Loading all decks", false);
		foreach (Object @object in Resources.LoadAll("Decks"))
		{
			GameObject gameObject = (GameObject)@object;
			MyUtils.Log("Loaded deck " + @object, false);
			if (gameObject)
			{
				MissionData component = gameObject.GetComponent<MissionData>();
				if (component)
				{
					this.missions.Add(component);
				}
			}
		}
		this.player.solverMode = true;
	}

	public void Start()
	{
		this.SetupDecks();
		this.player.StartBattle();
	}

	public void SetupDecks()
	{
		int index1;
		int index2;
		// Needs at least two missions. With only one, no distinct pair exists and this loop does
		// not end.
		do
		{
			index1 = UnityEngine.Random.Range(0, this.missions.Count);
			index2 = UnityEngine.Random.Range(0, this.missions.Count);
		}
		while (index1 == index2);
		this.deck1 = this.missions[index1];
		this.deck2 = this.missions[index2];
		this.deck1.BuildOpponentDeck(0);
		// Deck 2 plays as the player, so the player's hero is switched to it before its deck is
		// built.
		Player.instance.m_selectedHero = this.deck2.opponentHero;
		this.deck2.BuildPlayerDeck();
	}

	public void NotifyWin()
	{
		// NotifyWin passes false because p1Winner being true means the opponent won.
		this.EloCalc(false);
		this.SetupDecks();
		this.player.StartBattle();
	}

	public void NotifyLoss()
	{
		this.EloCalc(true);
		this.SetupDecks();
		this.player.StartBattle();
	}

	private void EloCalc(bool p1Winner)
	{
		// Expected score is 10^(r/400) divided by the sum for both players. For example, 1400 vs
		// 1200 gives 3162 and 1000, so the expected scores are 0.76 and 0.24. A player win with k
		// = 32 then gives 1407 and 1192 after int truncation.
		float playerTransformed = Mathf.Pow(10f, (float)((int)Player.instance.eloScore) / 400f);
		float opponentTransformed = Mathf.Pow(10f, (float)((int)Player.opponentInstance.eloScore) / 400f);
		float playerExpected = playerTransformed / (playerTransformed + opponentTransformed);
		float opponentExpected = opponentTransformed / (playerTransformed + opponentTransformed);
		MyUtils.Log(string.Concat(new object[]
		{
			"p1 transformed = ",
			playerTransformed,
			" expected = ",
			playerExpected
		}), false);
		MyUtils.Log(string.Concat(new object[]
		{
			"p2 transformed = ",
			opponentTransformed,
			" expected = ",
			opponentExpected
		}), false);
		float playerScore;
		float opponentScore;
		if (!p1Winner)
		{
			playerScore = 1f;
			opponentScore = 0f;
		}
		else
		{
			playerScore = 0f;
			opponentScore = 1f;
		}
		float playerNewElo = (int)Player.instance.eloScore + (float)this.kFactor * (playerScore - playerExpected);
		float opponentNewElo = (int)Player.opponentInstance.eloScore + (float)this.kFactor * (opponentScore - opponentExpected);
		// Ratings never drop below 400, matching the arena floor.
		if (playerNewElo < 400f)
		{
			playerNewElo = 400f;
		}
		if (opponentNewElo < 400f)
		{
			opponentNewElo = 400f;
		}
		// Results are written to the deck prefabs found by missionName. deck1, the opponent, gets
		// the opponent's rating, and deck2 gets the player's.
		string path = "Decks/" + this.deck1.missionName;
		GameObject gameObject = (GameObject)Resources.Load(path);
		MissionData component = gameObject.GetComponent<MissionData>();
		component.eloScore = (int)opponentNewElo;
		path = "Decks/" + this.deck2.missionName;
		gameObject = (GameObject)Resources.Load(path);
		component = gameObject.GetComponent<MissionData>();
		component.eloScore = (int)playerNewElo;
	}
}

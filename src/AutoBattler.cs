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
		do
		{
			index1 = UnityEngine.Random.Range(0, this.missions.Count);
			index2 = UnityEngine.Random.Range(0, this.missions.Count);
		}
		while (index1 == index2);
		this.deck1 = this.missions[index1];
		this.deck2 = this.missions[index2];
		this.deck1.BuildOpponentDeck(0);
		Player.instance.m_selectedHero = this.deck2.opponentHero;
		this.deck2.BuildPlayerDeck();
	}

	public void NotifyWin()
	{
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
		float num = Mathf.Pow(10f, (float)((int)Player.instance.eloScore) / 400f);
		float num2 = Mathf.Pow(10f, (float)((int)Player.opponentInstance.eloScore) / 400f);
		float num3 = num / (num + num2);
		float num4 = num2 / (num + num2);
		MyUtils.Log(string.Concat(new object[]
		{
			"p1 transformed = ",
			num,
			" expected = ",
			num3
		}), false);
		MyUtils.Log(string.Concat(new object[]
		{
			"p2 transformed = ",
			num2,
			" expected = ",
			num4
		}), false);
		float num5;
		float num6;
		if (!p1Winner)
		{
			num5 = 1f;
			num6 = 0f;
		}
		else
		{
			num5 = 0f;
			num6 = 1f;
		}
		float num7 = (int)Player.instance.eloScore + (float)this.kFactor * (num5 - num3);
		float num8 = (int)Player.opponentInstance.eloScore + (float)this.kFactor * (num6 - num4);
		if (num7 < 400f)
		{
			num7 = 400f;
		}
		if (num8 < 400f)
		{
			num8 = 400f;
		}
		string path = "Decks/" + this.deck1.missionName;
		GameObject gameObject = (GameObject)Resources.Load(path);
		MissionData component = gameObject.GetComponent<MissionData>();
		component.eloScore = (int)num8;
		path = "Decks/" + this.deck2.missionName;
		gameObject = (GameObject)Resources.Load(path);
		component = gameObject.GetComponent<MissionData>();
		component.eloScore = (int)num7;
	}
}

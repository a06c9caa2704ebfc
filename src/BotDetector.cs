/*
 * Flags possible bots in two ways. Check counts repeated clicks at the exact same screen position
 * for each monitor name. CheckGameStarted compares game starts per hour since launch against a
 * threshold at random intervals. FlagAsBot raises the player's botCatches and saves.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BotDetector : MonoBehaviour
{
	public static BotDetector instance;
	public ObscuredInt botCheckTimeMin = 7200;
	public ObscuredInt botCheckTimeMax = 14400;
	public int botCheckThreshold = 40;
	/// <summary>
	/// Per monitor name: x and y hold the last click, and z holds how many times it repeated in a
	/// row.
	/// </summary>
	public Dictionary<string, Vector3> monitorData;
	private ObscuredFloat nextBotCheckTime;
	private int gameStarts;

	private void Awake()
	{
		BotDetector.instance = this;
		this.monitorData = new Dictionary<string, Vector3>();
	}

	private void Start()
	{
		this.Refresh();
	}

	private void Refresh()
	{
		// The first check comes 7200 to 14399 s after startup, because Range with ints excludes
		// the maximum.
		this.nextBotCheckTime = (float)UnityEngine.Random.Range((int)this.botCheckTimeMin, (int)this.botCheckTimeMax);
	}

	public void Check(string monitorName, float x, float y)
	{
		if (this.monitorData.ContainsKey(monitorName))
		{
			Vector3 value = this.monitorData[monitorName];
			if (x == value.x && y == value.y)
			{
				value.z += 1f;
				// The first click stores z = 0, so the seventh identical click in a row (z = 6)
				// flags and resets the count.
				if (value.z > 5f)
				{
					this.FlagAsBot();
					value.z = 0f;
				}
				this.monitorData[monitorName] = value;
			}
			else
			{
				value.x = x;
				value.y = y;
				value.z = 0f;
				this.monitorData[monitorName] = value;
			}
		}
		else
		{
			Vector3 vector;
			vector.x = x;
			vector.y = y;
			vector.z = 0f;
			this.monitorData[monitorName] = vector;
		}
	}

	public bool CheckGameStarted()
	{
		this.gameStarts++;
		// For example, 100 starts at 7200 s is 50 per hour, which is above 40, so it returns true
		// and schedules the next check. Below the threshold the time is not moved, so every later
		// start is checked.
		if (Time.time > this.nextBotCheckTime)
		{
			float time = Time.time;
			float hours = time / 3600f;
			float startsPerHour = (float)this.gameStarts / hours;
			if (startsPerHour > (float)this.botCheckThreshold)
			{
				this.nextBotCheckTime = Time.time + (float)UnityEngine.Random.Range((int)this.botCheckTimeMin, (int)this.botCheckTimeMax);
				return true;
			}
		}
		return false;
	}

	public void FlagAsBot()
	{
		MyUtils.Log("flagged as bot!", false);
		Player player = Player.instance;
		player.botCatches += 1;
		PlayerSaveManager.instance.SaveImmediately(false);
	}
}

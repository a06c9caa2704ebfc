/*
 * Shows one chest model chosen by chest type, sets up its spawners and prop, then runs timed
 * steps. The fountains start after one delay and the chest opens after another. The fountain stop
 * timer begins only once the chest has opened.
 */
using UnityEngine;
using System.Collections;

public class ChestController : MonoBehaviour
{
	public RewardTable.chestTypes chestType;
	public float openDelay = 0.5f;
	public float fountainStartDelay = 0.5f;
	public float fountainDuration = 3;

	public GameObject woodChest;
	public GameObject silverChest;
	public GameObject goldChest;
	public GameObject epicChest;
	public GameObject steelChest;
	public GameObject specialChest;

	public float[] goldSpawnDelays;
	public float[] gemSpawnDelays;

	public ObjectSpawner[] goldSpawners;
	public ObjectSpawner[] gemSpawners;
	public ObjectSpawner[] fountains;

	public GameObject specialTreasure;

	GameObject whichChest;

	// Use this for initialization
	void Start()
	{
		// turn off all chests
		woodChest.SetActive(false);
		silverChest.SetActive(false);
		goldChest.SetActive(false);
		epicChest.SetActive(false);
		steelChest.SetActive(false);
		specialChest.SetActive(false);

		// Every chest model was switched off above, so only the one picked here ends up active.
		switch (chestType)
		{
		case RewardTable.chestTypes.WOOD:
			whichChest = woodChest;
			break;
		case RewardTable.chestTypes.SILVER:
			whichChest = silverChest;
			break;
		case RewardTable.chestTypes.GOLD:
			whichChest = goldChest;
			break;
		case RewardTable.chestTypes.EPIC:
			whichChest = epicChest;
			break;
		case RewardTable.chestTypes.STEEL:
			whichChest = steelChest;
			break;
		case RewardTable.chestTypes.SPECIAL:
			whichChest = specialChest;
			break;
		}

		whichChest.SetActive(true);

		// Set gold and gem spawn delays
		float goldDelay = goldSpawnDelays[(int)chestType];
		float gemDelay = gemSpawnDelays[(int)chestType];

		for (int i = 0; i < goldSpawners.Length; i++)
		{
			goldSpawners[i].spawnDelay = goldDelay;
		}

		for (int i = 0; i < gemSpawners.Length; i++)
		{
			gemSpawners[i].spawnDelay = gemDelay;
		}

		// Unity object truth test: an unassigned or destroyed treasure counts as none, and both
		// effect components are then disabled.
		if (specialTreasure)
		{
			whichChest.GetComponent<FCProp>().m_Prefab = specialTreasure;
			whichChest.GetComponent<FCProp>().enabled = true;
			whichChest.GetComponent<FCParticle>().enabled = true;
		}
		else
		{
			whichChest.GetComponent<FCParticle>().enabled = false;
			whichChest.GetComponent<FCProp>().enabled = false;
		}

		// Both coroutines start together. With the defaults, the fountains start at 0.5 seconds
		// and stop at 0.5 + 3 = 3.5 seconds, because the stop timer waits for the open.
		StartCoroutine(DelayedOpen());
		StartCoroutine(DelayedFountainStart());
	}

	IEnumerator DelayedFountainStart()
	{
		yield return new WaitForSeconds(fountainStartDelay);
		for (int i = 0; i < fountains.Length; i++)
		{
			fountains[i].StartSpawn();
		}
	}

	IEnumerator DelayedOpen()
	{
		yield return new WaitForSeconds(openDelay);
		whichChest.SendMessage("Open");

		StartCoroutine(StopFountains());
	}
	
	IEnumerator StopFountains()
	{
		yield return new WaitForSeconds(fountainDuration);
		for(int i =0; i < fountains.Length; i++)
		{
			fountains[i].Stop();
		}

	}

	/// <summary>
	/// Stops the fountains at once; a StopFountains coroutine that is already waiting still calls
	/// Stop on them later.
	/// </summary>
	public void Stop()
	{
		for(int i =0;i < fountains.Length; i++)
		{
			fountains[i].Stop();
		}
	}

}

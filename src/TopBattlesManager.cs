/*
 * Caches the top battles fetched from the server and refetches at most once per refreshTime
 * seconds; LoadDuels clears the cache and requests new duels, which then arrive one by one through
 * AddDuel.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopBattlesManager : MonoBehaviour
{
	public static TopBattlesManager instance;
	public float lastRefreshTime = 0;
	public float refreshTime = 360;
	public int maxBattles = 100;
	public List<DuelData> duels;
	private bool started = false;

	void Awake()
	{
		instance = this;
	}

	public bool LoadDuels()
	{
		// The first call always refreshes; later calls wait until refreshTime (360 s from the
		// field initializer) has passed since the last request.
		if(!started || Time.time > lastRefreshTime + refreshTime)
		{
			started = true;
			if(duels != null)
			{
				for(int i = 0;i < duels.Count;i++)
				{
					Destroy(duels[i].gameObject);
				}
			}
			duels = new List<DuelData>();
			ServerManager.instance.TopBattles(maxBattles);
			lastRefreshTime = Time.time;
			return(true);	//Refreshed
		}
		else
		{
			return(false);	//Didn't need to refresh
		}
	}
	public void AddDuel(DuelData duel)
	{
		duels.Add(duel);
		duel.transform.SetParent(transform);
		if(TopBattlesDialog.instance)
		{
			TopBattlesDialog.instance.AddDuel(duel);
		}
	}
	public List<DuelData> GetCurrentDuels()
	{
		return(duels);
	}
}

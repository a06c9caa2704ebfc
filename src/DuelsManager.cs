using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuelsManager : MonoBehaviour {
	public static DuelsManager instance;
	public List<DuelData> duels;
	/// <summary>
	/// Refreshes bring back duels that are still on the server; IDs in this list are skipped so
	/// deleted duels do not return.
	/// </summary>
	public List<DuelData> deletedDuels; //used to track a duel that has been deleted, so it won't be added back after refresh

	bool started = false;

	public int revengeGoldReward = 150;
	public int revengeXPReward = 250;

	public int maxDuels = 10;
	public float refreshTime = 120;

	void Awake(){
		instance = this;

		duels = new List<DuelData> ();
		deletedDuels = new List<DuelData>();
	}

	public void LoadDuels(){
		
		// "Player" is treated as the name of a player without a real account, and such players
		// never poll. The started flag keeps a second refresh loop from starting.
		if (! started && Player.instance.playerName != "Player"){
			MyUtils.Log("Duels manager loading duels");
			StartCoroutine( RefreshDuels(0));
			started = true;
		}
	}

	//start a cycle that loads duels from server every X seconds
	IEnumerator RefreshDuels(float delay){
		yield return new WaitForSeconds(delay);
		ServerManager.instance.GetDuels (maxDuels);
		// Each pass starts the next one, so polling repeats every refreshTime seconds for as long
		// as this object is alive.
		StartCoroutine( RefreshDuels(refreshTime));
	}

	/// <summary>
	/// Adds a duel that came in from the server, unless it is a duplicate or was deleted before
	/// </summary>
	/// <param name="duel">Duel.</param>
	public void AddDuel(DuelData duel){
		bool found = false;

		//checking duplicates then destroying new ones so we don't update existing one
		for (int i = 0; i < duels.Count; i++){
			// A duel with a known ID, or from an attacker already listed, is dropped so only one
			// duel per attacker is kept.
			if (duels[i].duelID == duel.duelID || duels[i].attackerNameAlias == duel.attackerNameAlias){
				found = true;
				Destroy(duel.gameObject);
				break;
			}
		}

		//prevent previously deleted duels from reloading into the game 
		for (int i = 0; i < deletedDuels.Count; i++){
			if (deletedDuels[i].duelID == duel.duelID){
				found = true;
				Destroy(duel.gameObject);
				break;
			}
		}


		//add the duel to the area
		if (!found){
			duels.Add(duel);
			duel.transform.SetParent(transform);


			//then add it to the list if it is open
			if (EventsPopup.instance && EventsPopup.instance.gameObject.activeInHierarchy){
				EventsPopup.instance.AddDuel(duel);
			}
		}

		//finally update the duels count
		if (ButtonEvents.instance){
			ButtonEvents.instance.UpdateCount(EventsPopup.EventTypes.DUELS, duels.Count);
		}
	}

	public void RemoveDuel(DuelData duel){
		duels.Remove (duel);
		deletedDuels.Add (duel);
	}

	public void ClearDuels(){
		for (int i = 0; i < duels.Count; i++){
			ServerManager.instance.DeleteDuel(duels[i].duelID);
			Destroy(duels[i].gameObject);
		}

		// Deleted duels are not added to deletedDuels here, so a refresh may bring them back if
		// the server still returns them.
		duels = new List<DuelData> ();
	}
}

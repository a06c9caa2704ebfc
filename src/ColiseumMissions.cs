/*
 * Singleton that holds mission objects. Add destroys the GameObjects in the previous list, adopts
 * the new list, and reparents each entry under this object. Both static methods need Awake to have
 * set instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Stores;

public class ColiseumMissions : MonoBehaviour {


	public static ColiseumMissions instance;
	// Use this for initialization
	void Awake () {

		instance = this;

	}

	public List<MissionData> missions;


	public static void Clean(){
		if(instance.missions != null){
			for(int i = 0; i < instance.missions.Count; i++){
				
				Destroy(instance.missions[i].gameObject);
				
			}
		}
	}
	public static void Add(List<MissionData> newMissions){
		Clean();

		
		instance.missions = newMissions;
		
		for(int i = 0; i < newMissions.Count; i++){

			newMissions[i].transform.SetParent(instance.transform);
			
		}
		
	}
}

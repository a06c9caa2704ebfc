/*
 * Generates a mission from the MissionData on this GameObject.
 */
using UnityEngine;

public class RandomMission : MonoBehaviour
{
	
	public void MakeMission() {
		MyUtils.Log("making random mission...", false);
		
		RandomDungeonMaker.instance.MakeDungeon(GetComponent<MissionData>());
    }
	
}

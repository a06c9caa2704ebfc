/*
 * After a 2-second delay, gives each mission's opponent random equipment matching the opponent
 * hero's faction. eq1 is tier 0, eq3 and eq5 share one tier-1 or tier-2 pick, and eq6 is tier 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentAssigner : MonoBehaviour {
	public List<EquipmentData> excludedEquipment;

	void Start () {
		EquipmentManager.instance.Setup (false);

		StartCoroutine (Delay ());
	}

	IEnumerator Delay () {
		yield return new WaitForSeconds (2f);
		List<MissionGroup> groups = MissionManager.instance.missionGroups;
		for (int i = 0; i < groups.Count; i++) {
			for (int j = 0; j < groups[i].missions.Length; j++) {

				CardData.cardColors faction = groups[i].missions[j].opponentHero.heroRace;

				Debug.Log("processing mission - " + groups[i].missions[j].missionName);

				groups[i].missions[j].eq1 = GetEquip(0, faction);

				// Random.Range with int bounds excludes the upper bound, so this gives 1 or 2, and
				// Range(3, 4) below always gives 3.
				int tier = UnityEngine.Random.Range(1, 3);
				EquipmentData ed = GetEquip(tier, faction);
				groups[i].missions[j].eq3 = ed;
				groups[i].missions[j].eq5 = ed;

				tier = UnityEngine.Random.Range(3, 4);
				groups[i].missions[j].eq6 = GetEquip(tier, faction);
			}
		}
		Debug.Log("processing done.");
	}

	EquipmentData GetEquip (int tier, CardData.cardColors faction) {
		
		EquipmentData ed = null;

		// Up to five random draws are tried, skipping any in excludedEquipment; if all five are
		// excluded, the last draw is returned anyway.
		for (int i = 0; i < 5; i++) { 
			ed = EquipmentManager.instance.GetRandom( (CardData.cardRarities) tier, faction);
			bool found = true;
			for (int j = 0; j < excludedEquipment.Count; j++) { 
				if (ed == excludedEquipment[j]) { 
					found = false;
					break;
				}
			}
			if (found) { 
				return ed;
			}
		}
		return ed;
	}
}

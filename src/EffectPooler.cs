/*
 * Pools effect objects by prefab name: MakeEffect reuses a deactivated instance from that name's
 * list when one exists, otherwise it instantiates a new one. Recycle deactivates an effect and
 * appends it to its list. Each instance is renamed to its prefab name so that Recycle finds the
 * list key.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectPooler : MonoBehaviour {

	public static EffectPooler instance;
	Dictionary<string, List<EffectGroup>> effects;
	void Awake(){
		instance = this; 
	}

	void Start(){
		effects = new Dictionary<string, List<EffectGroup>> ();
	}

	public EffectGroup MakeEffect (EffectGroup prefab){
		EffectGroup eg;

		if (prefab.poolable) {
			if (effects.ContainsKey (prefab.name)) {
				var prefabList = effects [prefab.name];
				if (prefabList.Count > 0) {
					eg = prefabList [0];
					prefabList.RemoveAt (0);
					eg.gameObject.SetActive (true);
					eg.Play();
				} else {
					eg = Instantiate (prefab);
					eg.name = prefab.name;
				}
			} else {
				effects.Add (prefab.name, new List<EffectGroup>());

				eg = Instantiate (prefab);
				eg.name = prefab.name;
			}
		} else {
			eg = Instantiate (prefab);
			eg.name = prefab.name;
		}
		return eg;
	}

	public void Recycle (EffectGroup toRecycle){

		toRecycle.gameObject.SetActive (false);
		effects [toRecycle.name].Add (toRecycle);
	
	}
}

/*
 * Activates every toEnable object at Awake. When enableDelay is above 0.1, a coroutine does this
 * after that many seconds instead.
 */
using UnityEngine;
using System.Collections;

public class EnableOnAwake : MonoBehaviour {

	public GameObject[] toEnable;
	public float enableDelay = 0f; 

	// Use this for initialization
	void Awake () {
		
		// Delays of 0.1 s or less, such as 0.05, activate the objects at once.
		if(enableDelay > 0.1f){
			StartCoroutine(EnableDelay());
		}else{
			for(int i = 0; i < toEnable.Length; i++){
				toEnable[i].SetActive(true);
			}
		}

	}

	IEnumerator EnableDelay () {
		yield return new WaitForSeconds(enableDelay);
		for(int i = 0; i < toEnable.Length; i++){
			toEnable[i].SetActive(true);
		}
	}

}

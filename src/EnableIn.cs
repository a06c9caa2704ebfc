/*
 * Activates toEnable once enableDelay seconds have passed after Start, using a one-shot coroutine.
 */
using UnityEngine;
using System.Collections;

public class EnableIn : MonoBehaviour {

	public GameObject toEnable;
	public float enableDelay = 1f;
	// Use this for initialization
	void Start () {
	
		StartCoroutine(DoEnable(enableDelay));

	}
	
	IEnumerator DoEnable(float delay){
		yield return new WaitForSeconds(delay);

		toEnable.SetActive(true);
		
	}
}

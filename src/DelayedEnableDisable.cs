/*
 * Once delay seconds have passed after Start, a one-shot coroutine sets every target active or
 * inactive according to enable.
 */
using UnityEngine;
using System.Collections;

public class DelayedEnableDisable : MonoBehaviour {

	public GameObject[] targets;
	public float delay;
	public bool enable = true;
	// Use this for initialization
	void Start () {
	
		StartCoroutine(DelayedAction());

	}
	
	IEnumerator DelayedAction () {
		yield return new WaitForSeconds(delay);

		for(int i = 0; i < targets.Length; i++){
			targets[i].SetActive(enable);
		}
	}
	
	
}

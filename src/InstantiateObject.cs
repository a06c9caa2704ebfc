/*
 * Spawns prefab after delay seconds, shifted by offset from the prefab's own position. It ties the
 * clone's lifetime to this component: disabling hides or destroys it, enabling shows it again or
 * spawns a new one, and OnDestroy destroys it when destroyWithMe is set.
 */
using UnityEngine;
using System.Collections;

public class InstantiateObject : MonoBehaviour {

	public GameObject prefab;
	public GameObject obj;
	public bool destroyWithMe = true;
	public bool destroyWhenDisabled;
	public bool hideWithMe = true;
	public float delay;
	public Vector3 offset;


	void Start () {
		StartCoroutine(Make());

	}

	IEnumerator Make(){
		yield return new WaitForSeconds(delay);

		// Skips spawning when obj is already set, either assigned in the inspector or made by an
		// earlier call.
		if(obj == null){
			obj = (GameObject)Instantiate(prefab);

			Vector3 pos = obj.transform.position;

			pos.x += offset.x;
			pos.y += offset.y;
			pos.z += offset.z;

			obj.transform.position = pos;

		}
	}

	public void CleanUp(){
		if(obj){

			Destroy(obj);


		}
	}

	void OnDestroy(){

		if(destroyWithMe && obj){

			Destroy(obj);
		}

	}
	
	void OnDisable(){

		if(destroyWhenDisabled && obj){

			Destroy(obj);
		}else if(hideWithMe && obj){
			obj.SetActive(false);
		}
	}

	void OnEnable(){

		if(obj){
			obj.SetActive(true);
		}else{
			StartCoroutine(Make());
		}

	}


}

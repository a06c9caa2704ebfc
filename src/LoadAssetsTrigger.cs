/*
 * Exposes a public method that asks Persistent.instance to start loading, for example from a UI
 * event.
 */
using UnityEngine;

public class LoadAssetsTrigger : MonoBehaviour {
	

	public void LoadAssets(){

		Persistent.instance.StartLoading();

	}
}

/*
 * Spawns a lightning prefab at this object after a random delay between minSecs and maxSecs,
 * repeating unless playOnce, and flashes the main camera's AnimateExposure when present.
 */
using UnityEngine;
using System.Collections;

public class LightningTrigger : MonoBehaviour {

	public GameObject lightningEffectPrefab;
	public bool playOnce;
	public bool addAsChild = true;
	public float minSecs;
	public float maxSecs;

	private AnimateExposure am;


	void Start () {
	}

	void OnEnable() {
		float delay = Random.Range (minSecs, maxSecs);
		// If the main camera lacks this component, strikes still spawn without a flash.
		am = Camera.main.GetComponent<AnimateExposure>();
		StartCoroutine (Trigger(delay));
	}


	IEnumerator Trigger(float delay) {
		yield return new WaitForSeconds (delay);

		GameObject lightning = Instantiate (lightningEffectPrefab) as GameObject;
		if (addAsChild) {
			lightning.transform.SetParent (this.transform);
			lightning.transform.localPosition = Vector3.zero;
		} else {
			lightning.transform.position = this.transform.position;
		}
		float nextDelay = Random.Range (minSecs, maxSecs);

		if (!playOnce) {
			// The next strike is scheduled before the platform check, so repeats continue in
			// windowed macOS players.
			StartCoroutine (Trigger (nextDelay));
		}

		//No lightning flash in a windowed OSX player
		if (Application.platform == RuntimePlatform.OSXPlayer && !Screen.fullScreen) {
			yield break;
		}

		if (am) {
			am.enabled = true;
			am.PlayEffect ();
		}

	}
}

/*
 * Sets one Animator bool parameter on this object once, at Start.
 */
using UnityEngine;

public class AnimatorSetBool : MonoBehaviour {

	public string propertyName;
	public bool value;

	// Use this for initialization
	void Start () {
		GetComponent<Animator>().SetBool(propertyName, value);
	}
}

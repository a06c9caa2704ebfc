/*
 * Base effect: subclasses override TriggerEffect, and the base version only logs an error.
 */
using UnityEngine;

public class Effect : MonoBehaviour {

	public bool inverted;

	public virtual void TriggerEffect() {
		MyUtils.LogError ("Trying to trigger base effect class");
	}

}

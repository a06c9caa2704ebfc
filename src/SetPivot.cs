/*
 * Sets this RectTransform's pivot after a delay, 0.2 seconds by default, once the object starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetPivot : MonoBehaviour
{
	public Vector2 pivot;
	public float delay = 0.2f;

	private void Start ()
	{
		StartCoroutine( ChangePivot() );
	}

	private IEnumerator ChangePivot ()
	{
		yield return new WaitForSeconds(delay);
		GetComponent<RectTransform>().pivot = pivot;
	}
}

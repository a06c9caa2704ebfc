/*
 * On each enable, gives the ScrollRect a sideways velocity of amount to nudge it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BumpScrollRect : MonoBehaviour
{
	public float amount = 5.0f;

	void OnEnable()
	{
		ScrollRect sr = GetComponent<ScrollRect>();
		Vector2 bump;
		bump.x = amount;
		bump.y = 0.0f;
		sr.velocity = bump;
	}
}

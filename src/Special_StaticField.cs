/*
 * Keeps one static count, shared by every instance, of enter-play notifications minus leave-play
 * notifications.
 */
using UnityEngine;

public class Special_StaticField : MonoBehaviour {

	public static int zapBonusDamage;

	public void OnCardEnteredPlay () {
		zapBonusDamage++;
	}

	public void OnCardLeftPlay () {
		zapBonusDamage--;
	}
}

/*
 * Registers this text as the persistent player's gold display and starts its counter at the
 * current gold total.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldIconText : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		var theText = GetComponent<TMPro.TextMeshProUGUI>();
		Persistent.instance.player.goldText = theText;
		var theGold = Persistent.instance.player.gold;
		theText.GetComponent<TextCounterActive>().SetStartingValue(theGold);
	}
	
}

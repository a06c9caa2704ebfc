/*
 * Registers this text as the persistent player's gems display and starts its counter at the
 * current gem total.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemsIconText : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		var theText = GetComponent<TMPro.TextMeshProUGUI>();
		Persistent.instance.player.gemsText = theText;
		var theGems = Persistent.instance.player.gems;
		theText.GetComponent<TextCounterActive>().SetStartingValue(theGems);
	}
	
}

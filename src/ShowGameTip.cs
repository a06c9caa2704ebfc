/*
 * Shows the current game tip in this object's text on start, optionally advancing to the next tip
 * first, and restarts an attached typewriter.
 */
using UnityEngine;
using TMPro;

public class ShowGameTip : MonoBehaviour {

	public bool advanceTip = false;

	void Start() {
		if (advanceTip) {
			GameTips.instance.NextTip();
		}
		GetComponent<TextMeshProUGUI>().text = GameTips.instance.GetTip();
		Typewriter tw = GetComponent<Typewriter>();
		if (tw) {
			tw.Reset();
		}
	}

}

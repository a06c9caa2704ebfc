/*
 * Writes a slider value rounded to two decimals into the Text component, e.g. 0.4567 becomes 0.46.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]
public class ShowSliderValue : MonoBehaviour {

	public void UpdateLabel(float value) {
		Text textCom = GetComponent<Text> ();
		if (textCom != null) {
			textCom.text = (Mathf.RoundToInt (value * 100) / 100f).ToString();
		}
	}
}

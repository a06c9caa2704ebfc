using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderValueTMP : MonoBehaviour
{
	public TextMeshProUGUI sliderText;
		
	/// <summary>
	/// Falls back to a text on this object when none is assigned.
	/// </summary>
	void Awake() {		
		if (sliderText == null) {
			sliderText = GetComponent<TextMeshProUGUI>();
		}
	}

	public void UpdateLabel(float value) {		
		TextMeshProUGUI text = sliderText;
		if (text != null) {
			// Rounds to two decimals: 0.456 is shown as 0.46.
			text.text = ((Mathf.RoundToInt(value * 100) / 100f)).ToString();
		}
	}
}

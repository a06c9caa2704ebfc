/*
 * Writes the slider's value into the Text on the same object; ValueChanged must be called on each
 * change, as nothing here subscribes to the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFromSliderValue : MonoBehaviour
{

	public Slider targetSlider;
	private Text textComponent;

	void Awake()
	{
		textComponent = GetComponent<Text>();
	}

	public void ValueChanged()
	{
		float sliderValue = targetSlider.value;
		textComponent.text = sliderValue.ToString();
	}

}

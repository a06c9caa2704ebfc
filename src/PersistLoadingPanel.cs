/*
 * A loading panel with a progress slider. Show sets the slider range to eight steps and raises the
 * panel over a modal block, and each UpdateStep call sets the label and advances the slider one
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersistLoadingPanel : MonoBehaviour {

	public static PersistLoadingPanel instance;
	public ModalBlock modalBlock;
	public TMPro.TextMeshProUGUI loadingText;
	public Slider loadingSlider;
	int currentStep;
	int numSteps;

	void Awake () {
		// The last instance to run Awake becomes the static instance.
		instance = this;
	}

	public void Show(){
		numSteps = 8;
		loadingSlider.maxValue = numSteps;
		modalBlock.gameObject.SetActive(true);
		ModalBlock.instance.Show(false);
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling();
	}

	public void UpdateStep(string statusText){
		loadingText.text = statusText;

		currentStep++;
		loadingSlider.value = currentStep;

	}

	public void UpdateStatusText(string newText){
		loadingText.text = newText;
	}
}

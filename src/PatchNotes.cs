/*
 * Shows the notes text asset in a scroll view, replacing each right single quotation mark with a
 * plain apostrophe, and starts scrolled to the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatchNotes : MonoBehaviour {
	
	public TMPro.TextMeshProUGUI notesText;
	public TextAsset notesFile;

	// Use this for initialization
	void Start () {
		string textToDisplay = notesFile.text;
		string resultText = string.Empty;
		for(int i = 0; i < textToDisplay.Length; i++){
			char c = textToDisplay[i];
			if(c == '’'){
				resultText += "'";
			} else {
				resultText += c;
			}
		}

		notesText.text = resultText;
		ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();
		// A normalized position of 1 is the top, and StopMovement clears any leftover scroll
		// inertia.
		scrollRect.verticalNormalizedPosition = 1;
		GetComponentInChildren<ScrollRect>().StopMovement();
	}
}

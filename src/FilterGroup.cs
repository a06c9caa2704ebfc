/*
 * Highlights one faction filter tab: the glow at the chosen index and its parent tab are selected,
 * all others are deselected, and the collection viewer then filters by that index; Start selects
 * index 0.
 */
using UnityEngine;

public class FilterGroup : MonoBehaviour
{

	public GameObject[] particleGlows;

	// Use this for initialization
	void Start ()
	{
		SelectColor(0);
	}

	public void SelectColor (int color) {

		for (int i=0;i<particleGlows.Length;i++) {
			if (i != color) {
				particleGlows[i].SetActive(false);
				particleGlows[i].transform.parent.GetComponent<FactionTab>().Deselect();
			}
			else {
				particleGlows[i].SetActive(true);
				particleGlows[i].transform.parent.GetComponent<FactionTab>().Select();
			}
		}

		CollectionViewer.instance.SelectColor(color);

	}

	
}

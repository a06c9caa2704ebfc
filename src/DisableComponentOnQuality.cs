/*
 * Destroys componentToDisable at Awake when the quality level index is below minQuality.
 */
using UnityEngine;

public class DisableComponentOnQuality : MonoBehaviour {

	public Component componentToDisable;
	public int minQuality = 2;

	void Awake () {
	
		int q = QualitySettings.GetQualityLevel();

		if(q < minQuality){

			Destroy(componentToDisable);
		}
	
	}

}

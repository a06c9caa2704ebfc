/*
 * Deactivates the GameObject at Awake when the quality level index is below disableOnQualityBelow.
 */
using UnityEngine;

public class DisableOnQualitySetting : MonoBehaviour {

	public int disableOnQualityBelow = 5;
	public void Awake(){
		
		int q = QualitySettings.GetQualityLevel();
		
		if(q < disableOnQualityBelow){
			
			gameObject.SetActive(false);
			
		}
		
	}
	
}

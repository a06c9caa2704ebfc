/*
 * At Awake, deactivates the GameObject on Android or iPhone when mode is DISABLE_ON_MOBILE. When
 * mode is DISABLE_ON_PC, it does so on every other platform, editors included.
 */
using UnityEngine;

public class MobileFeature : MonoBehaviour {

	public enum modes{ DISABLE_ON_MOBILE, DISABLE_ON_PC}
	public modes mode;
	// Use this for initialization
	void Awake () {
	
		bool mobile = false;
		
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			mobile = true;

			
		}
		
		
		switch(mode){
			
		case modes.DISABLE_ON_MOBILE:
			
			if(mobile){
				gameObject.SetActive(false);
			}
			
			break;
			
		case modes.DISABLE_ON_PC:
			
			if(mobile == false){
				gameObject.SetActive(false);

			}
			
			break;
			
			
		}

	}

}

/*
 * At Start, deactivates the GameObject when the flag for the current global.gameMode is set. Each
 * mode checks only its own flag, and a mode without a case leaves the object active.
 */
using UnityEngine;

public class DisableOnGameMode : MonoBehaviour {

	public bool disabledForApp;
	public bool disabledForKong;
	public bool disabledForFacebook;
	public bool disabledForWeb;
	public bool disabledForWebTest;
	// Use this for initialization
	void Start () {

		switch(global.gameMode){
			
		case global.gameModes.APP:
			
			if(disabledForApp){
				gameObject.SetActive(false);
			}

			break;
			
		case global.gameModes.FACEBOOK:
			
			if(disabledForFacebook){
				gameObject.SetActive(false);
			}

			break;
			
		case global.gameModes.KONGREGATE:

			if(disabledForKong){
				gameObject.SetActive(false);
			}

			break;
			
		case global.gameModes.WEB:

			if(disabledForWeb){
				gameObject.SetActive(false);
			}
			break;

		case global.gameModes.WEBTEST:

			if(disabledForWebTest){
				gameObject.SetActive(false);
			}
			break;

		}

	}

	
}

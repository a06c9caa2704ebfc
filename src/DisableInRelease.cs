/*
 * Deactivates this GameObject in non-debug builds unless testOverride is on and global.testBuild
 * is true.
 */
using UnityEngine;

public class DisableInRelease : MonoBehaviour {

	public bool testOverride;

	// Use this for initialization
	void Awake () {
	
		if(!Debug.isDebugBuild){

			if(testOverride && global.testBuild){


			}else{
				gameObject.SetActive(false);
			}

		}

	}

}

using UnityEngine;

/// <summary>
/// Hides this object when running as a WebGL player.
/// </summary>
public class DisableInWebGL : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
		if(Application.platform == RuntimePlatform.WebGLPlayer){

			gameObject.SetActive(false);
		}

	}

}

using UnityEngine;

/// <summary>
/// Destroys its own GameObject "seconds" after Start; zero destroys it at the end of the frame.
/// </summary>
public class DestroyIn : MonoBehaviour {

	public float seconds;
	// Use this for initialization
	void Start () {
	
		Destroy(gameObject, seconds);

	}
	

}

/*
 * At Start, registers itself with LoadingPanel.instance when one exists; ready is a public flag.
 */
using UnityEngine;

public class LoadingPanelMonitor : MonoBehaviour {

	public bool ready = false;

	// Use this for initialization
	void Start () {
	
		if(LoadingPanel.instance){
			LoadingPanel.instance.Register(this);
		}

	}
	

}

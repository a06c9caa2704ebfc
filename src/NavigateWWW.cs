/*
 * Opens wwwAddress with Application.OpenURL when Navigate is called, for example from a button.
 */
using UnityEngine;

public class NavigateWWW : MonoBehaviour {

	public string wwwAddress;

	public void Navigate(){
		
		Application.OpenURL(wwwAddress);

	}

}

/*
 * Sends the player to the shop scene with a fade.
 */
using UnityEngine;

public class OutOfGemsDialog : MonoBehaviour {
	public void VisitStore(){
		LevelManager.instance.LoadLevelFade("shop");
	}
}

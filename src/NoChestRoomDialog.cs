/*
 * Button handler that loads the treasures scene with a fade.
 */
using UnityEngine;

public class NoChestRoomDialog : MonoBehaviour
{
	public void ViewTreasureButton ()
	{
		LevelManager.instance.LoadLevelFade ("treasures");
	}
}

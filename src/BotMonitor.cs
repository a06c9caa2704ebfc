/*
 * Reports the current mouse position to BotDetector under this object's monitor name, so repeated
 * identical clicks can be counted.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BotMonitor : MonoBehaviour
{
	public string monitorName;

	public void CheckClick()
	{
		Vector3 mousePosition = Input.mousePosition;
		BotDetector.instance.Check(this.monitorName, mousePosition.x, mousePosition.y);
	}
}

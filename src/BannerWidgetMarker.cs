/*
 * Swaps the image between onImage and offImage to show whether this page marker is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerWidgetMarker : MonoBehaviour 
{
	public Sprite onImage;
	public Sprite offImage;
	public Image myImage;

	public void TurnOn()
	{
		myImage.sprite = onImage;
	}

	public void TurnOff()
	{
		myImage.sprite = offImage;
	}

}

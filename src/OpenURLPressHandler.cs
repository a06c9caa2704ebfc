/*
 * Fires OnPress as soon as a pointer goes down on this element, without waiting for release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OpenURLPressHandler : MonoBehaviour, IPointerDownHandler {
	[System.Serializable]
	public class ButtonPressEvent : UnityEvent { }
	
	public ButtonPressEvent OnPress = new ButtonPressEvent();
	
	public void OnPointerDown(PointerEventData eventData)
	{
		OnPress.Invoke();
	}
}	

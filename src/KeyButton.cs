/*
 * Lets a keyboard key drive the SimpleButton on the same object: key down presses it unless it is
 * already down, and key up releases it and sends a pointer click through the EventSystem; both are
 * skipped while disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyButton : MonoBehaviour {
	public KeyCode key;
	private SimpleButton myButton;
	public static KeyButton instance;
	private bool disabled;

	// Use this for initialization
	private void Awake () {
		myButton = GetComponent<SimpleButton> ();
		instance = this;
	}
	
	// Update is called once per frame
	private void Update () {
		if (!disabled) {
			if (Input.GetKeyDown (key)) {
				if (!myButton.isDown)
					myButton.MouseDown ();
			}
			if (Input.GetKeyUp (key)) {
				myButton.MouseUp ();
				ExecuteEvents.Execute<IPointerClickHandler> (gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerClickHandler);
			}
		}
	}
	public void Disable() {
		disabled = true;
	}
	public void Enable() {
		disabled = false;
	}
}

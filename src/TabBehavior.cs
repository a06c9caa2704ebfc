/*
 * Moves keyboard focus with the Tab key. From the selected Selectable, Tab goes to the one below
 * and Shift+Tab to the one above. When there is none, focus wraps to the opposite end of the
 * navigation chain. A legacy InputField that receives focus is sent a synthetic click so it
 * activates for typing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabBehavior : MonoBehaviour {

	EventSystem system;

	void Start() {
		// The EventSystem is captured once at Start, and Update reads it every frame.
		system = EventSystem.current;
	}

	void Update() {
		if (system.currentSelectedGameObject != null) {
			if (Input.GetKeyDown(KeyCode.Tab)) {
				Selectable current = system.currentSelectedGameObject.GetComponent<Selectable>();
				if (current != null) {
					bool isShiftKeyDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
					Selectable next = (!isShiftKeyDown) ? current.FindSelectableOnDown() : current.FindSelectableOnUp();
					// Wrap-around: Tab on the last field walks up with FindSelectableOnUp until
					// none is left, landing on the top one.
					if (next == null) {
						next = current;
						Selectable newSelection;
						if (isShiftKeyDown) {
							while ((newSelection = next.FindSelectableOnDown()) != null) {
								next = newSelection;
							}
						}
						else {
							while ((newSelection = next.FindSelectableOnUp()) != null) {
								next = newSelection;
							}
						}
					}
					InputField inputfield = next.GetComponent<InputField>();
					if (inputfield != null) {
						inputfield.OnPointerClick(new PointerEventData(system));
					}

					system.SetSelectedGameObject(next.gameObject);
				}
			}
		}
	}
}

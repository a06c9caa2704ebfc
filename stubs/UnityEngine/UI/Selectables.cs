// Stand-in for Unity UI's selectables (UnityEngine.UI; the Unity engine is not here): Selectable and its Button,
// Toggle, Slider and InputField keep their values; a click on a Button calls its onClick listeners, Return in the selected
// InputField its onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

        // No navigation layout is here, so no neighbour is found.
        public Selectable FindSelectableOnDown() { return null; }
        public Selectable FindSelectableOnUp() { return null; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable { }

    public class Slider : Selectable
    {
        float min, max = 1f, current;

        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }

        // Clamped to the range, as in Unity.
        public float value { get { return current; } set { current = value < min ? min : value > max ? max : value; } }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }

        // Editing starts by selecting the field; the typing itself comes from the host or a test setting text.
        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable) Select();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        [Serializable]
        public class SubmitEvent : UnityEvent { }

        // Return in the selected field ends the edit, in the frame the key goes down.
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        void Update()
        {
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject && Input.GetKeyDown(KeyCode.Return)) onEndEdit.Invoke();
        }
    }
}

/*
 * Represents one selectable tab. Selecting it recolors its text, shows its highlight and reports
 * to the parent TabGroup, which unselects the other tabs. isEnabled is mirrored into the
 * EventTrigger, and a disabled tab ignores both Select calls.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class Tab : MonoBehaviour {

	public Color selectedColor;
	public Color normalColor;

	public AudioClip selectSound;
	public float selectVolume;

	public GameObject highlight;
	public TextMeshProUGUI text;

	public bool selected;

	public EventTrigger myTrigger;

	private bool m_enabled = true;

	public bool isEnabled {
		get {
			return m_enabled;
		}
		// Also enables or disables the EventTrigger, so myTrigger must already be set; Awake
		// assigns it.
		set {
			m_enabled = value;
			myTrigger.enabled = m_enabled;
		}
	}

	void Awake() {
		myTrigger = GetComponent<EventTrigger>();
		// A tab marked selected reports to its group in Awake. The group then uses whatever tabs
		// array it holds at that point, since it refills the array only in Start.
		if (selected) {
			text.color = selectedColor;
			highlight.SetActive(true);
			GetComponentInParent<TabGroup>().TabSelected(this);
		}
		else {
			Unselect();
		}
	}

	public void Select() {
		if (isEnabled) {
			text.color = selectedColor;
			highlight.SetActive(true);
			SoundPlayer.instance.Play(selectSound, selectVolume);
			GetComponentInParent<TabGroup>().TabSelected(this);
		}
	}

	public void SelectNoSound() {
		if (isEnabled) {
			text.color = selectedColor;
			highlight.SetActive(true);			
			GetComponentInParent<TabGroup>().TabSelected(this);
		}
	}

	/// <summary>
	/// Changes only the visuals; it does not notify the group.
	/// </summary>
	public void Unselect() {
		text.color = normalColor;
		highlight.SetActive(false);
	}
}

/*
 * Keeps one tab selected among its child Tab components. Each Tab reports its selection here, and
 * the group unselects the others. Start collects the child tabs and, unless defaultTab is -1,
 * selects it without sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class TabGroup : MonoBehaviour {

	public static TabGroup instance;

	public Tab[] tabs;

	private Tab selectedTab;

	public int defaultTab = -1;

	public void Awake() {
		instance = this;
	}

	void Start() {
		tabs = GetComponentsInChildren<Tab>();
		if (defaultTab != -1) {
			SelectTab(defaultTab, false);			
		}
	}

	public void TabSelected(Tab tab) {
		for(int i=0; i< tabs.Length; i++) {
			// Compared by reference. The reporting tab has already set its own selected look.
			if (tabs[i] != tab) {
				tabs[i].Unselect();
			}
		}
	}

	public void SelectTab(int tabIndex, bool playSound = true) {
		// Indexes past the end are ignored: 3 with three tabs does nothing.
		if (tabs.Length > tabIndex) {
			if (playSound) {
				tabs[tabIndex].Select();
			}
			else {
				tabs[tabIndex].SelectNoSound();
			}
		}
	}

	public void DefaultTab(int tabIndex) {
		if (tabs.Length > tabIndex) {
			tabs[tabIndex].SelectNoSound();			
		}
	}
}

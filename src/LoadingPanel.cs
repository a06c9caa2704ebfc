/*
 * Covers the screen until loading finishes. When monitors are registered they must all report
 * ready; with none, hideAfterLoad must be set. isHiding then makes Hide run only once.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class LoadingPanel : MonoBehaviour {
	
	public static LoadingPanel instance;
	public bool hideAfterLoad;
	bool isHiding;
	public List<LoadingPanelMonitor> panelMonitors;

	void Awake () {
		instance = this;
		panelMonitors = new List<LoadingPanelMonitor>();
	}

	public void Register(LoadingPanelMonitor monitor) {
		panelMonitors.Add(monitor);
	}

	void Update () {
		if (panelMonitors.Count > 0) { //we have one
			bool allMonitorsReady = true;
			for (int i=0; i<panelMonitors.Count; i++) {
				if (!panelMonitors[i].ready) {
					allMonitorsReady = false;
					break;
				}
			}
			if (allMonitorsReady) {
				if (!isHiding) {
					Hide();
					isHiding = true;
				}
			}
		} else {
			if (!isHiding && hideAfterLoad) {
				isHiding = true;
				Hide();
			}
		}
	}

	/// <summary>
	/// Fades out over 0.6 seconds but destroys the object after 1 second, so the fade finishes
	/// first; it also moves all animated GUI in.
	/// </summary>
	public void Hide() {
		GetComponent<CanvasGroup>().DOFade(0f, 0.6f);
		Destroy(gameObject, 1f);
		GUIAnimSystem.Instance.MoveInAll();
	}
}

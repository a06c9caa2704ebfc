/*
 * Shows the required level and hides itself at Start when the selected hero already meets it.
 */
using UnityEngine;

public class LevelLock : MonoBehaviour {
	public int minLevel;
	public TMPro.TextMeshProUGUI levelText;
	
	void Start() {
		levelText.text = "Level " + minLevel;
		if (Player.instance.selectedHero.level >= minLevel)
			gameObject.SetActive (false);
	}
}

/*
 * Animates a reward of numGems gems. Cloned gem icons fly to a destination and shrink, one per
 * coroutine step, with a sound each time, while a counter shows how many gems remain. The OK
 * button stays disabled until the last flight. With animate off, it only shows the total.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GemsReceived : MonoBehaviour {

	int gemCount = 0;

	public int numGems = 15;

	public float animTime;

	public float animDelay;

	public int gemsPerFly = 1;

	public SimpleButton okButton;

	public GameObject gemIcon;

	public Transform gemAnimDestination;

	public TMPro.TextMeshProUGUI gemCountText;

	public float endScale = 0.25f;

	public AudioClip gemSound;

	public string gemSoundName;

	public float gemSoundVolume = 0.5f;

	public bool animate = true;

	public void Awake () {
		gemSound = BundleLoader.LoadSound(gemSoundName);
	}

	public void StartAnim () {

		if (animate) {
			// Larger rewards send icons faster and with more gems per icon: 199 or more gives 4
			// per flight, 99 or more gives 2, 25 or more gives 1 every 0.05 s, and anything
			// smaller gives 1 every 0.1 s.
			if (numGems >= 199) {
				animDelay = 0.02f;
				gemsPerFly = 4;
			}
			else if (numGems >= 99) {
				animDelay = 0.02f;
				gemsPerFly = 2;
			}
			else if (numGems >= 25) {
				animDelay = 0.05f;
				gemsPerFly = 1;
			}
			else {
				animDelay = 0.1f;
				gemsPerFly = 1;
			}

			gemCount = 0;
			StartCoroutine(GemFly(0));
			okButton.Disable();
		}
		else {
			gemCountText.text = "x " + numGems.ToString();
		}
	}

	IEnumerator GemFly (float delay) {

		yield return new WaitForSeconds(delay);

		GameObject newGem = GameObject.Instantiate(gemIcon) as GameObject;
		newGem.transform.SetParent(transform, false);
		newGem.transform.position = gemIcon.transform.position;
		newGem.transform.localScale = gemIcon.transform.localScale;
		newGem.transform.DOMove(gemAnimDestination.position, animTime);
		newGem.transform.DOScale(endScale, animTime);
		Destroy(newGem, animTime);

		gemCount += gemsPerFly;
		if (gemCount < numGems) {
			StartCoroutine(GemFly(animDelay));
		}
		else
			okButton.Enable();

		// Clamped because gemsPerFly can overshoot: 201 gems at 4 per flight end at a count of
		// 204, which gives -3, shown as 0.
		var gemsRemaining = numGems - gemCount;

		if (gemsRemaining < 0) gemsRemaining = 0;

		gemCountText.text = "x" + gemsRemaining;

		SoundPlayer.instance.Play(gemSound, gemSoundVolume);

	}
}

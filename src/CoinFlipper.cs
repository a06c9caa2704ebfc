/*
 * Plays a coin flip animation and its sounds. Reset loads the counters and starts a chain of Flip
 * coroutines. Each one adds a half turn around Y and lengthens flipTime, so the coin slows. After
 * numFlips steps, FlipFinished raises flipFinished and plays the heads or tails sound. Start must
 * run first so that the three clips are loaded from BundleLoader.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CoinFlipper : MonoBehaviour {

	public int numFlips = 100;
	public float initialDelay = 1f;
	public float initialFlipTime = 0.1f;
	public float flipTimeIncrement = 0.05f;
	public GameObject toRotate;
	int m_currentFlips;
	Vector3 rotation1;
	float flipTime;


	public bool flipFinished = false;


	bool isHeads = false;
	public AudioClip flipSound;
	public string flipSoundName;
	public float flipSoundVolume;
	public AudioClip headsSound;
	public string headsSoundName;
	public float headsVolume;
	public AudioClip tailsSound;
	public string tailsSoundName;
	public float tailsVolume;

	// Use this for initialization
	void Start () {
	

		flipSound = BundleLoader.LoadSound(flipSoundName);
		headsSound = BundleLoader.LoadSound(headsSoundName);
		tailsSound = BundleLoader.LoadSound(tailsSoundName);

	}

	public void Reset () {

		flipSpeed = 2;

		rotation1 = new Vector3(0f, 180.0f, 0f);
		flipTime = initialFlipTime;
		m_currentFlips = numFlips;
		// An even numFlips selects the heads sound that FlipFinished plays.
		if(numFlips % 2 == 0){
			isHeads = true;
		}

		flipFinished = false;
		firstFlip = false;
		
		// All waits and tween durations are divided by flipSpeed; with the defaults, the first
		// flip starts after 1/2 = 0.5 s and lasts 0.1/2 = 0.05 s.
		StartCoroutine(Flip(initialDelay/flipSpeed));

	}


	bool firstFlip = false;

	int flipSpeed = 2;

	IEnumerator Flip (float delay){
		yield return new WaitForSeconds(delay);

		// firstFlip limits the flip sound to the first step after each Reset.
		if(!firstFlip){
			firstFlip = true;
			SoundPlayer.instance.Play(flipSound, flipSoundVolume, false);
		}

		
		toRotate.transform.DORotate (rotation1, flipTime/flipSpeed, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
		
		// With the defaults, flipTime becomes 0.15 after the first step, so the next wait is
		// 0.15/2 = 0.075 s.
		flipTime+=flipTimeIncrement;
		m_currentFlips--;

		if(m_currentFlips > 0){
			StartCoroutine(Flip(flipTime/flipSpeed));
		}else{
			FlipFinished();
		}
	}



	void FlipFinished(){
		flipFinished = true;
		if(isHeads){
			SoundPlayer.instance.Play(headsSound, headsVolume, false);
		}else{
			SoundPlayer.instance.Play(tailsSound, tailsVolume, false);
		}
	}

	/// <summary>
	/// Multiplies the remaining flip count by the current flipTime; for example, 10 flips left at
	/// 0.2 gives 2.
	/// </summary>
	public float TimeLeft(){
		return (float)m_currentFlips*flipTime;
	}
}

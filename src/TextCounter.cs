/*
 * Counts a TMP label from startValue to endValue over about animTime seconds, one step every
 * timePerIncrement seconds, playing the collect sound on each step. StartAnim works out the step
 * size and starts a chain of coroutines. Each NextIncrement starts the next until the target is
 * reached; it then sets countFinished.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class TextCounter : MonoBehaviour
{
	/// <summary>
	/// Static, so all counters share one sound name; each instance loads its own clip on its first
	/// StartAnim.
	/// </summary>
	public static string collectSoundName = "sfx_coin2";
	private AudioClip collectSound;
	public float collectVolume;
	public float startValue;
	public float endValue = 1000;
	private float curValue;
	public float animTime = 3f;
	private float increment = 25;
	public float timePerIncrement = 0.1f;
	public float startDelay = 0;
	public string prefix = string.Empty;
	public bool countFinished = false;
	public bool playSound = true;

	private TextMeshProUGUI myText;

	/// <summary>
	/// A nonzero delay replaces startDelay. The label is blank until the first step shows. Example:
	/// start 0, end 1000, animTime 3, timePerIncrement 0.1 gives 30 steps of about 33.3.
	/// </summary>
	public void StartAnim(float delay = 0)
	{
		if(collectSound == null)
		{
			collectSound = BundleLoader.LoadSound(collectSoundName);
		}
		if(delay != 0)
		{
			startDelay = delay;
		}
		myText = GetComponent<TextMeshProUGUI>();
		curValue = startValue;
		myText.text = curValue.ToString();
		float toVal = animTime / timePerIncrement;
		increment = (endValue - startValue) / toVal;
		myText.text = string.Empty;
		StartCoroutine(NextIncrement(startDelay));
	}
	 

	IEnumerator NextIncrement(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(collectSound && playSound)
		{
			SoundPlayer.instance.Play(collectSound, collectVolume);
		}
		// The shown number is truncated toward zero, not rounded.
		curValue += increment;
		int intValue = (int)curValue;
		// A value at or past endValue, in the direction of the count, stops it, so it always clamps to endValue.
		if (increment >= 0 ? curValue >= endValue : curValue <= endValue)
		{
			curValue = endValue;
			intValue = (int)curValue;
			myText.text = prefix + intValue.ToString();
			countFinished = true;
			yield break;
		} else
		{
			myText.text = prefix + intValue.ToString();
			StartCoroutine(NextIncrement(timePerIncrement));
		}
	}

}

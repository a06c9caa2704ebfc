/*
 * Plays an audio clip through the shared SoundPlayer after a delay, loading it by name through
 * BundleLoader when none is assigned, and skipping quick repeats of the same clip.
 */
using UnityEngine;
using System.Collections;

public class Effect_PlaySound : Effect {

	public bool playOnStart = true;
	public AudioClip audioClip;
	public string clipName;
	public float volume = 0.5f;
	public float delay;
	public float pitchVariance = 0.1f;
	public bool avoidStacking = true;
	public bool useReverb;

	/// <summary>
	/// Static, so repeats are detected across every sound effect instance, not just this one.
	/// </summary>
	private static AudioClip lastSound;
	private static float lastSoundTime;

	// Use this for initialization
	void Start () {
		if (playOnStart) {
			TriggerEffect ();
		}
	}

	public override void TriggerEffect() {
		if (audioClip == null && clipName != string.Empty) {
			audioClip = BundleLoader.LoadSound (clipName);
		}
		if (audioClip == null) {
			MyUtils.LogWarning (gameObject.ToString() + " does not have an audio clip assigned");
		}

		StartCoroutine(DelayedPlay());
	}
	IEnumerator DelayedPlay() {
		yield return new WaitForSeconds (delay);

		// E.g. if a clip played at 1.0s, a request for the same clip at 1.1s is dropped, since 1.1
		// < 1.25.
		if (avoidStacking && lastSound == audioClip && Time.time < lastSoundTime + 0.25f) {
			yield break;
		}

		if (audioClip) {
			SoundPlayer.instance.Play (audioClip, volume, useReverb);
			lastSound = audioClip;
			lastSoundTime = Time.time;
		} else {
			MyUtils.LogWarning (gameObject.name + " does not have an audio clip assigned!");
		}
	}

}

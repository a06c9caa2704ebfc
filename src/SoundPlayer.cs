using UnityEngine;
using System.Collections;

/// <summary>
/// Shared player for one-shot sound effects. Volumes are capped at maxVolume unless the caller
/// overrides the cap. A null clip (a sound missing from the bundle) plays nothing.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public static SoundPlayer instance;
    public AudioSource audioSource;
    public AudioSource reverbSource;    // optional; plays with useReverb, else audioSource is used
    public float maxVolume = 1f;

    void Awake()
    {
        instance = this;
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    public void Play(AudioClip clip, float volume, bool useReverb = false, bool overrideMaxVolume = false)
    {
        if (clip == null)
        {
            return;
        }
        if (!overrideMaxVolume && volume > maxVolume)
        {
            volume = maxVolume;
        }
        AudioSource source = (useReverb && reverbSource != null) ? reverbSource : audioSource;
        source.PlayOneShot(clip, volume);
    }

    public void Play(string clipName, float volume)
    {
        Play(BundleLoader.LoadSound(clipName), volume);
    }

    public void PlayDelayed(AudioClip clip, float volume, float delay, bool useReverb = false)
    {
        if (clip == null)
        {
            return;
        }
        StartCoroutine(PlayAfter(clip, volume, delay, useReverb));
    }

    IEnumerator PlayAfter(AudioClip clip, float volume, float delay, bool useReverb)
    {
        yield return new WaitForSeconds(delay);
        Play(clip, volume, useReverb);
    }
}

/*
 * Loads the clip named clipName at Start and plays it once through SoundPlayer at volume, right
 * away or after delay seconds.
 */
using UnityEngine;
using System.Collections;

public class PlayOneShot : MonoBehaviour {

    public string clipName;                    
    public float delay;
    AudioClip clip;
    public float volume = 0.5f;	

	// Use this for initialization
	void Start () 
    {
        clip = BundleLoader.LoadSound(clipName);
        // A delay of zero or less plays in the same frame without starting a coroutine.
        if (delay > 0)
        {
            StartCoroutine(PlayDelayed());
        }
        else
        {
            SoundPlayer.instance.Play(clip, volume);
        }
	}

    IEnumerator PlayDelayed()
    {
        yield return new WaitForSeconds(delay);
        SoundPlayer.instance.Play(clip, volume);
    }
}

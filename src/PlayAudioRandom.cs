/*
 * Repeatedly plays a random clip from sounds at its matching volume through SoundPlayer, waiting a
 * random time between minRepeatDelay and maxRepeatDelay seconds before each play.
 */
using UnityEngine;
using System.Collections;

public class PlayAudioRandom : MonoBehaviour 
{
    public AudioClip[] sounds;                    // for multiple pick randoms or use all
    public float[] volumes;
    public float minRepeatDelay = 5;
    public float maxRepeatDelay = 25;

	// Use this for initialization
	void Start () 
    {
        float delay = Random.Range(minRepeatDelay, maxRepeatDelay);
        StartCoroutine(PlaySound(delay));
	}


    IEnumerator PlaySound(float delay)
    {
        yield return new WaitForSeconds(delay);

        int whichSound = Random.Range(0, sounds.Length);
        SoundPlayer.instance.Play(sounds[whichSound], volumes[whichSound]);

        float nextDelay = Random.Range(minRepeatDelay, maxRepeatDelay);
        // Each coroutine starts the next before it ends, so the loop runs until the object's
        // coroutines are stopped.
        StartCoroutine(PlaySound(nextDelay));
    }

}

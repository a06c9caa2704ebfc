/*
 * Plays audio clips through the shared SoundPlayer each time the object is enabled, either one
 * random clip or all of them. Clips come from the inspector array or, when clipNames has entries,
 * are loaded by name in Awake, replacing that array. Each clip plays in its own coroutine after
 * its matching entry in delays, at the volume with the same index.
 */
#define USE_LOGS

using UnityEngine;
using System.Collections;

public class PlayAudio : MonoBehaviour
{
    public bool pickRandom;
    public AudioClip[] clips;   // for multiple pick randoms or use all
    public string[] clipNames;
    public float[] volumes;
    public float[] delays;
    public bool reverb;

    void Awake()
    {
        // Names take priority: any clipNames entry rebuilds clips to the same length, and an empty
        // name leaves its slot null, which PlaySound later reports as not defined.
        if (clipNames.Length > 0)
        {
            clips = new AudioClip[clipNames.Length];
            for (int i=0; i<clipNames.Length; i++)
            {
                if (clipNames[i] != string.Empty)
                {
                    clips[i] = BundleLoader.LoadSound(clipNames[i]);                                        
                }
            }
        }
    }

    void OnEnable()
    {
        // Because this runs on each enable, switching the object off and on plays the sounds
        // again.
        if (pickRandom)
        {
            // The integer overload excludes the max, so three clips give 0 to 2; with no clips it
            // yields 0, which PlaySound rejects with a warning.
            int choice = Random.Range(0, clips.Length);
            StartCoroutine(PlaySound(choice));
        }
        else        // play all of them
        {
            for (int i = 0; i < clips.Length; i++)
            {
                StartCoroutine(PlaySound(i));
            }
        }
    }

    IEnumerator PlaySound(int whichSound)
    {
        if (clips.Length > whichSound && clips[whichSound] != null)
        {
            // A clip with no delay entry waits only until the end of the frame.
            if (delays.Length > whichSound)
            {
                yield return new WaitForSeconds(delays[whichSound]);
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }

            // Resetting the shared source's pitch keeps any earlier pitch change on it from
            // carrying over.
            SoundPlayer.instance.audioSource.pitch = 1;      // pitch back to 1

            // A missing volume entry for this index skips playback with a warning instead of
            // throwing.
            if (clips.Length > whichSound && volumes.Length > whichSound && clips[whichSound] != null && volumes.Length > whichSound)
            {
                SoundPlayer.instance.Play(clips[whichSound], volumes[whichSound], reverb);
            }
            else
            {
                MyUtils.LogWarning("Unable to play audio - incorrect parameters", false);
            }
        }
        else
        {
            MyUtils.LogWarning(gameObject.name + " cannot play clip # " + whichSound + " as it's not defined.", false);
        }

    }
}

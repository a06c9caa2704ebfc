/*
 * At Start, shifts the AudioSource pitch by a random amount within plus or minus randomizeAmount
 * of its current value, or logs a warning when no AudioSource is present.
 */
using UnityEngine;

public class RandomizePitch : MonoBehaviour 
{
    public float randomizeAmount = 0.5f;
    

    void Start()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source)
        {
            float pitch = GetComponent<AudioSource>().pitch;
            pitch += Random.Range(-randomizeAmount, randomizeAmount);
            GetComponent<AudioSource>().pitch = pitch;
        }
        else
        {
            MyUtils.LogWarning(gameObject.name + " unable to randomize pitch - no audio source", false);
        }
    }
}

/*
 * At Start, loads the clip named soundName into this object's AudioSource and plays it when
 * autoPlay is set.
 */
using UnityEngine;

public class SoundLoader : MonoBehaviour 
{
    public string soundName;
    public bool autoPlay = true;

	void Start () 
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = BundleLoader.LoadSound(soundName);

        if(autoPlay)
        {
            source.Play();
        }
	}
}

/*
 * Plays background music from the "music" asset bundle through a single AudioSource, reachable
 * through the static instance. Awake finds the AudioSource and sets the instance. Start restores
 * the saved volume and the Music_Off flag and, when pickRandom is set, picks a random track index,
 * but it starts no playback. PlayTrack loads a clip by name from trackNames. ToggleMusic flips and
 * saves the off flag, and FadeOut runs a chain of coroutines that lowers the volume step by step.
 * playWhichTrack and isPlaying are shared by all of these, and the StopAllCoroutines call in
 * PlayTrack cancels any fade in progress.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour
{
    public static MusicPlayer instance;
	public AudioClip currentTrack;
	public string[] trackNames;	
	public float[] volumes;
    /// <summary>
    /// -1 means no track has been chosen; PlayTrack loads nothing for any negative index.
    /// </summary>
    private int playWhichTrack = -1;
	public bool pickRandom = true;
	private float m_musicVolume = 0.5f;
	public AudioSource audioSource;
	public bool musicOff = false;
    public bool isPlaying = false;
	
	public float musicVolume
	{
		get{return m_musicVolume;}
		set
		{
			m_musicVolume = value;
			// Writes through to the AudioSource at once, so it needs audioSource assigned, which
			// Awake does.
			audioSource.volume = m_musicVolume;
		}
	}
	
    void Awake ()
    {
		if(audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
        instance = this;
    }

    void Start ()
    {
        MyUtils.Log("Music player starting up");
        if (PlayerPrefs.HasKey ("MusicVolume")) 
		{
			m_musicVolume = PlayerPrefs.GetFloat ("MusicVolume");
		} else {
			// The default goes through the property so it also reaches the AudioSource; the
			// saved-value branch writes only the field and relies on the assignment below.
			musicVolume = 0.4f;
		}

		audioSource.volume = m_musicVolume;

		if (pickRandom)
        {

            // The int overload excludes the upper bound, so three names give 0, 1 or 2.
            playWhichTrack = Random.Range(0, trackNames.Length);
        }

        if (PlayerPrefs.HasKey("Music_Off"))
        {
            int val = PlayerPrefs.GetInt("Music_Off");
            if (val == 1)
            {
                musicOff = true;
            }
        }
	}

    public void Restart()
    {
        MyUtils.Log("Restarting current track");
        isPlaying = false;
        PlayTrack(playWhichTrack);
    }


    public void PlayTrack(int whichTrack)
    {
        // Replaying the same track cancels a running fade and restores the volume the fade may
        // have lowered; the clip is then reloaded below anyway.
        if (isPlaying && (playWhichTrack == whichTrack))
        {
            MyUtils.LogWarning("track is already playing!");
            StopAllCoroutines();
            audioSource.volume = m_musicVolume;
        }

        MyUtils.Log("Music player playing track "+ whichTrack);


        playWhichTrack = whichTrack;
		StopAllCoroutines ();
		if (whichTrack >= 0) 
		{
			if (!musicOff) 
			{
				audioSource.Stop ();
                AssetBundle musicBundle = BundleLoader.instance.GetBundle("music");
                // If the bundle is not available, nothing plays and isPlaying keeps its old value,
                // but playWhichTrack already holds the new index.
                if (musicBundle)
                {
                    audioSource.clip = musicBundle.LoadAsset<AudioClip>(trackNames[whichTrack]);
                    audioSource.volume = m_musicVolume;
                    audioSource.Play();
                    isPlaying = true;
                }
			}
		}
	}

    public int TrackPlaying()
    {
        return playWhichTrack;
    }

    public void ToggleMusic()
	{
        MyUtils.Log("Music player toggling music");
        if (musicOff)
		{
			musicOff = false;
			// Resumes the remembered track; if the index is -1, nothing starts.
			PlayTrack (playWhichTrack);
			PlayerPrefs.SetInt("Music_Off", 0);
		} else {
			musicOff = true;
			PlayerPrefs.SetInt ("Music_Off", 1);			
			audioSource.Stop ();
            isPlaying = false;
        }
	}

    public void FadeOut(float time)
    {
        StopAllCoroutines();
        // There are ten steps, each time/10 seconds long, and each removes a tenth of the starting
        // volume: time 2 at volume 0.5 gives steps of 0.2 s that remove 0.05 each.
        float fadeAmount = 10f;
        float delay = time / fadeAmount;
        float amount = audioSource.volume / fadeAmount;
        StartCoroutine(FadeStep(delay, amount));
        
    }

    IEnumerator FadeStep(float delay, float fadeAmount)
    {
        yield return new WaitForSeconds(delay);
        audioSource.volume -= fadeAmount;

        // The <= test and the zeroing handle a float remainder that does not land exactly on zero.
        if(audioSource.volume <= 0f)
        {
            audioSource.volume = 0f;
            isPlaying = false;
            audioSource.Stop();
            // Restores the configured level after stopping, so the source is not left at zero.
            audioSource.volume = m_musicVolume;
        } else
        {
            StartCoroutine(FadeStep(delay, fadeAmount));
        }
    }
}

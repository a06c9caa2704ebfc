// Stand-in for Unity's audio (the Unity engine is not here): nothing is heard; sources and the listener keep their
// values.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { }
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { Engine.ResetHooks += () => volume = 1f; }

        public static float volume { get; set; } = 1f;
    }
}

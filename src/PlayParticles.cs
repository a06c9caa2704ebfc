/*
 * Starts a set of particle systems, plus any enabled AudioSource on each, after startDelay
 * seconds. It can then end them lifetime seconds after that, either by destroying the object or by
 * stopping the systems. Play runs at Start when playOnStart is set, or can be called from
 * elsewhere; Reset cancels pending timers and starts over.
 */
using UnityEngine;
using System.Collections;

public class PlayParticles : MonoBehaviour 
{
    public float startDelay;
    public float lifetime;
    public ParticleSystem[] particles;
    public bool playOnStart;    
    public bool destroyWhenFinished = true;


    void Start()
    {
        if(particles == null || particles.Length == 0)
        {
            // With nothing assigned, the particle systems on this same object are used.
            particles = GetComponents<ParticleSystem>();
        }

        if(playOnStart)
        {
            Play();
        }
    }

    public void Play()
    {
        StartCoroutine(DelayedStart());

        // A lifetime of zero or less leaves the systems running until something else stops them.
        if(lifetime > 0)
        {
            if(destroyWhenFinished)
            {
                StartCoroutine(DelayedDestroy());
            }
            else
            {
                StartCoroutine(DelayedStop());
            }
        }
    }
    
    public void Reset()
    {
        // Stopping all coroutines cancels both a pending start and a pending destroy or stop, so
        // timing restarts from this call.
        StopAllCoroutines();        
        Play();
    }

    IEnumerator DelayedStart()
    {
        yield return new WaitForSeconds(startDelay);

        foreach (ParticleSystem ps in particles)
        {
            ps.Play();

            AudioSource asp = ps.GetComponent<AudioSource>();
            if (asp && asp.enabled)
            {
                asp.Play();
            }
        }
    }

    IEnumerator DelayedDestroy()
    {
        // Timed from the Play call, e.g. startDelay 1 and lifetime 3 destroy the object 4 seconds
        // after Play.
        yield return new WaitForSeconds(lifetime + startDelay);

        Destroy(gameObject);
    }

    IEnumerator DelayedStop()
    {
        yield return new WaitForSeconds(lifetime + startDelay);

        foreach (ParticleSystem ps in particles)
        {
            ps.Stop();
        }
    }
}

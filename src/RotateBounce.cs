/*
 * Rocks the object back and forth with tweens, each step rotating by rotationDelta and the next by
 * its negative. Each step lasts rotationTime scaled by a random factor within variance. The next
 * step starts after that duration plus a similarly varied bounceDelay. Steps stop after
 * maxBounces, or continue indefinitely when it is zero.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class RotateBounce : MonoBehaviour 
{
    public Vector3 rotationDelta;
    public float rotationTime;
    public float variance;
    public float rotVariance;
    public int maxBounces;							// 0 for unlimited
    int numBounces;
    bool returning;
    public bool local;
    public Ease animationEase;

	public float bounceDelay = 0.2f;	// delay between return and new bounce

	public void Start () 
    {
        StartCoroutine(StartRotate(0));
	}

    IEnumerator StartRotate(float delay)
    {
        yield return new WaitForSeconds(delay);

        // e.g. rotationTime 2 and variance 0.1 give durations between 1.8 and 2.2 seconds.
        float nextDelay = rotationTime * (Random.Range(1 - variance, 1 + variance));

        if(local)
        {
            if(returning)
            {
                transform.DOLocalRotate(-rotationDelta, nextDelay, RotateMode.LocalAxisAdd).SetEase(animationEase);
            }
            else
            {
                transform.DOLocalRotate(rotationDelta, nextDelay, RotateMode.LocalAxisAdd).SetEase(animationEase);
            }
        }
        else
        {
            if (returning)
            {
                transform.DORotate(-rotationDelta, nextDelay, RotateMode.Fast).SetEase(animationEase);
            }
            else
            {
                transform.DOLocalRotate(rotationDelta, nextDelay, RotateMode.Fast).SetEase(animationEase);
            }
        }

        // numBounces counts single moves, not out-and-back pairs, so maxBounces 2 gives one swing
        // out and one back.
        returning = !returning;
        numBounces++;
        if (maxBounces > 0 && numBounces >= maxBounces)
        {
            yield break;
        }

        StartCoroutine(StartRotate(nextDelay + (bounceDelay * (Random.Range(1 - variance, 1 + variance)))));
    }
}

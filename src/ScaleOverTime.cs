/*
 * At Start, tweens the object to a uniform scale over time seconds. When bounce is set, it then
 * keeps tweening back and forth between that and the starting scale. Each tween's completion calls
 * Bounce, which flips reversed to pick the next target.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleOverTime : MonoBehaviour 
{
    float startScale;
    public float scale;
    public float time;
    public bool bounce;
    public Ease ease;

    bool reversed;

    void Start()
    {
        // Only the x component is recorded, so the return tween restores a uniform scale equal to
        // the original x.
        startScale = transform.localScale.x;

        transform.DOScale(scale, time).OnComplete(Bounce).SetEase(ease);
    }

    void Bounce()
    {
        if(bounce)
        {
            reversed = !reversed;

            if(reversed)
            {
                transform.DOScale(startScale, time).OnComplete(Bounce).SetEase(ease);
            }
            else
            {
                transform.DOScale(scale, time).OnComplete(Bounce).SetEase(ease);
            }
        }


        
    }
}

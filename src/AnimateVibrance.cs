/*
 * Ramps a Colorful Vibrance effect's Amount from valueStart by (valueEnd - valueStart) / time per
 * second. The ramp begins at Start when animateOnStart is set, or whenever Animate is called, and
 * this component removes itself once time seconds of animation have passed.
 */
using UnityEngine;

public class AnimateVibrance : MonoBehaviour
{
    public Colorful.Vibrance tColor;
    public float valueStart;
    public float valueEnd;
    public float time;
    float step;
    float timeElapsed;
    float curValue;
    public bool animateOnStart;
    bool isAnimating;

    // Use this for initialization
    void Start()
    {
        step = (valueEnd - valueStart) / time;
        curValue = valueStart;
        if (animateOnStart)
        {
            this.isAnimating = true;
        }
    }

    public void Animate()
    {
        isAnimating = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isAnimating)
        {
            return;
        }

        curValue += (step * Time.deltaTime);
        timeElapsed += Time.deltaTime;

        tColor.Amount = curValue;

        if (timeElapsed >= time)
        {
            Destroy(this);
        }

    }
}

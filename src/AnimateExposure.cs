/*
 * Ramps a Technicolor effect's Exposure linearly from valueStart toward valueEnd over time
 * seconds, starting as soon as the component starts. PlayEffect finds the effect if needed, sets
 * the rate and enables both components. Update then advances the value each frame and, once time
 * has passed, can switch both off.
 */
using UnityEngine;
using Colorful;

public class AnimateExposure : MonoBehaviour
{
    public Colorful.Technicolor tColor;
    public float valueStart;
    public float valueEnd;
    public float time;
    float step;
    float timeElapsed;
    float curValue;
    public bool disableWhenFinished = true;
    // Use this for initialization
    void Start()
    {
        PlayEffect();
    }

    public void PlayEffect()
    {
        if (tColor == null)
        {
            tColor = GetComponent<Technicolor>();
        }
        if (tColor)
        {
            tColor.enabled = true;
            this.enabled = true;
            timeElapsed = 0;
            curValue = valueStart;
            // This is a rate per second. For example, valueStart 0, valueEnd 2 and time 1 give
            // step 2, so one frame at 60 fps adds about 0.033.
            step = (valueEnd - valueStart) / time;
            curValue = valueStart;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (tColor)
        {
            curValue += (step * Time.deltaTime);
            timeElapsed += Time.deltaTime;
            // Negative values are still accumulated but never written, so Exposure keeps its last
            // non-negative value.
            if (curValue >= 0)
            {
                tColor.Exposure = curValue;
            }
            if (timeElapsed >= time)
            {
                if (disableWhenFinished)
                {
                    tColor.enabled = false;
                    this.enabled = false;
                }
            }
        }
    }
}

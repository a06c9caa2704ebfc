/*
 * Animates one float on a 2dxFX sprite effect, chosen by valueType, from startValue to endValue
 * (or back) over animTime seconds after animDelay. Reset caches the effect component and writes
 * startValue. StartAnim sets the starting value and rate, then UpdateAnim re-launches itself every
 * 0.05 s until endTime passes and snaps to the final value. With pingPong the direction flips and
 * the run repeats; otherwise it stops and can remove this component.
 */
using UnityEngine;
using System.Collections;

public class AnimateValue : MonoBehaviour {

	public enum valueTypes
	{
		DESTRUCTION,
	 	SHINY,
		BURNINGFX,
		DESTROYEDFX
	};

	public valueTypes valueType;
	public float startValue;
	public float endValue;
	public float animTime = 1;
	public bool playOnStart = true;
    /// <summary>
    /// Start clears this at quality level 2 or below. While it is false, neither Start nor Play
    /// begins an animation.
    /// </summary>
    private bool playEffect = true;
	public bool pingPong;
	public bool destroyWhenFinished;

	// References to potential components.
	_2dxFX_DesintegrationFX desintegrate;
	_2dxFX_Shiny_Reflect	 shiny;
	_2dxFX_BurningFX		 burning;
	_2dxFX_DestroyedFX		 destroyed;

	// internals.
	float curValue;
	float delta;
	float endTime;
	public float animDelay = 0;
	bool active = false;
	public bool randomStartValue = false;
	public bool backwards;

	// Use this for initialization
	void Start () {
        if (QualitySettings.GetQualityLevel() <= 2)
        {
            playEffect = false;
        }
        if (playEffect)
        {
            Reset();

            if (randomStartValue)
            {
                // The random value is picked once here. StartAnim keeps it instead of resetting
                // curValue to startValue or endValue.
                curValue = Random.Range(startValue, endValue);

            }
            if (playOnStart)
            {
                StartCoroutine(StartAnim());
            }
        }
	}

    public void Reset()
    {
        // Caches the component for the current valueType. UpdateAnim writes through these cached
        // references, so this must have run before an animation starts.
        switch (valueType)
        {
            case valueTypes.DESTRUCTION:
                desintegrate = GetComponent<_2dxFX_DesintegrationFX>();
                desintegrate.Desintegration = startValue;
                break;
            case valueTypes.SHINY:
                shiny = GetComponent<_2dxFX_Shiny_Reflect>();
                shiny.Light = startValue;
                break;
            case valueTypes.BURNINGFX:
                burning = GetComponent<_2dxFX_BurningFX>();
                burning.Colors = startValue;
                break;
            case valueTypes.DESTROYEDFX:
                destroyed = GetComponent<_2dxFX_DestroyedFX>();
                destroyed.Destroyed = startValue;
                break;
            default:
                break;
        }
    }

    public void Play()
    {
        if (this.gameObject.activeInHierarchy && playEffect)
        {
            StartCoroutine(StartAnim());
        }
    }

	IEnumerator StartAnim()
	{
		 yield return new WaitForSeconds(animDelay);
		// Calc delta.
		if (backwards)
		{
			if (!randomStartValue)
			{
				curValue = endValue;
			}

			// The rate is negated so the value travels from endValue back toward startValue.
			delta  = -((endValue - startValue) / animTime);
		}
		else
		{
			if (!randomStartValue)
			{
				curValue = startValue;
			}

			// Delta is in units per second. For example, 0 to 1 over animTime 1 gives delta 1, so
			// each 0.05 s tick adds 0.05, for about 20 ticks.
			delta  = (endValue - startValue) / animTime;
		}

		endTime = Time.time + animTime;

		// Start updating.
		active = true;
		StartCoroutine(UpdateAnim());
	}

	/// <summary>
	/// Each call handles one tick and starts a new coroutine for the next one instead of looping,
	/// so clearing active ends the chain.
	/// </summary>
	IEnumerator UpdateAnim() {
		yield return new WaitForSeconds(.05f);
		// Update value.
		curValue += (delta * 0.05f);

		switch (valueType)
		{
		case valueTypes.DESTRUCTION:
			desintegrate.Desintegration = curValue;
			break;

			case valueTypes.SHINY:
				shiny.Light = curValue;
				break;

			case valueTypes.BURNINGFX:
				burning.Colors = curValue;
				break;

		case valueTypes.DESTROYEDFX:
			destroyed.Destroyed = curValue;
			break;
		default:
			break;
		}

		// Check end of animation.
		if (Time.time > endTime)
		{
			// Writes the exact final value, since the fixed 0.05 steps can stop short of it or
			// pass it.
			switch (valueType)
			{
			case valueTypes.DESTRUCTION:
				if (backwards)
				{
					desintegrate.Desintegration = startValue;
				}
				else
				{
					desintegrate.Desintegration = endValue;
				}
				break;

			case valueTypes.SHINY:
				if (backwards)
				{
					shiny.Light = startValue;
				}
				else
				{
					shiny.Light = endValue;
				}
				break;

			case valueTypes.BURNINGFX:
				if (backwards)
				{
					burning.Colors = startValue;
				}
				else
				{
					burning.Colors = endValue;
				}
				break;

			case valueTypes.DESTROYEDFX:
				if (backwards)
				{
					destroyed.Destroyed = startValue;
				}
				else
				{
					destroyed.Destroyed = endValue;
				}
				break;
			default:
				break;
			}
			
			if (pingPong)
			{
				backwards = !backwards;
				active = false;
				// Restarting through StartAnim waits animDelay again before each ping-pong leg.
				StartCoroutine(StartAnim());
			}else{
				active = false;

				if (destroyWhenFinished)
				{
					// Removes only this component; the effect keeps its final value.
					Destroy(this);
				}
			}
		}

		if (active) {
			StartCoroutine(UpdateAnim());
		}
	}
}

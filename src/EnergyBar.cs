/*
 * Shows the player's energy as a slider and an "energy/max" label, and sets the tooltip, adding
 * the seconds left to recharge whenever energy differs from its maximum. Start draws the bar once,
 * then SlowUpdate repeats the same refresh every updateSpeed seconds while the object runs
 * coroutines. UpdateTick is public, so other code can refresh the bar at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnergyBar : MonoBehaviour
{

    public static EnergyBar instance;

    public Slider slider;

    public TextMeshProUGUI energyText;

    /// <summary>
    /// Seconds between refreshes. At 0.1 the bar updates about ten times a second.
    /// </summary>
    public float updateSpeed = 0.1f;

    public Tooltip toolTip;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateTick();
        StartCoroutine(SlowUpdate());
    }

    public void UpdateTick()
    {
        int energy = Player.instance.energy;
        int maxEnergy = Player.instance.maxEnergy;

        // The slider's range is reset on every refresh, so a change to maxEnergy takes effect. A
        // missing slider or label is skipped.
        if (slider)
        {
            slider.minValue = 0;
            slider.maxValue = maxEnergy;
            slider.value = energy;
        }

        if (energyText)
        {
            energyText.text = energy + "/" + maxEnergy;
        }

        int timeRemaining = Player.instance.EnergyNumSecondsRemaining();

        if (energy == maxEnergy)
        {
            toolTip.tooltipText = "Energy (<sprite=5>) is consumed in battles and recharges over time";
        }
        else
        {
            toolTip.tooltipText = "Energy (<sprite=5>) is consumed in battles and recharges over time\n" + timeRemaining + " seconds remaining";
        }

    }

    /// <summary>
    /// Each pass ends by starting a fresh coroutine instead of looping, which keeps the refresh
    /// repeating until the object stops.
    /// </summary>
    IEnumerator SlowUpdate()
    {
        yield return new WaitForSeconds(updateSpeed);

        int energy = Player.instance.energy;
        int maxEnergy = Player.instance.maxEnergy;

        if (slider)
        {
            slider.minValue = 0;
            slider.maxValue = maxEnergy;
            slider.value = energy;
        }

        energyText.text = energy + "/"+maxEnergy;

        int timeRemaining = Player.instance.EnergyNumSecondsRemaining();

        if ( energy == maxEnergy )
        {
            toolTip.tooltipText = "Energy (<sprite=5>) is consumed in battles and recharges over time";
        }
        else
        {
            toolTip.tooltipText = "Energy (<sprite=5>) is consumed in battles and recharges over time\n" + timeRemaining + " seconds remaining";
        }

        StartCoroutine(SlowUpdate());
    }
}

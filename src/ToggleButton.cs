using UnityEngine;

/// <summary>
/// Two-state button that swaps between an on icon and an optional off icon. It can also change a
/// child Tooltip's text to match the state. Toggle flips the state, and SetState forces it.
/// </summary>
public class ToggleButton : MonoBehaviour
{
	public UnityEngine.UI.Image icon;
	public UnityEngine.UI.Image offIcon;
	public bool startingState = true;
	public bool currentState;
	private Tooltip myTooltip;
	public string tooltipWhileOn = string.Empty;
	public string tooltipWhileOff = string.Empty;

	// Use this for initialization
	void Start()
	{
		myTooltip = GetComponentInChildren<Tooltip>();
		currentState = startingState;
		Refresh();
	}

	public void Toggle()
	{
		currentState = !currentState;
		Refresh();
	}

	void Refresh()
	{
		if (currentState)
		{
			icon.gameObject.SetActive(true);
			if (offIcon)
			{
				offIcon.gameObject.SetActive(false);
			}
			// An empty tooltip string for a state leaves the tooltip text as it was.
			if(myTooltip && tooltipWhileOn != string.Empty)
			{
				myTooltip.tooltipText = tooltipWhileOn;
			}
		}
		else
		{
			icon.gameObject.SetActive(false);
			if (offIcon)
			{
				offIcon.gameObject.SetActive(true);
			}
			if(myTooltip && tooltipWhileOff != string.Empty)
			{
				myTooltip.tooltipText = tooltipWhileOff;
			}
		}

	}

	public void SetState(bool newState)
	{
		// startingState is overwritten too, so a Start that runs later keeps the forced state.
		startingState = newState;
		currentState = newState;
		Refresh();
	}


}

/*
 * Configure copies the description into the label and the tooltip string into the linked Tooltip.
 */
using UnityEngine;
using TMPro;

public class LevelUpStat : MonoBehaviour {
	public enum statTypes {HEALTH,ARMY,SKILL};
	public statTypes statType = statTypes.HEALTH;
	public string description;
	public string tooltip;
	public Tooltip tip;
	
	public TMPro.TextMeshProUGUI descriptionText;


	public void Configure() {
		descriptionText.text = description;
		tip.tooltipText = tooltip;
	}
}

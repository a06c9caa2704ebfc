/*
 * Switches a faction tab between interactive and masked-off states, and between selected (no
 * shadow, moved last so it draws above its siblings) and deselected (shadowed, moved first).
 */
using UnityEngine;

public class FactionTab : MonoBehaviour
{

	public UnityEngine.UI.Button button;

	public GameObject disableMask;

	private RolloverHighlight rollover;

	public GameObject shadow;

	// Use this for initialization
	public void Awake ()
	{
		rollover = GetComponent<RolloverHighlight>();
	}

	public void Disable () {
		button.interactable = false;
		disableMask.SetActive(true);
		rollover.enabled = false;
	}

	public void Enable () {
		button.interactable = true;
		disableMask.SetActive(false);
		rollover.enabled = true;
	}

	public void Select () {
		shadow.SetActive(false);
		transform.SetAsLastSibling();
	}

	public void Deselect () {
		shadow.SetActive(true);
		transform.SetAsFirstSibling();
	}
		
		
	
}

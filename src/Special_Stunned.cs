using UnityEngine;

/// <summary>
/// Stuns its card for length calls of ProcessSpecial, then removes itself.
/// </summary>
public class Special_Stunned : MonoBehaviour {

	private int turns;
	public int length = 2;
	private Special mySpecial;
	private Card myCard;
	 
	// Use this for initialization
	void Start () {
		mySpecial = GetComponent<Special> ();
		myCard = mySpecial.myCard;
		turns = length;
	}
	
	public void ProcessSpecial () {
		turns--;
		// With length 2, the stun ends on the second processed turn.
		if (turns <= 0) {
			myCard.RemoveSpecial (mySpecial);
			myCard.RefreshAllIn ();
		}
	}

	void OnSpecialAdded () {
		mySpecial = GetComponent<Special> (); //Hack for: since we're going straight through and maybe not setting up mySpecial correctly, it's still null when AddSpecial runs
		myCard = mySpecial.myCard;
		mySpecial.PlaySelfEffects ();
		myCard.stunned = true;
	}

	void OnCardEnteredPlay () {
		mySpecial = GetComponent<Special> (); //Hack for: since we're going straight through and maybe not setting up mySpecial correctly, it's still null when AddSpecial runs
		myCard = mySpecial.myCard;
		mySpecial.PlaySelfEffects ();
		myCard.stunned = true;
	}

	void OnSpecialRemoved () {
		myCard.stunned = false;
	}

}

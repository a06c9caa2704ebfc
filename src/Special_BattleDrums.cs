/*
 * Keeps a per-player count in GamePlayer.battleDrums. Entering play adds one for the owner;
 * leaving play, going to the graveyard or removal of the special takes it back. drumsCleared
 * limits the exit handlers to one decrement per increment, so overlapping exit events do not
 * double-count.
 */
using UnityEngine;

public class Special_BattleDrums : MonoBehaviour {

	private int playerID;
	private Special mySpecial;
	private bool drumsCleared = true;


	void Start() {
		mySpecial = GetComponent<Special> ();

		// The owner comes from the spot when the special is placed on one, otherwise from the
		// special's playerID.
		if (mySpecial.mySpot) {
			playerID = mySpecial.mySpot.player;
		} else {
			playerID = mySpecial.playerID;
		}
	}

	public void OnCardEnteredPlay() {
		GamePlayer.instance.battleDrums [playerID]++;
		drumsCleared = false;
	}

	public void OnCardLeftPlay() {
		if (!drumsCleared) {
			GamePlayer.instance.battleDrums [playerID]--;
			drumsCleared = true;
		}
	}

	public void OnGraveyard() {
		if (!drumsCleared) {
			GamePlayer.instance.battleDrums [playerID]--;
			drumsCleared = true;
		}
	}

	public void OnSpecialRemoved() {
		if (!drumsCleared) {
			GamePlayer.instance.battleDrums [playerID]--;
			drumsCleared = true;
		}
	}
}

/*
 * Counts the damage events its owner takes during each opponent turn. Once more than maxDamages
 * have landed, each further hit has its recorded damage zeroed on the card or player. A "Resist!"
 * text appears half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Special_Resistance : MonoBehaviour {

	private Special mySpecial;
	private Card myCard;
	private Player myPlayer;

	private int damageCounter;
	public int maxDamages = 2;

	// Use this for initialization
	void Start () {
		mySpecial = GetComponent<Special> ();
		myCard = mySpecial.myCard;
		myPlayer = mySpecial.myPlayer;
	}
	
	void OnDamaged () {
		damageCounter++;
		// With maxDamages 2, the third and every later hit in that turn are resisted.
		if (damageCounter > maxDamages) {
			StartCoroutine (Bubble ());
			if (myCard) {
				myCard.lastDamageAmount = 0;
			} else if (myPlayer) {
				myPlayer.lastDamageAmount = 0;
			}
		}
	}

	void PreOpponentProcessTurn () {
		// The counter resets before each opponent turn.
		damageCounter = 0;
	}

	IEnumerator Bubble () {
		yield return new WaitForSeconds (0.5f);
		if (mySpecial) {
			GameObject bubbleText = Factory.MakeText ("Resist!");
			bubbleText.transform.position = mySpecial.mySpot.transform.position;
		}
	}
	
}

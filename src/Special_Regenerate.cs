/*
 * Heals healValue whenever it is processed, and only when current health is below the maximum. It
 * heals the owning card, or the player when the Special has no card.
 */
using UnityEngine;
using DG.Tweening;

public class Special_Regenerate : MonoBehaviour {

	private Special mySpecial;
	private Player myPlayer;

	public int healValue = 1;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
		// Automatic self effects are turned off because the card branch plays its own effect,
		// which travels to the defense value.
		mySpecial.autoSelfEffects = false;
	}
	
	public void ProcessSpecial () {
		if (mySpecial.myCard) {
			Card card = mySpecial.myCard;
			CardSpot mySpot = card.currentCardSpot;
			if (card.cardData.defense < card.cardData.maxDefense) {
				
				card.Heal (healValue, 0.5f, mySpecial, false);
				mySpecial.hadTargets = true;

				if (mySpecial.playEffects) {
					// Only the first self-effect prefab is used. It moves linearly from the spot's
					// effect position to the defense text over 0.5 seconds.
					EffectGroup effectPrefab = mySpecial.selfEffectPrefabs [0];
					EffectGroup newEffectGroup = Instantiate (effectPrefab) as EffectGroup;
					newEffectGroup.transform.position = mySpot.GetEffectPosition ();
					newEffectGroup.transform.DOMove (card.cardConfigurator.defenseValueText.transform.position, 0.5f).SetEase (Ease.Linear);
				}
			}
		} else {
			if (myPlayer == null) {
				// The player is cached on first use and reused on later calls.
				myPlayer = mySpecial.myPlayer;
			}
			if (myPlayer.health < myPlayer.maxHealth) {
				myPlayer.Heal (healValue, 0.5f, false, false);
				mySpecial.PlaySelfEffects ();
			}
		}
	}
}

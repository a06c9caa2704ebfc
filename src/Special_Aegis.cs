/*
 * Shields a card for a limited time and a limited amount of damage. Each non-debuff hit with
 * positive damage is added to a running absorbs total and then zeroed. The special removes itself
 * once absorbs reaches maxAbsorbs or after protectionTurns calls to ProcessSpecial. Its self
 * effects play once, on whichever of special-added or entered-play comes first.
 */
using UnityEngine;

public class Special_Aegis : MonoBehaviour {

	public int protectionTurns = 2;
	public int maxAbsorbs = 10;
	private int turns;
	private Special mySpecial;
	private Card myCard;
    public string hitSoundName;
    public float hitSoundVolume;
    private AudioClip hitSound;
    public float hitSoundDelay;
    private bool effectsPlayed;
    private int absorbs;

	void Start() {
		mySpecial = GetComponent<Special> ();
		myCard = GetComponentInParent<Card> ();

		// With protectionTurns 2, the first ProcessSpecial leaves 1 and the second reaches 0 and
		// removes the shield.
		turns = protectionTurns;
        hitSound = BundleLoader.LoadSound(hitSoundName);
    }

	public void ProcessSpecial() {
		turns--;

		if (turns <= 0) {
			myCard.RemoveSpecial (mySpecial, true);
            myCard.RefreshAllIn(0);
		}
	}

	private void OnDamaged() {
		if (myCard.lastDamagedBy && !myCard.lastDamagedBy.debuff && myCard.lastDamageAmount > 0) {
            // The full hit is counted before it is zeroed, so with maxAbsorbs 10 a hit of 4 and
            // then one of 7 bring absorbs to 11 and end the shield, yet the 7 itself is still
            // blocked.
            absorbs += myCard.lastDamageAmount;
			myCard.lastDamageAmount = 0;
            SoundPlayer.instance.PlayDelayed(hitSound, hitSoundVolume, hitSoundDelay, false);
		}
        if(absorbs >= maxAbsorbs) {
            myCard.RemoveSpecial(mySpecial, true);
            myCard.RefreshAllIn(0);
        }
	}

    private void OnSpecialAdded() {
        PlayEffects();
    }

    private void OnCardEnteredPlay() {
        PlayEffects();
    }

    private void PlayEffects() {
        if (!effectsPlayed) {
            // Fetched here as well as in Start, so it is set even if this handler runs before
            // Start.
            mySpecial = GetComponent<Special>();
            mySpecial.PlaySelfEffects();
            effectsPlayed = true;
        }
    }
}

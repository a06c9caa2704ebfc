/*
 * Whenever either player casts a spell, buffs one random valid target by attackBuff attack and
 * healthBuff defense. Its displays refresh after 0.65 seconds, once the 0.5-second changes have
 * finished.
 */
using UnityEngine;
using DG.Tweening;

public class Special_Spellweaver : MonoBehaviour {

	public int attackBuff = 1;
	public int healthBuff;
	private Special mySpecial;

	// Use this for initialization
	void Awake () {
		mySpecial = GetComponent<Special> ();
	}

	void OnSpellCast () {
		MyUtils.Log ("player cast spell");
		BuffCard ();
	}

	void OnOpponentSpellCast () {
		MyUtils.Log ("opponent cast spell");
		BuffCard ();
	}

	private void BuffCard () {
		var targets = mySpecial.GetValidTargets ();

		if (targets.Count > 0) {
			int target = Random.Range (0, targets.Count);
			mySpecial.PlayTargetEffects (mySpecial.mySpot, targets [target].currentCardSpot);
			targets [target].ModAttack (attackBuff, 0.5f);
			targets [target].ModDefense (healthBuff, 0.5f);
			targets [target].RefreshAllIn (0.65f);
		}
	}

}

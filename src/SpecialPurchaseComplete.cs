/*
 * Shows the result of a special purchase. It fills texts from pData, applies the rewards to the
 * player (gems, card backs, a free premium hero), records metrics, and brings the panel above a
 * modal block. When gems are awarded, a chain of coroutines flies gem icons toward
 * gemAnimDestination and counts down the displayed total. The OK button stays disabled until the
 * count is reached. DialogClosed hides the panel and the block, and notifies the Kongregate
 * inventory check when connected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class SpecialPurchaseComplete : MonoBehaviour {

	public SpecialPurchaseData pData;

	private int numGems;
	private int gemCount;
	/// <summary>
	/// Gems counted per flying icon. Larger rewards use bigger steps, so 200 gems at 4 per icon
	/// need only 50 icons.
	/// </summary>
	private int gemsPerFly = 1;

	public float animTime;
	public float animDelay;
	public float endScale = 0.25f;
	public float gemSoundVolume = 0.5f;

	public SimpleButton okButton;

	public GameObject gemRewardGroup;
	public GameObject gemIcon;
	public Transform gemAnimDestination;

	public TextMeshProUGUI titleText;
	public TextMeshProUGUI descText;
	public TextMeshProUGUI descText2;
	public TextMeshProUGUI gemCountText;

	public AudioClip gemSound;
	public string gemSoundName;

	public void Show() {
		if (gemSound == null) {
			gemSound = BundleLoader.LoadSound(gemSoundName);
		}

		titleText.text = "You have purchased the <color=purple>" + pData.title + "</color>!";
		descText.text = pData.successString;
		descText2.text = pData.successString2;

		descText.gameObject.SetActive(true);
		descText2.gameObject.SetActive(true);

		if (pData.gemsAwarded > 0) {
			gemRewardGroup.SetActive(true);
			descText.gameObject.SetActive(false);

			numGems = pData.gemsAwarded;
			okButton.Disable();

			// Example: 200 gems gives 50 icons 0.02 s apart, while 30 gems gives 30 icons 0.05 s
			// apart.
			if (numGems >= 199) {
				animDelay = 0.02f;
				gemsPerFly = 4;
			}
			else if (numGems >= 99) {
				animDelay = 0.02f;
				gemsPerFly = 2;
			}
			else if (numGems >= 25) {
				animDelay = 0.05f;
				gemsPerFly = 1;
			}
			else {
				animDelay = 0.1f;
				gemsPerFly = 1;
			}

			gemCount = 0;
			gemCountText.text = numGems.ToString();
			StartCoroutine(GemFly(1f));

			// Gems are credited right away; the flying icons only display the count.
			Player.instance.gems += pData.gemsAwarded;
			MetricsManager.Write(MetricsManager.StatType.PURCHASED_GEM, pData.gemsAwarded);
		}
		else {
			gemRewardGroup.SetActive(false);
		}

		MetricsManager.Write(MetricsManager.StatType.PURCHASED_SPECIAL);

		if (pData.unlockCardBacks.Length > 0) {
			for (int i = 0; i < pData.unlockCardBacks.Length; i++) {
				// Each entry of unlockCardBacks is used as an index into cardBackUnlocked.
				Player.instance.cardBackUnlocked[pData.unlockCardBacks[i]] = true;
			}
		}
		if (pData.unlockPremiumHero) {
			Player.instance.freePremiumHero += 1;
		}

		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		// The modal block is raised first, then this panel, so the panel sits above it.
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling();
	}

	/// <summary>
	/// Each call spawns one icon, then schedules the next after animDelay until gemCount reaches
	/// numGems.
	/// </summary>
	IEnumerator GemFly(float delay) {
		yield return new WaitForSeconds(delay);

		GameObject newGem = Instantiate(gemIcon);
		newGem.transform.SetParent(transform, false);
		newGem.transform.position = gemIcon.transform.position;
		newGem.transform.localScale = gemIcon.transform.localScale;

		newGem.transform.DOMove(gemAnimDestination.position, animTime);
		newGem.transform.DOScale(endScale, animTime);
		// Each icon is destroyed when its tween time ends.
		Destroy(newGem, animTime);

		gemCount += gemsPerFly;
		if (gemCount < numGems) {
			StartCoroutine(GemFly(animDelay));
		}
		else {
			okButton.Enable();
		}

		int gemsRemaining = numGems - gemCount;
		// The last step can overshoot: 101 gems at 2 per icon ends at 102, shown as x0.
		if (gemsRemaining < 0) {
			gemsRemaining = 0;
		}
		gemCountText.text = "x" + gemsRemaining;

		SoundPlayer.instance.Play(gemSound, gemSoundVolume);
	}

	public void DialogClosed() {
		ModalBlock.instance.Hide();
		GetComponent<PanelHideShow>().Hide();

		if (Kongregate.isConnected) {
			KongInventoryCheck.instance.SpecialDialogClosed();
		}
	}

}

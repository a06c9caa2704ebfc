/*
 * Plays the daily login bonus reveal. Show marks earlier days as completed, puts an unlock
 * particle on today's slot and hides the reward text. After unlockDelay, the coroutine fades the
 * text in, credits gold or gems at once and enables OK. Rare and epic rewards are granted in Close
 * instead, as one card drawn from the configured pack. Every reward path calls
 * DailyBonusManager.RewardComplete, which records the time and saves.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DailyBonusDialog : MonoBehaviour {
	public enum rewardTypes {
		GOLD,
		GEMS,
		RARE,
		EPIC
	}
	private rewardTypes rewardType;
	private int rewardAmount;

	public SimpleButton okButton;
	public GameObject[] completedGroups;
	public CanvasGroup[] checkMarks;
	public TextMeshProUGUI rewardText;
	public GameObject unlockParticlePrefab;
	private GameObject unlockParticle;
	public float unlockDelay = 1f;
	public Pack rarePack;
	public Pack epicPack;
	public GameObject wordFlames;

	/// <summary>
	/// Zero-based day index; completedGroups and checkMarks must have an entry at this index.
	/// </summary>
	private int whichDay;

	public void Show (int bonusDay, rewardTypes type, int amount) {
		whichDay = bonusDay;
		rewardAmount = amount;
		rewardType = type;
		GetComponent<PanelHideShow>().ShowAll();
		int i = 0;
		// Marks the days before today as done: bonusDay 3 activates groups 0, 1 and 2.
		while (i < bonusDay) {
			completedGroups[i].SetActive(true);
			i++;
		}
		// OK stays disabled until UnlockDelay has run, so the dialog cannot close before gold or
		// gems are credited.
		okButton.Disable();
		unlockParticle = Instantiate (unlockParticlePrefab) as GameObject;
		unlockParticle.gameObject.SetActive(true);
		unlockParticle.transform.SetParent(completedGroups[whichDay].transform, false);
		unlockParticle.transform.localScale = Vector3.one;
		string reward = "";
		switch (type) {
			case rewardTypes.EPIC : reward = "close this window to receive your " + CardData.rarityColors[3] + " random epic</color>!"; break;
			case rewardTypes.GEMS : reward = "you gained <color=white>" + amount + " <sprite=4>!"; break;
			case rewardTypes.GOLD : reward = "you gained <color=white>" + amount + " <sprite=2>!"; break;
			case rewardTypes.RARE : reward = "close this window to receive your " + CardData.rarityColors[2] + " random rare</color>!"; break;
		}
		rewardText.text = reward;
		// Starts invisible so that the fade in UnlockDelay reveals it.
		rewardText.alpha = 0;
		StartCoroutine(UnlockDelay());
	}
	
	private IEnumerator UnlockDelay() {
		yield return new WaitForSeconds(unlockDelay);
		rewardText.DOFade(1, 1).SetDelay(1f);
		// The text starts at three times its size and shrinks back while it fades in, both after a
		// one-second delay.
		rewardText.transform.localScale = Vector3.one * 3f;
		rewardText.DOScale(1f, 0.5f).SetDelay(1f);
		wordFlames.SetActive(true);
		// Only gold and gems are credited here, and they are also added to the goldFromOther and
		// gemsFromOther totals.
		switch (rewardType) {
			case rewardTypes.GOLD :
				Player.instance.gold += rewardAmount;
				Player.instance.goldFromOther += rewardAmount;
				DailyBonusManager.instance.RewardComplete();
				break;
			case rewardTypes.GEMS :
				Player.instance.gems += rewardAmount;
				Player.instance.gemsFromOther += rewardAmount;
				DailyBonusManager.instance.RewardComplete();
				break;
		}
		okButton.Enable();
		completedGroups[whichDay].SetActive(true);
		checkMarks[whichDay].alpha = 0;
		// The check mark fades in after the text animation has begun.
		checkMarks[whichDay].DOFade(1, 0.5f).SetDelay(1.5f);
	}

	public void Close() {
		GetComponent<PanelHideShow>().HideAll();
		switch (rewardType) {
		// Card rewards are granted only when the dialog closes.
		case rewardTypes.EPIC : {
			GiveCard(epicPack);
			break;
		}
		case rewardTypes.RARE : {
			GiveCard(rarePack);
			break;
		}
		}
		if (unlockParticle) {
			Destroy (unlockParticle.gameObject);
		}
		HomeSceneManager.instance.DailyBonusComplete();
	}
	
	private void GiveCard(Pack whichPack) {
		NotifyPopup.instance.ShowCardOpen();
		// Each pack keeps its own seed in the player data; it is used for this draw and then
		// replaced, and only the first card from GetCards is kept.
		Random.seed = Player.instance.nextPackSeed[whichPack.packID];
		Player.instance.nextPackSeed[whichPack.packID] = MyUtils.GetSeed();
		CardData data = whichPack.GetCards() [0];
		Card card = Factory.MakeCard(data, false);	
		CardOpenDialog.instance.AddItem(card);
		// Adds the card to the collection, then bumps cardsGained and writes it to the metrics.
		Player.instance.collection.Add(card.cardData.cardName, 1, true);
		Player.instance.cardsGained++;
		MetricsManager.Write(MetricsManager.StatType.GAINED_CARD, (int)Player.instance.cardsGained);
		CardOpenDialog.instance.RecalcWidth();
		DailyBonusManager.instance.RewardComplete();
	}
}

/*
 * Shows the rank-up popup and, on Start, credits goldOnRankUp to both gold and goldFromOther. The
 * level shown comes from the player's bountyXP through EloRewards. The level text and reward
 * background grow from zero after a one-second delay while the gold counter runs at once.
 * CloseDialog hides the panel and tells GamePlayer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class BattleRankPopup : MonoBehaviour
{
	public TextMeshProUGUI ratingText;
	public TextCounter rewardCounter;
	public Transform rewardBackground;

	public Image heroFG;
	public Image heroBG;

	// Use this for initialization
	void Start()
	{
		heroFG.sprite = Player.instance.selectedHero.heroFG;
		heroBG.sprite = Player.instance.selectedHero.heroBG;
		DoReward();
		Player.instance.gold = Player.instance.gold + @global.goldOnRankUp;
		Player.instance.goldFromOther = Player.instance.goldFromOther + @global.goldOnRankUp;
	}

	void DoReward()
	{
		int rank = EloRewards.instance.GetLevel((int)Player.instance.bountyXP);
		ratingText.text = "Level " + rank;
		ratingText.transform.localScale = Vector3.zero;
		ratingText.transform.DOScale(1.0f, 0.6f).SetDelay(1.0f);
		
		rewardCounter.endValue = @global.goldOnRankUp;
		rewardCounter.StartAnim(0.0f); // start now

		rewardBackground.localScale = Vector3.zero;
		rewardBackground.DOScale(1.0f, 0.5f).SetDelay(1.0f);
	}

	public void CloseDialog()
	{
		GetComponent<PanelHideShow>().Hide();
		GamePlayer.instance.RankUpDialogClosed();
	}

}

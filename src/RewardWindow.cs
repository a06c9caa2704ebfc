/*
 * Post-battle reward screen. Start picks the bounty or gauntlet rating icon and tooltip and shows
 * the player's hero. DoReward decides whether a chest is claimed, adds base plus bonus gold to the
 * player, and starts counters for gold, XP and rating, shifting groups to close gaps left by
 * hidden parts. CloseDialog hides the screen and hands control back to GamePlayer. The mission and
 * ratingGain fields must be set before DoReward runs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class RewardWindow : MonoBehaviour {

    public MissionData mission;
    public TextMeshProUGUI titleText;
    public TextCounter rewardTextCounter;
    public TextCounter bonusGoldCounter;
    public TextCounter xpRewardTextCounter;
    public TextCounter bonusXPCounter;
    public TextCounter ratingTextCounter;
    public Image heroFG;
    public Image heroBG;
    public RectTransform allRewardsGroup;
    public RectTransform rewardGroup;
    public RectTransform xpRewardGroup;
    public RectTransform ratingRewardGroup;
    public GameObject bountyRewardIcon;
    public GameObject gauntletRewardIcon;
    public Transform rewardBackground;
    public Tooltip bountyTrophyTooltip;
    InventoryItem itemReward;
    int rewardAmount;
    /// <summary>
    /// Zero hides the rating group in DoReward and slides the gold and XP groups sideways by
    /// rewardGroupOffset.
    /// </summary>
    public int ratingGain;
    public enum ratingTypes { BOUNTY, GAUNTLET };
    public ratingTypes ratingType;
    public float rewardGroupOffset;
    public Light sceneLight;

    public bool fixedGoldAmount;

    public GameObject chestGroup;
    public TextMeshProUGUI chestUnlockText;
    public float initialDelay = 1f;
    public float incrementTime = 0.1f; //delay between each digit appearing in the reward counter

    public Image chestImage;
    public TextMeshProUGUI chestDescription;
    public float noChestOffset = 100f; //how to move the coin reward set down if there is no chest

    void Start () {
        if (ratingType == ratingTypes.BOUNTY) {
            gauntletRewardIcon.SetActive (false);
            bountyRewardIcon.SetActive (true);
            bountyTrophyTooltip.tooltipText = "Earn <sprite=9> to improve your battle rank and standing in the global leaderboards!";
        } else {
            gauntletRewardIcon.SetActive (true);
            bountyRewardIcon.SetActive (false);
            bountyTrophyTooltip.tooltipText = "Earn <sprite=6> to improve your battle rank and standing in the gauntlet!";
        }
        heroFG.sprite = Player.instance.selectedHero.heroFG;
        heroBG.sprite = Player.instance.selectedHero.heroBG;
    }

    public void DoReward (bool isMission, bool awardChest) {
        // A fight with no gold and no XP shows just the opponent's name and returns before any
        // gold is added or the awardChest flag is reset.
        if (mission.goldReward == 0 && mission.XPReward == 0) {
            allRewardsGroup.gameObject.SetActive (false);
            chestGroup.SetActive (false);
            chestDescription.gameObject.SetActive (false);
            titleText.text = Player.opponentInstance.displayName;
            return;
        }

        MyUtils.Log ("reward table = " + mission.rewardTable + " awardChest = " + awardChest + " HasRoomForChest = " + Player.instance.HasRoomForChest ());

        // A chest is considered only when the mission has a reward table and the caller allows
        // one.
        if (mission.rewardTable && awardChest == true) {
            bool hasRoom = true;
            // Silver, gold and epic chests go into the player's chest slots and are saved at once.
            // Any other chest type is handed to GamePlayer to open right away and never needs a
            // free slot.
            if (mission.rewardTable.chestType == RewardTable.chestTypes.SILVER ||
                mission.rewardTable.chestType == RewardTable.chestTypes.GOLD ||
                mission.rewardTable.chestType == RewardTable.chestTypes.EPIC) {
                hasRoom = Player.instance.HasRoomForChest ();
                if (hasRoom) {
                    Player.instance.AddChest (mission.rewardTable);
                    PlayerSaveManager.instance.SaveImmediately (false);
                }
            } else { //open now chests
                GamePlayer.instance.openImmediateChest = mission.rewardTable;
                hasRoom = true;
            }

            // Without room no chest is shown and the reward group's y position gains
            // noChestOffset, just as when no chest was offered.
            if (hasRoom == true) {
                chestImage.sprite = mission.rewardTable.chestImage;
                string chestName = mission.rewardTable.chestName;
                float openSeconds = mission.rewardTable.openSeconds;
                chestDescription.text = chestName + " Chest Claimed!";
                if (openSeconds == 0) {
                    chestUnlockText.text = string.Empty;
                } else {
                    // Whole hours only, truncated: 10800 seconds shows 3 hours, and 5400 shows 1.
                    int hours = (int)openSeconds / 3600;
                    chestUnlockText.text = "will unlock in " + hours + " hours";
                }
                chestGroup.SetActive (true);
            } else {
                chestGroup.SetActive (false);
                Vector3 newPos = allRewardsGroup.anchoredPosition;
                newPos.y += noChestOffset;
                allRewardsGroup.anchoredPosition = newPos;
            }
        } else {
            chestGroup.SetActive (false);
            Vector3 newPos = allRewardsGroup.anchoredPosition;
            newPos.y += noChestOffset;
            allRewardsGroup.anchoredPosition = newPos;
        }

        int baseGold = mission.goldReward;
        // The bonus is the sum of the purchase bonus, the crew share and the video bonus; for
        // example, 100 gold with a crew bonus of 0.1 gives 10 from the crew part. Base plus bonus
        // is then added to the player's gold.
        int bonusGold = SpecialPurchaseManager.CalcBonusGold (mission.goldReward) +
            (int)(mission.goldReward * (float)Player.instance.crewGoldBonus) +
            Player.instance.GetVideoGoldBonus (mission.goldReward);
        rewardAmount = baseGold + bonusGold;

        Player.instance.gold += rewardAmount;

        titleText.text = Player.opponentInstance.displayName;
        sceneLight.intensity = 1.5f;

        // The main counter shows only the base gold; the bonus has its own counter, which is
        // hidden when zero.
        rewardTextCounter.endValue = mission.goldReward;
        ratingTextCounter.endValue = ratingGain;
        if (bonusGold > 0) {
            bonusGoldCounter.endValue = bonusGold;
            bonusGoldCounter.StartAnim (0);
        } else
            bonusGoldCounter.gameObject.SetActive (false);

        int baseXP = 0;
        // Missions take XP from MissionManager; other battles use the mission data's XPReward.
        if (isMission)
            baseXP = MissionManager.instance.GetXPReward ();
        else
            //for pvp
            baseXP = mission.XPReward;
        xpRewardTextCounter.endValue = baseXP;
        int bonusXP = SpecialPurchaseManager.CalcBonusXP (baseXP) + Player.instance.GetVideoXPBonus (baseXP);
        if (bonusXP > 0) {
            bonusXPCounter.endValue = bonusXP;
            bonusXPCounter.StartAnim (0);
        } else
            bonusXPCounter.gameObject.SetActive (false);

        rewardTextCounter.StartAnim (0f);
        xpRewardTextCounter.StartAnim (0f);
        if (ratingGain == 0) {
            ratingRewardGroup.gameObject.SetActive (false);
            Vector3 newPos = xpRewardGroup.anchoredPosition;
            newPos.x += rewardGroupOffset;
            xpRewardGroup.anchoredPosition = newPos;
            newPos = rewardGroup.anchoredPosition;
            newPos.x += rewardGroupOffset;
            rewardGroup.anchoredPosition = newPos;
        } else
            ratingTextCounter.StartAnim (0f);

        // The background grows from zero to full size over half a second.
        rewardBackground.localScale = Vector3.zero;
        rewardBackground.transform.DOScale (1f, 0.5f);
        // Set back to true after every reward shown past the early return, whatever awardChest
        // was.
        MissionManager.instance.awardChest = true;
    }

    public void CloseDialog () {
        GetComponent<PanelHideShow> ().Hide ();
        GamePlayer.instance.RewardDialogClosed ();
    }
}

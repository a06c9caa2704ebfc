/*
 * Displays one fixed reward. Start reads rewardType and rewardAmount, which must be set
 * beforehand, and activates the matching icon with a caption.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardItem : MonoBehaviour {

    /// <summary>
    /// Gold and XP use rewardAmount in their caption; the chest values ignore it.
    /// </summary>
    public enum rewardTypes { GOLD, XP, CARD, WOODCHEST, SILVERCHEST, GOLDCHEST, EPICCHEST, STEELCHEST, RANDOMCHEST };

    public rewardTypes rewardType;
    /// <summary>
    /// Shown only for GOLD and XP; for example, 250 with GOLD gives "250 Gold".
    /// </summary>
    public int rewardAmount;
    public GameObject coinIcon;
    public GameObject xpIcon;
    public CardSpot cardSpot;
    public TextMeshProUGUI countText;

    public GameObject woodChest;
    public GameObject silverChest;
    public GameObject goldChest;
    public GameObject steelChest;
    public GameObject epicChest;

	// Use this for initialization
	void Start () {
        switch (rewardType) {
            // Cards show the card spot instead of a caption, so the count text is hidden.
            case rewardTypes.CARD:
                cardSpot.gameObject.SetActive (true);
                countText.gameObject.SetActive (false);
                break;
            case rewardTypes.GOLD:
                coinIcon.SetActive (true);
                countText.text = rewardAmount.ToString () + " Gold";
                break;
            case rewardTypes.XP:
                xpIcon.SetActive (true);
                countText.text = rewardAmount.ToString () + " XP";
                break;
            case rewardTypes.EPICCHEST:
                epicChest.SetActive (true);
                countText.text = "<color=purple>Epic Chest</color>";
                break;
            case rewardTypes.GOLDCHEST:
                goldChest.SetActive (true);
                countText.text = "<color=yellow>Gold Chest</color>";
                break;
            case rewardTypes.SILVERCHEST:
                silverChest.SetActive (true);
                countText.text = "<color=white>Silver Chest</color>";
                break;
            case rewardTypes.STEELCHEST:
                steelChest.SetActive (true);
                countText.text = "<color=white>Steel Chest</color>";
                break;
            case rewardTypes.WOODCHEST:
                woodChest.SetActive (true);
                countText.text = "Wood Chest";
                break;
            // A random chest reuses the silver chest art with an unknown-name caption.
            case rewardTypes.RANDOMCHEST:
                silverChest.SetActive (true);
                countText.text = "??? Chest";
                break;
        }
	}
	

}

/*
 * Drives the notification buttons in the top-right menu: chest ready, enough gold for a pack, new
 * chats, expiring deal, new treasures and a rate-us prompt. CheckButtons polls game state once a
 * second and shows or hides each group. Sparkle effects stay on until that button's PlayerPrefs
 * key is set by its first press. The first press of pack, chest or treasures shows an explanatory
 * popup, and later presses go straight to the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopRightMenu : MonoBehaviour
{

	public GameObject packGroup;
	public GameObject chestGroup;
	public GameObject dealGroup;
	public GameObject treasuresGroup;
	public GameObject packSparkle;
	public GameObject chestSparkle;
	public GameObject treasuresSparkle;
	public GameObject worldPackSparkle;
	public GameObject worldChestSparkle;
	public GameObject worldTreasuresSparkle;
	public GameObject rateUsGroup;
	public Image chestSprite;
	public Sprite[] chestSprites;
	public ShopGuider shopGuiderPrefab;
	private SpecialPurchaseData expiringDeal;
	public static bool dealWarningShown = false;
	public int rateUsBattles = 4;
	/// <summary>
	/// Static, so a pending rate-us prompt and its dismissal outlast this menu instance within the
	/// session.
	/// </summary>
	private static bool showRateUs = false;
	private static bool rateUsShown = false;
	private bool worldParticles = false;
	public GameObject newChatsObject;
	public TMPro.TextMeshProUGUI newChatsText;
	public bool debugMode;

	private void Start()
	{
		if(Debug.isDebugBuild == false)
		{
			// The debug overrides that force groups visible only work in debug builds.
			debugMode = false;
		}
		if (MyUtils.GetCurrentSceneName() == "mission")
		{
			// The mission scene uses the world-space sparkle variants in place of the UI ones.
			worldParticles = true;
		}
		// Offered when the battle count is a positive multiple of rateUsBattles, such as 4, 8 and
		// 12 with the default 4. It is not offered once the player record says it was shown or it
		// was dismissed this session.
		if (Player.instance.rateAppShown == false && Player.instance.battleCount > 0 && Player.instance.battleCount % rateUsBattles == 0 && rateUsShown == false)
		{
			showRateUs = true;
		}
		if (showRateUs)
		{
			rateUsGroup.SetActive(true);
		}
		else
		{
			rateUsGroup.SetActive(false);
		}
		StartCoroutine(CheckButtons());
	}

	/// <summary>
	/// Each pass ends by starting a fresh copy of itself after one second, so polling continues for
	/// as long as the object can run coroutines.
	/// </summary>
	public System.Collections.IEnumerator CheckButtons()
	{

		//chests - also show for debug
		RewardTable.chestTypes chestReady = Player.instance.ChestReadyToOpen();
		if (chestReady == RewardTable.chestTypes.NONE && !debugMode)
		{
			chestGroup.SetActive(false);
		}
		else
		{
			chestGroup.SetActive(true);
			// Shown groups are moved to the front of their parent's order; a later group that
			// moves to the front goes ahead of an earlier one.
			chestGroup.transform.SetAsFirstSibling();
			// chestSprites is indexed by the chest type's enum value, including NONE when debug
			// forces the group on.
			chestSprite.sprite = chestSprites[(int)chestReady];
			if (PlayerPrefs.HasKey("chestShown"))
			{
				worldChestSparkle.SetActive(false);
				chestSparkle.SetActive(false);
			}
			else
			{
				if (worldParticles)
				{
					worldChestSparkle.SetActive(true);
				}
				else
				{
					chestSparkle.SetActive(true);
				}
			}
		}

		//chat - also show for debug
		if (@global.numChatsAvailable > 0 || debugMode)
		{
			newChatsObject.SetActive(true);
			newChatsText.text = @global.numChatsAvailable.ToString();
		} else
		{
			newChatsObject.SetActive(false);
		}


		//packs
		//also show for debug
		if (Player.instance.gold < Player.instance.packReminderThreshhold && !debugMode)
		{
			packGroup.SetActive(false);
		}
		else
		{
			packGroup.SetActive(true);
			packGroup.transform.SetAsFirstSibling();
			if (PlayerPrefs.HasKey("packShown"))
			{
				packSparkle.SetActive(false);
				worldPackSparkle.SetActive(false);
			}
			else
			{
				if (worldParticles)
				{
					worldPackSparkle.SetActive(true);
				}
				else
				{
					packSparkle.SetActive(true);
				}
			}
		}

		//deal expiring
		expiringDeal = SpecialPurchaseManager.instance.DealExpiring();
		// dealWarningShown is static, so after one press of the deal button the group stays hidden
		// for the rest of the session.
		if (expiringDeal && !dealWarningShown)
		{
			dealGroup.SetActive(true);
		} else
		{
			dealGroup.SetActive(false);
		}

		//treasures - new not world
		//also show for debug
		if (treasuresGroup != null)
		{
			if (TreasureManager.instance.CheckNotifyNew() || debugMode)
			{
				treasuresGroup.SetActive(true);
			}
			else
			{
				treasuresGroup.SetActive(false);
			}
			if (PlayerPrefs.HasKey("treasureShown"))
			{
				treasuresSparkle.SetActive(false);
				worldTreasuresSparkle.SetActive(false);
			}
			else
			{
				if (worldParticles)
				{
					worldTreasuresSparkle.SetActive(true);
				}
				else
				{
					treasuresSparkle.SetActive(true);
				}
			}
		}

		yield return new WaitForSeconds(1f);

		StartCoroutine(CheckButtons());
	}

	/// <summary>
	/// Adds a ShopGuider set to cards before loading the shop scene. The first press only shows the
	/// popup and records packShown.
	/// </summary>
	public void PackButtonPressed()
	{
		if (PlayerPrefs.HasKey("packShown"))
		{
			ShopGuider sg = Instantiate(shopGuiderPrefab);
			sg.shopMode = ShopGuider.shopModes.CARDS;
			LevelManager.instance.LoadLevelFade("shop");
		} else
		{
			NotifyPopup.instance.ShowNavigate("Pack Available!", "Warlord, you have enough <sprite=2> to purchase a new card pack. Visit the shop now?", "buyPack");
			PlayerPrefs.SetInt("packShown", 1);
		}
	}

	public void ChestButtonPressed()
	{
		if (PlayerPrefs.HasKey("chestShown"))
		{
			LevelManager.instance.LoadLevelFade("treasures");
		} else
		{
			NotifyPopup.instance.ShowNavigate("Chest Available!", "Warlord, you have a chest ready to open. View your chests now?", "treasures");
			PlayerPrefs.SetInt("chestShown", 1);
		}
	}

	public void TreasuresButtonPressed()
	{
		// The ShopGuider is created on both branches, including the first press that only shows
		// the popup.
		ShopGuider sg = Instantiate(shopGuiderPrefab);
		sg.shopMode = ShopGuider.shopModes.NEWTREASURES;
		if (PlayerPrefs.HasKey("treasureShown"))
		{
			LevelManager.instance.LoadLevelFade("treasures");
		}
		else
		{
			NotifyPopup.instance.ShowNavigate("New Treasure!", "Warlord, you have found new treasures. View them now?", "treasures");
			PlayerPrefs.SetInt("treasureShown", 1);
		}

	}

	public void DealButtonPressed()
	{
		dealWarningShown = true;
		NotifyPopup.instance.ShowDealExpiring(expiringDeal);
	}

	public void ChallengesButton()
	{
		NotifyPopup.instance.ShowChallenges();
	}

	public void EventsButton()
	{
		NotifyPopup.instance.ShowEvents();
	}

	public void ChatButton()
	{
		NotifyPopup.instance.ShowChat();
	}

	public void RateUsButton()
	{
		rateUsShown = true;
		showRateUs = false;
		NotifyPopup.instance.ShowRateUs();
		rateUsGroup.SetActive(false);
	}

}

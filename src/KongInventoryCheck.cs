using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class KongInventoryCheck : MonoBehaviour
{
	public static KongInventoryCheck instance;

	List<int> itemIDs;
	List<string> itemNames;
	List<int> itemUses;

	public bool checkOnStart = true;
	public float initialDelay = 0.5f;
	public float stepDelay = 0.5f;
	int processIndex;

	public GemsReceived gemDialog;
	public TextMeshProUGUI daysRemainingText;
	public GemsReceived loginBonusDialog;
	public SpecialPurchaseComplete specialRewardDialog;

	public PurchaseData[] itemList;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	public void Start ()
	{
		if (checkOnStart)
		{
			CheckInventory();
		}
	}

	public void CheckInventory()
	{
		#if UNITY_WEBGL
		MyUtils.Log("checking gem login bonus");

		int daysRemaining;
		int gemBonus = SpecialPurchaseManager.instance.GetGemBonus(out daysRemaining);

		MyUtils.Log("days remaining = " + daysRemaining);
		MyUtils.Log("gem reward = " + gemBonus);


		if (gemBonus > 0)//bonus case
		{
			Player.instance.gems += gemBonus;
			Player.instance.gemsFromPurchases += gemBonus;


			GameCanvas.instance.ShowModalBlock();
			ModalBlock.instance.transform.SetAsLastSibling();
			
			loginBonusDialog.gameObject.SetActive(true);
			loginBonusDialog.GetComponent<PanelHideShow>().Show();
			
			loginBonusDialog.transform.SetAsLastSibling();

			loginBonusDialog.numGems = gemBonus;
			loginBonusDialog.animate = false;
			loginBonusDialog.StartAnim();

			if (daysRemainingText)
			{
				daysRemainingText.text = "<color=white>" + daysRemaining + "</color> days remaining";
			}
		}
		else
		{
			MyUtils.Log("KongInventoryCheck checking inventory");
			if (Kongregate.isConnected)
			{
				Kongregate.CheckItems();
			}
			else
			{
				MyUtils.LogWarning("Kongregate inventory check - not connected");
			}
		}

		#else

		MyUtils.Log("KongInventoryCheck checking inventory");
		if (Kongregate.isConnected)
		{
			Kongregate.CheckItems();
		}
		else
		{
			MyUtils.LogWarning("Kongregate inventory check - not connected");
		}

		#endif
	}

	public void LoginGemBonusDialogClosed()
	{
		ModalBlock.instance.Hide();
		loginBonusDialog.GetComponent<PanelHideShow>().Hide();

		MyUtils.Log("KongInventoryCheck checking inventory");
		if (Kongregate.isConnected)
		{
			Kongregate.CheckItems();
		}
		else
		{
			MyUtils.LogWarning("Kongregate inventory check - not connected");
		}
	}

	public void KongItemsReady()
	{
		itemIDs = new List<int>();
		itemNames = new List<string>();
		itemUses = new List<int>();
		
		string[] items = Kongregate.items;

		int itemCount = 0;

		if (items.Length > 2)
		{
			for (int i = 0; i < items.Length; i += 3)
			{
				int ItemID = int.Parse(items[i]);
				string identifier = items[i + 1];
				int uses = int.Parse(items[i + 2]);

				itemIDs.Add(ItemID);
				itemNames.Add(identifier);
				itemUses.Add(uses);

				itemCount++;

				MyUtils.Log("Kong item id = [" + items[i] + "], identifier = " + items[i + 1] + ", uses =" + items[i + 2]);
			}
		}
		
		processIndex = 0;

		if (itemCount > 0)
		{
			StartCoroutine(ProcessNextItem(initialDelay));
		}
		else
		{
			MyUtils.Log("Kong inventory check - no items found");
		}

	}

	public IEnumerator ProcessNextItem(float delay)
	{
		yield return new WaitForSeconds(delay);

		int itemID = itemIDs[processIndex];
		string itemName = itemNames[processIndex];
		int rewardAmount = 0;

		MyUtils.Log("Processing kong item " + itemID + " [" + itemName + "]");

		// big Gems =============================================
		bool found = false;

		for (int i = 0; i < itemList.Length; i++)
		{
			if (itemList[i].itemName == itemName)
			{
				rewardAmount = itemList[i].amountRecieved;
				//kreds cost is never 0, and kong only reports results that required an actual purchase
				Player.instance.spentKreds += itemList[i].kredsCost;

				MetricsManager.Write(MetricsManager.StatType.SPENT_KREDS, Player.instance.spentKreds);

				found = true;
				break;
			}
		}

		if (found)
		{
			//handle error case if 0 reward found
			if (rewardAmount == 0)
			{
				MyUtils.LogError("Kong Inventory Check unable to find item " + itemName);
			}



			Player.instance.gems += rewardAmount;
			Player.instance.gemsFromPurchases += rewardAmount;

			ServerManager.instance.LogPurchase("gems", rewardAmount);

			MetricsManager.Write(MetricsManager.StatType.PURCHASED_GEM, rewardAmount);


			ServerManager.instance.KongConsume(itemID);
			
			GameCanvas.instance.ShowModalBlock();
			ModalBlock.instance.transform.SetAsLastSibling();
			
			gemDialog.gameObject.SetActive(true);
			gemDialog.GetComponent<PanelHideShow>().Show();
			
			gemDialog.transform.SetAsLastSibling();
			
			gemDialog.numGems = rewardAmount;
			gemDialog.StartAnim();

			PlayerSaveManager.instance.SaveImmediately();
		}
		else
		{
			//special purchases
			for (int i = 0; i < SpecialPurchaseManager.instance.purchaseDatas.Length; i++)
			{
				if (SpecialPurchaseManager.instance.purchaseDatas[i].productName == itemName)
				{
					specialRewardDialog.gameObject.SetActive(true);
					specialRewardDialog.pData = SpecialPurchaseManager.instance.purchaseDatas[i];
					specialRewardDialog.Show();

					found = true;
					ServerManager.instance.KongConsume(itemID);

					Player.instance.spentKreds += SpecialPurchaseManager.instance.purchaseDatas[i].kredsCost;


					PlayerSaveManager.instance.SaveImmediately();
				}
			}
		}


		if (found == false)
		{
			MyUtils.LogError("Kong inventory checker unable to process item " + itemName);
		}

	}

	public void DialogClosed()
	{
		ModalBlock.instance.Hide();
		gemDialog.GetComponent<PanelHideShow>().Hide();

		processIndex++;

		if (processIndex < itemIDs.Count)
		{
			StartCoroutine(ProcessNextItem(stepDelay));
		}
	}

	public void SpecialDialogClosed()
	{
		processIndex++;

		if (processIndex < itemIDs.Count)
		{
			StartCoroutine(ProcessNextItem(stepDelay));
		}
	}

}

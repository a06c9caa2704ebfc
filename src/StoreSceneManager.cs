#define USE_LOGS
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
public class StoreSceneManager : MonoBehaviour {
	public static StoreSceneManager instance;
	public GameObject cardsButton;
	public GameObject gemsButton;
	public GameObject singlesButton;
	public GameObject treasuresButton;
	public BannerGroup bannerGroup;
	public ProductGroup cardsGroup;
	public GameObject heroGroup;
	public ProductGroup gemsGroup;
	public GameObject singlesGroup;
	public ProductGroup treasuresGroup;
	private SpecialPurchaseData dealData;
	public GameObject confirmPanel;
	public TextMeshProUGUI costText;
	public TextMeshProUGUI descriptionText;
	public GameObject purchaseFailedDialog;
	public GameObject gemsRecievedDialog;
	public TextMeshProUGUI purchaseFailedText;
	public CreditChargePopup confirmCCPurchase;
	public CanvasGroup cardsGroupCanvas;
	public CanvasGroup gemsGroupCanvas;
	public CanvasGroup heroGroupCanvas;
	public CanvasGroup singlesGroupCanvas;
	public CanvasGroup treasuresGroupCanvas;
	public enum ProductTypes
	{
		NORMAL,
		SPECIAL
	}
	public ProductTypes productType;
	private PurchaseData normalPurchaseData;
	private SpecialPurchaseData specialPurchaseData;
	public SpecialPurchaseComplete specialPurchaseComplete;
	private ProductConfigurator lastProductConfig;
	private PurchaseData pData;
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		cardsButton.GetComponent<SimpleButton>().Disable();
		gemsButton.GetComponent<SimpleButton>().Disable();
		singlesButton.GetComponent<SimpleButton>().Disable();
		treasuresButton.GetComponent<SimpleButton>().Disable();
		StartCoroutine(EnableButtonDelay());
		Init();
	}
	void Init()
	{
		heroGroupCanvas.alpha = 1;
		cardsGroupCanvas.alpha = 1;
		gemsGroupCanvas.alpha = 1;
		singlesGroupCanvas.alpha = 1;
		treasuresGroupCanvas.alpha = 1;
		cardsButton.SetActive(true);
		gemsButton.SetActive(true);
		singlesButton.SetActive(true);
		treasuresButton.SetActive(true);
		bannerGroup.gameObject.SetActive(true);
		if(ShopGuider.instance)
		{
			#if USE_LOGS
			MyUtils.Log("guider mode = " + ShopGuider.instance.shopMode);
			#endif
			switch(ShopGuider.instance.shopMode)
			{
				case ShopGuider.shopModes.GEMS:
					SelectGems();
					break;
				case ShopGuider.shopModes.HEROES:
					SelectHeroes();
					break;
				case ShopGuider.shopModes.MAIN:
					break;
				case ShopGuider.shopModes.CARDS:
					SelectCards();
					break;
				case ShopGuider.shopModes.TREASURES:
					SelectTreasures();
					break;
				case ShopGuider.shopModes.KONGDEAL:
					dealData = ShopGuider.instance.pd;
					ShowKongDeal();
					break;
			}
		}
		else
		{
			cardsGroup.gameObject.SetActive(false);
			heroGroup.gameObject.SetActive(false);
			gemsGroup.gameObject.SetActive(false);
			treasuresGroup.gameObject.SetActive(false);
			singlesGroup.gameObject.SetActive(false);
		}
		if(IAPManager.instance && !IAPManager.instance.storeAvailable)
		{
			IAPManager.instance.Connect();
		}
	}
	void HideButtons()
	{
		cardsButton.SetActive(false);
		gemsButton.SetActive(false);
		bannerGroup.gameObject.SetActive(false);
		singlesButton.SetActive(false);
		treasuresButton.SetActive(false);
	}
	public void SelectCards()
	{
		HideButtons();
		cardsGroup.gameObject.SetActive(true);
		heroGroup.gameObject.SetActive(false);
		gemsGroup.gameObject.SetActive(false);
		treasuresGroup.gameObject.SetActive(false);
		singlesGroup.gameObject.SetActive(false);
	}
	public void SelectTreasures()
	{
		HideButtons();
		cardsGroup.gameObject.SetActive(false);
		heroGroup.gameObject.SetActive(false);
		gemsGroup.gameObject.SetActive(false);
		treasuresGroup.gameObject.SetActive(true);
		singlesGroup.gameObject.SetActive(false);
	}
	public void SelectHeroes()
	{
		HideButtons();
		cardsGroup.gameObject.SetActive(false);
		heroGroup.gameObject.SetActive(true);
		gemsGroup.gameObject.SetActive(false);
		treasuresGroup.gameObject.SetActive(false);
		singlesGroup.gameObject.SetActive(false);
	}
	public void SelectGems()
	{
		HideButtons();
		cardsGroup.gameObject.SetActive(false);
		heroGroup.gameObject.SetActive(false);
		gemsGroup.gameObject.SetActive(true);
		treasuresGroup.gameObject.SetActive(false);
		singlesGroup.gameObject.SetActive(false);
	}
	public void SelectSingles()
	{
		HideButtons();
		cardsGroup.gameObject.SetActive(false);
		heroGroup.gameObject.SetActive(false);
		gemsGroup.gameObject.SetActive(false);
		treasuresGroup.gameObject.SetActive(false);
		singlesGroup.gameObject.SetActive(true);
	}
	public void ShowKongDeal()
	{
		#if USE_LOGS
		MyUtils.Log("showing special deal");
		#endif
		BannerGroup.instance.ShowDeal(dealData);
	}
	public void BackButtonPressed()
	{
		PlayerSaveManager.instance.SaveAtNextSceneChange();
		if(ShopGuider.instance)
		{
			Destroy(ShopGuider.instance.gameObject);
			LevelManager.instance.LoadLastMainLevelFade();
			return;
		}
		if(cardsButton.activeInHierarchy)
		{
			LevelManager.instance.LoadLevelFade("home");
			return;
		}
		cardsButton.SetActive(true);
		gemsButton.SetActive(true);
		singlesButton.SetActive(true);
		treasuresButton.SetActive(true);
		bannerGroup.gameObject.SetActive(true);
		if(cardsGroup.isActiveAndEnabled)
		{
			cardsGroupCanvas.DOFade(0,0.35f).OnComplete(Init);
		}
		else if(gemsGroup.isActiveAndEnabled)
		{
			gemsGroupCanvas.DOFade(0,0.35f).OnComplete(Init);
		}
		else if(heroGroup.activeInHierarchy)
		{
			heroGroupCanvas.DOFade(0,0.35f).OnComplete(Init);
		}
		else if(singlesGroup.activeInHierarchy)
		{
			singlesGroupCanvas.DOFade(0,0.35f).OnComplete(Init);
		}
		else if(treasuresGroup.gameObject.activeInHierarchy)
		{
			treasuresGroupCanvas.DOFade(0,0.35f).OnComplete(Init);
			treasuresGroup.PanelClosing();
		}
		else
		{
			Init();
		}
	}
	public void BuyButtonClicked(ProductConfigurator pc)
	{
		lastProductConfig = pc;
		pData = pc.purchaseData;
		if(pc.CanAfford())
		{
			ShowConfirmDialog();
		}
		else
		{
			PurchaseFailed();
		}
	}
	private void ShowConfirmDialog()
	{
		productType = ProductTypes.NORMAL;
		if(pData.costType == PurchaseData.costTypes.CASH)
		{
			switch(Application.platform)
			{
				case RuntimePlatform.WindowsEditor:
					PurchaseComplete();
					break;
				case RuntimePlatform.WebGLPlayer:
					if(Kongregate.isConnected)
					{
						Kongregate.PurchaseItem(pData.itemName);
					}
					else
					{
						confirmCCPurchase.gameObject.SetActive(true);
						confirmCCPurchase.Show(pData);
					}
					break;
				case RuntimePlatform.Android:
					if(IAPManager.instance.storeAvailable)
					{
						IAPManager.instance.StartPurchase(pData.androidProductName);
					}
					else
					{
						NotifyPopup.instance.Show("Unable to connect to IAP store.");
					}
					break;
			}
		}
		else
		{
			GameCanvas.instance.ShowModalBlock();
			confirmPanel.SetActive(true);
			confirmPanel.GetComponent<PanelHideShow>().Show();
			confirmPanel.transform.SetAsLastSibling();
			switch(pData.costType)
			{
				case PurchaseData.costTypes.CASH:
					costText.text = "$" + pData.purchaseCost.ToString() + " ?";
					break;
				case PurchaseData.costTypes.GEMS:
					costText.text = pData.purchaseCost.ToString() + " <sprite=4> ?";
					break;
				case PurchaseData.costTypes.GOLD:
					costText.text = pData.purchaseCost.ToString() + " <sprite=2> ?";
					break;
			}
			switch(pData.purchaseType)
			{
				case PurchaseData.types.CARD:
					if(pData.amountRecieved == 1)
					{
						descriptionText.text = "Purchase a single card for";
					}
					else
					{
						descriptionText.text = "Purchase a <color=white>" + pData.amountRecieved + " card</color> pack for";
					}
					break;
				case PurchaseData.types.GEMS:
					descriptionText.text = "Purchase <color=white>" + pData.amountRecieved + "</color> <sprite=4> for";
					break;
				case PurchaseData.types.ITEMS:
					string desc = "Purchase " + pData.purchaseDescription + " for";
					descriptionText.text = desc;
					break;
			}
		}
	}
	public void PurchaseConfirmed()
	{
		ModalBlock.instance.Hide();
		confirmPanel.GetComponent<PanelHideShow>().Hide();
		if(pData.purchaseType == PurchaseData.types.CARD && pData.costType == PurchaseData.costTypes.GEMS)
		{
			VerifyServerConnection();
		}
		else
		{
			if(ValidatePurchase())
			{
				PurchaseComplete();
			}
			else
			{
				PurchaseFailed();
			}
		}
	}
	public bool ValidatePurchase()
	{
		bool isValid = false;
		switch(pData.costType)
		{
			case PurchaseData.costTypes.CASH:
				isValid = true;
				break;
			case PurchaseData.costTypes.GEMS:
				if(Player.instance.gems >= pData.purchaseCost)
				{
					Player.instance.gems -= (int)pData.purchaseCost;
					isValid = true;
				}
				break;
			case PurchaseData.costTypes.GOLD:
				if(Player.instance.gold >= pData.purchaseCost)
				{
					Player.instance.gold -= (int)pData.purchaseCost;
					isValid = true;
				}
				break;
		}
		return(isValid);
	}
	public void VerifyServerConnection()
	{
		ServerManager.instance.SetResultMessage(gameObject,"ServerConnectionConfirmed","ServerConnectionFailed");
		ServerManager.instance.CheckMail();
	}
	public void ServerConnectionConfirmed()
	{
		if(ValidatePurchase())
		{
			PurchaseComplete();
		}
	}
	public void ServerConnectionFailed()
	{
		NotifyPopup.instance.Show("Unable to purchase card packs - server connection lost.");
	}
	public void PurchaseFailed()
	{
		bool needGems = false;
		string desc = string.Empty;
		switch(pData.costType)
		{
			case PurchaseData.costTypes.CASH:
				desc = "Unable to process your transaction.";
				break;
			case PurchaseData.costTypes.GEMS:
				desc = "You need more <sprite=4> to purchase this. Purchase <sprite=4> now?";
				needGems = true;
				break;
			case PurchaseData.costTypes.GOLD:
				desc = "You need more <sprite=2> to purchase this.";
				break;
		}
		if(needGems)
		{

			NotifyPopup.instance.ShowNavigate("Need more gems!", "You need more <sprite=4> to purchase this. Get more <sprite=4> now?", "getGems");
		}
		else
		{
			GameCanvas.instance.ShowModalBlock();
			purchaseFailedText.text = desc;
			purchaseFailedDialog.SetActive(true);
			purchaseFailedDialog.GetComponent<PanelHideShow>().Show();
			purchaseFailedDialog.transform.SetAsLastSibling();
		}
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
	}
	public void PurchaseComplete()
	{
		ServerManager.instance.LogPurchase(pData.itemName, 1);
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
		if(pData.setPackReminderThreshhold)
		{
			Player.instance.packReminderThreshhold = (int)pData.purchaseCost;
		}
		switch(pData.purchaseType)
		{
			case PurchaseData.types.CARD:
				if(pData.costType == PurchaseData.costTypes.GEMS)
				{
					Player.instance.gemPacksPurchased++;
					MetricsManager.Write(MetricsManager.StatType.PURCHASED_GEMPACK);
				}
				else
				{
					Player.instance.basicPacksPurchased++;
					MetricsManager.Write(MetricsManager.StatType.PURCHASED_GOLDPACK);
				}
				NotifyPopup.instance.ShowCardOpen();
				Random.seed = Player.instance.nextPackSeed[pData.packPrefab.packID];
				#if USE_LOGS
				MyUtils.Log("getting pack - seed = " + Player.instance.nextPackSeed);
				#endif
				Pack tmpPack = Instantiate(pData.packPrefab);
				List<CardData> newCards = tmpPack.GetCards();
				Destroy(tmpPack.gameObject);
				Player.instance.nextPackSeed[pData.packPrefab.packID] = MyUtils.GetSeed();
				int cardsGained = 0;
				for(int i = newCards.Count-1;i >= 0;i--)
				{
					Card newCard = Factory.MakeCard(newCards[i]);
					cardsGained++;
					newCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
					newCard.ConfigureAll();
					CardOpenDialog.instance.AddItem(newCard);
					Player.instance.collection.Add(newCards[i].cardName,1,true);
				}
				Player.instance.cardsGained += cardsGained;
				MetricsManager.Write(MetricsManager.StatType.GAINED_CARD,Player.instance.cardsGained);
				CardOpenDialog.instance.RecalcWidth();
				PlayerSaveManager.instance.SaveImmediately(false);
				break;
			case PurchaseData.types.CASH:
				Player.instance.gold += pData.amountRecieved;
				break;
			case PurchaseData.types.GEMS:
				Player.instance.gems += pData.amountRecieved;
				Player.instance.gemsFromPurchases += pData.amountRecieved;
				MetricsManager.Write(MetricsManager.StatType.PURCHASED_GEM,pData.amountRecieved);
				gemsRecievedDialog.gameObject.SetActive(true);
				gemsRecievedDialog.GetComponent<PanelHideShow>().ShowAll();
				GemsReceived gR = gemsRecievedDialog.GetComponent<GemsReceived>();
				gR.numGems = pData.amountRecieved;
				gR.StartAnim();
				break;
			case PurchaseData.types.ITEMS:
				for(int i = 0;i < pData.inventoryItems.Count;i++)
				{
					TreasureManager.instance.AddItem(pData.inventoryItems[i], pData.rewardCounts[i]);
				}
				NotifyPopup.instance.Show("Purchased items have been added to your treasures.");
				break;
		}
	}
	public void PurchaseCanceled()
	{
		ModalBlock.instance.Hide();
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
		confirmPanel.SetActive(false);
		purchaseFailedDialog.SetActive(false);
	}
	public void CardDialogClosed()
	{
		ModalBlock.instance.Hide();
		confirmPanel.SetActive(false);
		purchaseFailedDialog.SetActive(false);
	}
	public void KongPurchaseComplete()
	{
		MyUtils.Log("Kong purchase completed");
		if(productType == ProductTypes.SPECIAL)
		{
			MyUtils.Log("Refreshing banner group");
			SpecialPurchaseManager.instance.ItemPurchased(specialPurchaseData);
			BannerGroup.instance.Refresh();
		}
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
	}
	public void SpecialPurchaseConfirmed(SpecialPurchaseData pData)
	{
		productType = ProductTypes.SPECIAL;
		specialPurchaseData = pData;
		if(pData.costType == SpecialPurchaseData.costTypes.CASH)
		{
			switch(Application.platform)
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					SpecialPurchaseSucceeded(pData);
					break;
				case RuntimePlatform.WebGLPlayer:
					if(Kongregate.isConnected)
					{
						Kongregate.PurchaseItem(pData.productName);
					}
					else
					{
						descriptionText.text = "Purchase <color=white>" + pData.title + "</color> for";
						confirmCCPurchase.gameObject.SetActive(true);
						confirmCCPurchase.Show(null, pData);
					}
					break;
				case RuntimePlatform.Android:
					if(IAPManager.instance.storeAvailable)
					{
						IAPManager.instance.StartPurchase(pData.productName);
					}
					else
					{
						NotifyPopup.instance.Show("Unablet to connect to IAP store.");
					}
					break;
			}
		}
	}
	public void SpecialPurchaseSucceeded(SpecialPurchaseData pData)
	{
		SpecialPurchaseManager.instance.ItemPurchased(pData);
		specialPurchaseComplete.gameObject.SetActive(true);
		specialPurchaseComplete.pData = pData;
		specialPurchaseComplete.Show();
		BannerGroup.instance.Refresh();
	}
	public IEnumerator EnableButtonDelay()
	{
		yield return new WaitForSeconds(1);
		cardsButton.GetComponent<SimpleButton>().Enable();
		gemsButton.GetComponent<SimpleButton>().Enable();
		singlesButton.GetComponent<SimpleButton>().Enable();
		treasuresButton.GetComponent<SimpleButton>().Enable();
	}

#region mobile purchases
	public void MobilePurchaseComplete()
	{
		#if USE_LOGS
		MyUtils.Log("mobile purchase completed");
		#endif
		if(productType == ProductTypes.NORMAL)
		{
			PurchaseComplete();
		}
		else
		{
			SpecialPurchaseSucceeded(specialPurchaseData);
		}
		PlayerSaveManager.instance.SaveImmediately(true);
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
	}
	public void MobilePurchaseFailed(string error)
	{
		#if USE_LOGS
		MyUtils.Log("mobile purchase failed");
		#endif
		if(lastProductConfig)
		{
			lastProductConfig.EnableButton();
		}
		NotifyPopup.instance.Show("Transaction failed (" + error + ")");
	}
#endregion
}

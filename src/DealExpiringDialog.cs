/*
 * Warns that a special deal is close to expiring. Show fills a banner and a message from the
 * purchase data, and ViewDealButton creates a shop guider that carries that deal before the shop
 * scene is loaded.
 */
using UnityEngine;
using TMPro;

public class DealExpiringDialog : MonoBehaviour {
	public static DealExpiringDialog instance;
	public Banner myBanner;
	public TextMeshProUGUI expiringText;
	public ShopGuider shopGuiderPrefab;

	SpecialPurchaseData purchaseData;
	
	public void Show (SpecialPurchaseData pd) {
		GetComponent<PanelHideShow>().ShowAll();
		instance = this;
		purchaseData = pd;
		myBanner.purchaseData = pd;
		myBanner.Configure();

		int secsRemaining = pd.secsRemaining;
		// Integer division drops the remainder: 5400 seconds gives 1 hour, while 3000 seconds
		// gives 0 hours and is shown as 50 minutes.
		int hours = secsRemaining / 3600;
		if (hours < 1) {
			int minutes = secsRemaining / 60;
			expiringText.text = "Warlord, the " + pd.title + " deal is expiring in <color=white>" + minutes + "</color> minutes.";
		} else {
			expiringText.text = "Warlord, the " + pd.title + " deal is expiring in <color=white>" + hours + "</color> hours.";
		}
	} // end Show

	public void ViewDealButton ()
	{
		ShopGuider sg = Instantiate(shopGuiderPrefab);
		sg.shopMode = ShopGuider.shopModes.KONGDEAL;
		sg.pd = purchaseData;
		LevelManager.instance.LoadLevelFade ("shop");
	} // end ViewDealButton()

	public void CloseButton ()
	{
		GetComponent<PanelHideShow>().HideAll();
	} // end CloseButton
} // end class

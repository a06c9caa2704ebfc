/*
 * Presents a purchase confirmation for purchaseData above a modal block. It builds a price line
 * whose currency depends on the cost type and, for cash, on whether Kongregate is connected.
 * Confirming disables the button, hides the dialog and passes the data to the store scene;
 * cancelling only hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpecialPurchaseDialog : MonoBehaviour {

	public SpecialPurchaseData purchaseData;

	public TextMeshProUGUI titleText;
	public TextMeshProUGUI descText1;
	public TextMeshProUGUI descText2;

	public SimpleButton purchaseButton;

	public Image itemImage;

	public TextMeshProUGUI purchaseDesc;

	public void Show() {
		GameCanvas.instance.ShowModalBlock();
		// Re-enabled on every show, since confirming disables it.
		purchaseButton.Enable();

		GetComponent<PanelHideShow>().Show();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

		titleText.text = purchaseData.title;
		descText1.text = purchaseData.description;
		descText2.text = purchaseData.extendedDescription;
		itemImage.sprite = purchaseData.purchaseImage;

		string dText = "Purchase the <color=white>" + purchaseData.title + "</color> for <color=white>";

		switch (purchaseData.costType) {
			case SpecialPurchaseData.costTypes.CASH:
				// When connected, the price is kredsCost with the kreds sprite; otherwise it is
				// purchaseCost with a dollar sign.
				if (Kongregate.isConnected) {
					dText += purchaseData.kredsCost + "</color><sprite=12>?";
				}
				else {
					dText += "$" + purchaseData.purchaseCost + "</color>?";
				}
				break;
			case SpecialPurchaseData.costTypes.GEMS:
				// Example: a gem cost of 50 reads "for 50", then the gem sprite and a question
				// mark.
				dText += purchaseData.purchaseCost + "</color><sprite=4>?";
				break;
			case SpecialPurchaseData.costTypes.GOLD:
				dText += purchaseData.purchaseCost + "</color><sprite=2>?";
				break;
		}

		purchaseDesc.text = dText;

	}

	public void PurchaseButtonClicked() {
		ModalBlock.instance.Hide();
		// Disabled before the hand-off, so its trigger is off before the store is called.
		purchaseButton.Disable();

		GetComponent<PanelHideShow>().Hide();

		StoreSceneManager.instance.SpecialPurchaseConfirmed(purchaseData);
	}

	public void CancelButtonClicked() {
		ModalBlock.instance.Hide();
		GetComponent<PanelHideShow>().Hide();
	}

}

/*
 * Popup that requests a card charge for either a gem pack or a special purchase and tells
 * PaymentWallCheck a transaction is incoming; when the paywall is off it only shows a notice.
 * Awake publishes the instance, and CloseDialog hides the panel and reports the close to
 * PaymentWallCheck.
 */
using UnityEngine;
using TMPro;
using GameBuilder;

public class CreditChargePopup : MonoBehaviour
{
	public static CreditChargePopup instance;

	public TextMeshProUGUI itemText;

	public TextMeshProUGUI descriptionText;
	public TextMeshProUGUI errorText;
	public SimpleButton closeButton;
	public GameObject block;

	void Awake()
	{
		instance = this;
	}

	public void Show(PurchaseData purchaseData, SpecialPurchaseData specialData = null)
	{
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling();
		MyUtils.Log("paywall show, purchasedata = " + purchaseData, false);
		errorText.text = string.Empty;

		if (@global.paywallEnabled)
		{
			if (block)
			{
				block.SetActive(false);
			}
			descriptionText.text = "Please enter your credit card information in the dialog that appears to complete this transaction.";

			// A gem pack takes priority; without PurchaseData the special purchase supplies the
			// title, the charged item name and the cost, charged with a quantity of 1.
			if (purchaseData)
			{
				itemText.text = purchaseData.amountRecieved + " <sprite=4> Pack";

				ServerManager.instance.PaywallCharge(purchaseData.amountRecieved, "gems", purchaseData.purchaseCost.ToString());
			}
			else
			{
				itemText.text = specialData.title;

				ServerManager.instance.PaywallCharge(1, specialData.paymentWallName, specialData.purchaseCost.ToString());
			}

			// Called after the charge is requested in either branch.
			PaymentWallCheck.instance.TransactionIncoming();

		} else
		{
			descriptionText.text = "Credit card payments for the web version of the game are still under construction - we should have them working soon. Try again later!";
		}
		
	}

	public void CloseDialog()
	{
		GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide();
		PaymentWallCheck.instance.CCDialogClosed();
	}
}

/*
 * A modal that confirms a real-money purchase of either a gem pack or a special offer. The two
 * Show overloads fill the text and set isSpecialPurchase. TransactionSuccess uses that flag to
 * either credit gems or pass the offer to StoreSceneManager. TransactionFail shows the error
 * inside the dialog without closing it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using MyBox;

public class ConfirmCCPurchase : MonoBehaviour {
  public PurchaseData purchaseData;
  public SpecialPurchaseData specialPurchaseData;
  public TextMeshProUGUI itemText;
  public TextMeshProUGUI priceText;

  public TextMeshProUGUI errorText;

  public InputField ccNumber;
  public InputField ccMonth;
  public InputField ccYear;
  public InputField CVV;
  public InputField email;

  /// <summary>
  /// Picks which of purchaseData and specialPurchaseData is current. The other field keeps whatever
  /// value it had before.
  /// </summary>
  bool isSpecialPurchase;

  public void Show (PurchaseData pData) {

    itemText.text = pData.amountRecieved + " <sprite=4> Pack";
    priceText.text = "Buy for <color=white>$" + pData.purchaseCost + "</color>";

    GameCanvas.instance.ShowModalBlock ();
    GetComponent<PanelHideShow>().Show ();
    transform.SetAsLastSibling ();

    isSpecialPurchase = false;
    purchaseData = pData;
  }

  public void Show (SpecialPurchaseData pData) {

    itemText.text = pData.title;
    priceText.text = "Buy for <color=white>$" + pData.purchaseCost + "</color>";

    GameCanvas.instance.ShowModalBlock ();
    GetComponent<PanelHideShow>().Show ();
    transform.SetAsLastSibling ();

    isSpecialPurchase = true;
    specialPurchaseData = pData;
  }

  public void BuyButton () {
    MyUtils.Log("buy button pressed", false);
  }

  public void TransactionSuccess (string receipt, string amount) {
    if (isSpecialPurchase) {
      // For special offers the dialog closes before StoreSceneManager is told of the purchase, and
      // no popup is shown here.
      Close ();
      StoreSceneManager.instance.SpecialPurchaseSucceeded(specialPurchaseData);
      return;
    } else {
      // The gem pack amount is added to the player's balance, and the same amount is reported in
      // the success popup.
      Player.instance.gems = Player.instance.gems + purchaseData.amountRecieved;
      Close ();
      NotifyPopup.instance.Show ("Success! You have purchased " + purchaseData.amountRecieved + " <sprite=4>!");
    }
  }

  public void TransactionFail (string errMessage) {
    errorText.text = errMessage;
  }

  public void Close () {
    ModalBlock.instance.Hide ();
    GetComponent<PanelHideShow>().Hide ();
  }

  public void CancelButton () {
    Close ();
  }

}

/*
 * A confirmation dialog for trading four cards plus a gem price for a new card. Show makes display
 * copies of the four source cards, and of the result card when one is given, in their spots. It
 * words the dialog as a combine when the result is known and as a gamble for a random card of the
 * given rarity otherwise. DoCombine checks gems, registers ServerConnected and ServerFailed as
 * reply methods on this object and calls CheckMail. On success, gems are deducted, the dialog
 * closes and CardCombiner.CombineCards runs.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MyBox;

public class CombinerConfirm : MonoBehaviour {

    public CardSpot[] sourceSpots;
    public CardSpot resultSpot;

    /// <summary>
    /// Display copies created by Show and owned by this dialog; CloseDialog destroys them.
    /// </summary>
    Card c1;
    Card c2;
    Card c3;
    Card c4;
    Card resultCard;
    int combineCost;

    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI buttonText;

    public SimpleButton okButton;

	public void Show (CardData card1, CardData card2, CardData card3, CardData card4, CardData result, int price, CardData.cardRarities rarity) {
		GetComponent<PanelHideShow>().Show ();
        GameCanvas.instance.ShowModalBlock ();
        ModalBlock.instance.transform.SetAsLastSibling ();
        transform.SetAsLastSibling ();

        combineCost = price;

        c1 = Factory.MakeCard (card1, true);
        c2 = Factory.MakeCard (card2, true);
        c3 = Factory.MakeCard (card3, true);
        c4 = Factory.MakeCard (card4, true);
        
        sourceSpots[0].add(c1, true);
        sourceSpots[1].add(c2, true);
        sourceSpots[2].add(c3, true);
        sourceSpots[3].add(c4, true);
        // With worldPositionStays false the card takes the spot's local space, and its world
        // position is then snapped to the spot.
        c1.transform.SetParent(sourceSpots[0].transform, false);
        c2.transform.SetParent(sourceSpots[1].transform, false);
        c3.transform.SetParent(sourceSpots[2].transform, false);
        c4.transform.SetParent(sourceSpots[3].transform, false);
        c1.transform.position = sourceSpots[0].transform.position;
        c2.transform.position = sourceSpots[1].transform.position;
        c3.transform.position = sourceSpots[2].transform.position;
        c4.transform.position = sourceSpots[3].transform.position;

        c1.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
        c2.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
        c3.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
        c4.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;

        c1.ConfigureAll ();
        c2.ConfigureAll ();
        c3.ConfigureAll ();
        c4.ConfigureAll ();


        // A null result means the outcome is random. The text then indexes rarityColors and
        // rarityNames by the rarity's integer value.
        if (result) {
            resultCard = Factory.MakeCard (result, true);
            resultSpot.add (resultCard, true);
            resultCard.transform.SetParent (resultSpot.transform, false);
            resultCard.transform.position = resultSpot.transform.position;

            resultCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            resultCard.ConfigureAll ();

            descriptionText.text = "exchange these cards and " + price + " <sprite=4> to create a <color=white>" + resultCard.cardData.displayName + "</color>?";
            buttonText.text = "Combine (" + price + "<sprite=4>)";
        } else {
            descriptionText.text = "exchange these cards and " + price + " <sprite=4> to create a random " + CardData.rarityColors[(int)rarity] + CardData.rarityNames[(int)rarity] + "</color>?";
            buttonText.text = "Gamble (" + price + "<sprite=4>)";
        }

        // DoCombine disables the button, so each Show enables it again.
        okButton.Enable();

	}

	public void CloseDialog () {

        // The fields are not cleared after destruction, but Unity's null check reports destroyed
        // objects as false, so these checks still guard repeat calls.
        if (c1) Destroy (c1.gameObject);
        if (c2) Destroy (c2.gameObject);
        if (c3) Destroy (c3.gameObject);
        if (c4) Destroy (c4.gameObject);
        if (resultCard) Destroy (resultCard.gameObject);

        GetComponent<PanelHideShow>().Hide ();
        ModalBlock.instance.Hide ();
    }

	public void DoCombine () {
        // The button stays disabled while the server reply is pending. ServerFailed enables it
        // again.
        okButton.Disable();
        
        if (Player.instance.gems >= combineCost) {
            // The method names are sent to this object when the server replies.
            ServerManager.instance.SetResultMessage(this.gameObject, "ServerConnected", "ServerFailed");
            ServerManager.instance.CheckMail();
        } else {
            NotifyPopup.instance.ShowNavigate("Need more gems!", "You do not have enough <sprite=4> to purchase this card.\nGet more <sprite=4> now?", "getGems");
        }

    }

    public void ServerConnected () {
        // A negative cost skips both the gem deduction and the combine.
        if (combineCost >= 0) {
            Player.instance.gems -= combineCost;

            CloseDialog();
            CardCombiner.instance.CombineCards(); 
        }
    }

    /// <summary>
    /// The error text is ignored, and a fixed message is shown instead.
    /// </summary>
    public void ServerFailed (string errorMessage) {
        NotifyPopup.instance.Show ("Unable to connect to the game server.");
        okButton.Enable();
    }
}

/*
 * Chest panel that owns the array of ChestSpot slots and the dialogs around them. Refresh syncs
 * each slot with the Player's chests and unlocked spot count, marks the locked slots, gives only
 * the first locked one its price and then configures every slot. Paid unlocks and spot purchases
 * both go through a confirm dialog: the request stores the slot in toUnlock, and the confirm
 * handler spends the gems, logs the purchase and acts on that stored slot. OpenChest hands a chest
 * to the open popup and empties its Player slot.
 */
using CodeStage.AntiCheat.ObscuredTypes;


using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;



public class ChestsPanel : MonoBehaviour
{
    public static ChestsPanel instance;

    public ChestSpot[] spots;

    public OpenChestPopup openChestPopup;

    public GameObject noChests;

    /// <summary>
    /// Slot waiting on a confirm dialog; PayUnlock and UnlockChestSpot set it, and OpenConfirmed
    /// and ConfirmUnlockSpot read it.
    /// </summary>
    ChestSpot toUnlock;

    public GameObject confirmDialog;
    public TextMeshProUGUI descText;

    public TextMeshProUGUI priceText;

    public GameObject confirmUnlockDialog;
    public TextMeshProUGUI confirmUnlockText;


    /// <summary>
    /// Price of each purchasable spot, indexed by spot index minus 4, since the first four spots
    /// are always unlocked.
    /// </summary>
    public int[] chestSpotPrices;

    void Start()
    {
        instance = this;
        Refresh();
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        int chestCount = 0;

        bool priceLocked = false;
        // Raises the unlocked count to at least 4 before the loop compares against it.
        if ((int)Player.instance.chestSpotsUnlocked < 4)
        {
            Player.instance.chestSpotsUnlocked = 4;
        }


        // Expects spots to hold at least Player.maxChestSpots entries.
        for (int i=0; i< Player.maxChestSpots; i++)
        {
            spots[i].playerChestIndex = i;
            if (Player.instance.currentChests[i] != null)
            {
                chestCount++;
            }
            if (i >= Player.instance.chestSpotsUnlocked)
            {
                spots[i].isLocked = true;

                // With 5 spots unlocked, spot 5 is the first locked one and gets
                // chestSpotPrices[1]; later locked spots get no price here.
                if (!priceLocked)
                {
                    spots[i].unlockPrice = chestSpotPrices[i - 4];

                    priceLocked = true;
                }
                
            }
            else
            {
                spots[i].isLocked = false;
            }
            spots[i].Configure();
        }

        if(chestCount == 0)
        {
            noChests.SetActive(true);
        }
        else
        {
            noChests.SetActive(false);
        }

    }

    public void OpenChest(int chestIndex)
    {
        RewardTable chest = Player.instance.currentChests[chestIndex];
        GameCanvas.instance.ShowModalBlock();
        ModalBlock.instance.transform.SetAsLastSibling();
        openChestPopup.gameObject.SetActive(true);
        openChestPopup.GetComponent<PanelHideShow>().Show();
        openChestPopup.transform.SetAsLastSibling();
        openChestPopup.Show(chest);
        // The slot is emptied only after the popup has received the chest.
        Player.instance.currentChests[chestIndex] = null;

        MetricsManager.Write(MetricsManager.StatType.OPENED_CHEST, 1);
        @global.chestWarningShown = false;
    }

    public void PayUnlock(ChestSpot whichSpot)
    {
        toUnlock = whichSpot;
        int openCost = whichSpot.CalcOpenGemCost();

        if (Player.instance.gems >= openCost)
        {
            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            confirmDialog.gameObject.SetActive(true);
            confirmDialog.GetComponent<PanelHideShow>().Show();
            confirmDialog.transform.SetAsLastSibling();

            descText.text = "Unlock the " + whichSpot.chest.chestName + " chest for";
            switch (whichSpot.chest.chestType)
            {
                case RewardTable.chestTypes.EPIC:
                    descText.text = "Unlock the <color=purple>" + whichSpot.chest.chestName + "</color> chest for";
                    break;
                case RewardTable.chestTypes.GOLD:
                    descText.text = "Unlock the <color=yellow>" + whichSpot.chest.chestName + "</color> chest for";
                    break;
                case RewardTable.chestTypes.SILVER:
                    descText.text = "Unlock the <color=white>" + whichSpot.chest.chestName + "</color> chest for";
                    break;
                case RewardTable.chestTypes.WOOD:
                    descText.text = "Unlock the <#C17F60FF>" + whichSpot.chest.chestName + "</color> chest for";
                    break;
            }

            priceText.text = openCost + " <sprite=4>?";
        }
        else
        {
            NotifyPopup.instance.ShowNavigate("Need Gems!", "You do not have enough <sprite=4> to open this chest. Get more <sprite=4> now?", "getGems");

        }
    }

    public void OpenConfirmed()
    {
        ModalBlock.instance.Hide();
        confirmDialog.GetComponent<PanelHideShow>().Hide();

        // Recomputed at confirm time from the slot's current secondsRemaining, which the timer
        // keeps lowering while the dialog is open, so the charge can be below the quoted price.
        int openCost = toUnlock.CalcOpenGemCost();
        Player.instance.gems -= openCost;

        ServerManager.instance.LogPurchase("pay_unlock_chest", 1, "price:" + openCost);

        OpenChest(toUnlock.playerChestIndex);
        // Clear stops the slot's timer loop now that its chest is gone.
        toUnlock.Clear();
        TreasureSceneManager.instance.treasureOpened = true;
      
    }

    public void OpenCanceled()
    {
        ModalBlock.instance.Hide();
        confirmDialog.GetComponent<PanelHideShow>().Hide();
    }

    public void UnlockChestSpot(ChestSpot spot)
    {
        GameCanvas.instance.ShowModalBlock();
        confirmUnlockDialog.SetActive(true);
        confirmUnlockDialog.GetComponent<PanelHideShow>().Show();
        // Raises the modal block first and then the dialog, so the dialog sits above the block.
        ModalBlock.instance.transform.SetAsLastSibling();
        confirmUnlockDialog.transform.SetAsLastSibling();
        confirmUnlockText.text = spot.unlockPrice.ToString() + " <sprite=4>?";
        toUnlock = spot;
    }

    public void ConfirmUnlockSpot()
    {
        Player.instance.gems -= toUnlock.unlockPrice;
        ModalBlock.instance.Hide();
        confirmUnlockDialog.GetComponent<PanelHideShow>().Hide();
        // Refresh then sees one more unlocked spot and moves the price to the next locked one.
        Player.instance.chestSpotsUnlocked = (int)Player.instance.chestSpotsUnlocked + 1;
        ServerManager.instance.LogPurchase("chest_spot", 1, "price:" + toUnlock.unlockPrice.ToString());
        Refresh();
        // Runs after Refresh, because the Configure call inside Refresh turns this particle off.
        toUnlock.PlayUnlockParticle();
        @global.chestWarningShown = false;

    }

    public void CancelUnlockSpot()
    {
        ModalBlock.instance.Hide();
        confirmUnlockDialog.GetComponent<PanelHideShow>().Hide();
    }

}

/*
 * Lets the player spend one consumable inventory item, matched by the prefab's itemName, to
 * trigger the refresh or crew action chosen by mode. Refresh looks the item up in TreasureManager
 * on Start and on every enable. It shows the count and enables the SimpleButton only while the
 * count is positive. ButtonPressed either shows a confirmation dialog above the modal block or
 * calls ActionConfirmed directly. ActionConfirmed removes one item, calls the mode's manager if
 * its instance exists, then re-reads the item to update or retire the button.
 */
using TMPro;
using DG.Tweening;
using System;
using UnityEngine;

public class ButtonGoodies : MonoBehaviour {
    public TextMeshProUGUI counterText;         // assign in Inspector
    public InventoryItem goodyBoxPrefab;        // assign in Inspector
    public InventoryItem goodyBox;              // will be populated from matching InventoryItem
    public PanelHideShow confirmationDialog;    // assign in Inspector if needed
    public bool disableOnly;                    // true to show but disable

    public enum modes {
        CARD_REFRESH,
        ARENA_REFRESH,
        CREW_NEXT_OPPONENT,
        CREW_VISION_POTION,
        CREW_DEFENSE_REFRESH,
        CREW_OFFENSE_REFRESH,
        TOURNEY_REFRESH
    }

    public modes mode;                          // assign in Inspector

    void Start() {
        Refresh();
    }

    private void Refresh() {
        // The lookup is by name, so goodyBox is the inventory's own entry, not the prefab.
        goodyBox = TreasureManager.instance.GetItem(goodyBoxPrefab.itemName);
        if (goodyBox) {
            int count = goodyBox.itemCount;
            counterText.text = count.ToString();
            // A count of zero or below disables the button but keeps it and its counter visible.
            if (count <= 0) {
                GetComponent<SimpleButton>().Disable();
            } else {
                GetComponent<SimpleButton>().Enable();
            }
        } else {
            MyUtils.LogWarning("Unable to find goody box in inventory");
            // If the item is missing from the inventory, disableOnly keeps the button shown at 0.
            // Otherwise the whole object is hidden.
            if (disableOnly) {
                counterText.text = "0";
                GetComponent<SimpleButton>().Disable();
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    public void OnEnable() {
        Refresh();
    }

    public void ButtonPressed() {
        // Presses do nothing when the item is missing or its count is zero.
        if (goodyBox && goodyBox.itemCount > 0) {
            if (confirmationDialog) {
                GameCanvas.instance.ShowModalBlock();
                // The modal block goes to the top first, and the dialog is moved after it below,
                // so the dialog draws above the block.
                ModalBlock.instance.transform.SetAsLastSibling();

                // Only the arena and tourney modes rewrite the dialog's first text. Other modes
                // keep whatever text the dialog already holds.
                switch (mode) {
                    case modes.ARENA_REFRESH:
                        TextMeshProUGUI okText = confirmationDialog.GetComponentInChildren<TextMeshProUGUI>();
                        okText.text =
                            "Use a <color=white>Rare Coin</color> to refresh your Arena opponents?";
                        break;
                    case modes.TOURNEY_REFRESH:
                        TextMeshProUGUI tourneyText = confirmationDialog.GetComponentInChildren<TextMeshProUGUI>();
                        tourneyText.text =
                            "Use a <color=white>Rare Coin</color> to refresh your Tourney opponents?";
                        break;
                }
                confirmationDialog.Show();
                confirmationDialog.transform.SetAsLastSibling();
            } else {
                ActionConfirmed();
            }
        }
    }

    public void ActionConfirmed() {
        // The item is spent before the action and regardless of whether the mode's manager
        // instance exists in the current scene.
        TreasureManager.instance.RemoveItem(goodyBox, 1);

        switch (mode) {
            case modes.CARD_REFRESH:
                // The store tick time is set to a fixed past date even when no CardStoreManager is
                // present.
                Player.instance.storeTickDateTime = new DateTime(2016, 1, 1);
                if (CardStoreManager.instance) {
                    CardStoreManager.instance.RefreshNow();
                }
                break;
            case modes.ARENA_REFRESH:
                if (ArenaSceneManager.instance) {
                    ArenaSceneManager.instance.ForceRefresh();
                }
                break;
            case modes.CREW_NEXT_OPPONENT:
                if (ChooseCrewOpponent.instance) {
                    ChooseCrewOpponent.instance.CoinButton();
                }
                break;
            case modes.CREW_VISION_POTION:
                if (ChooseCrewOpponent.instance) {
                    ChooseCrewOpponent.instance.PotionButton();
                }
                break;
            case modes.CREW_OFFENSE_REFRESH:
                if (CrewBattles.instance) {
                    CrewBattles.instance.RefreshOffense();
                }
                break;
            case modes.CREW_DEFENSE_REFRESH:
                if (CrewBattles.instance) {
                    CrewBattles.instance.RefreshDefense();
                }
                break;
            case modes.TOURNEY_REFRESH:
                if (TourneyManager.instance) {
                    TourneyManager.instance.RefreshOpponents();
                }
                break;
        }

        // Looks the item up again after the removal to read the remaining count.
        goodyBox = TreasureManager.instance.GetItem(goodyBoxPrefab.itemName);
        // At zero, the button is disabled and the count clamped to 0. Unless disableOnly is set,
        // the button shrinks away between 1 and 1.5 s and is destroyed at 2 s, after the tween
        // ends. If the item is no longer found, Refresh applies the missing-item rule.
        if (goodyBox && goodyBox.itemCount <= 0) {
            GetComponent<SimpleButton>().Disable();
            goodyBox.itemCount = 0;
            counterText.text = "0";
            if (!disableOnly) {
                transform.DOScale(0f, 0.5f).SetDelay(1f);
                Destroy(gameObject, 2f);
            }
        } else {
            Refresh();
        }
    }
}

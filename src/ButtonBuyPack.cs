/*
 * Shows a reminder button when the player can afford a card pack or has a chest ready, depending
 * on the Inspector mode. A coroutine started in Start re-checks Player state about once a second.
 * It shows or hides hideObject and sets the icon sprite and tooltip text. Pressing the button
 * opens a NotifyPopup prompt that navigates to "buyPack" or "treasures".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBuyPack : MonoBehaviour {
    public GameObject packObject;                                
    public GameObject chestObject;                               
    public GameObject hideObject;                                
    public Image icon;                                           
    public Sprite packSprite;                                    
    /// <summary>
    /// Indexed by the chest type cast to int, so it needs an entry at the index of every chest type
    /// ChestReadyToOpen can return.
    /// </summary>
    public Sprite[] chestSprites;                                
    public Tooltip toolTip;                                      
    
    public enum buttonModes {
        PACK,
        CHEST
    }

    public buttonModes buttonMode;                    

    void Start() {
        StartCoroutine(CheckBuyPack());
    }

    /// <summary>
    /// The mode alone picks the prompt; this does not re-check whether a pack or chest is still
    /// available.
    /// </summary>
    public void PackButtonPressed() {
        if(buttonMode == buttonModes.PACK) {
            NotifyPopup.instance.ShowNavigate("Pack Available!",
                "Warlord, you have enough <sprite=2> to purchase a new card pack. Visit the shop now?", "buyPack");
        } else {
            NotifyPopup.instance.ShowNavigate("Chest Available!",
                "Warlord, you have a chest ready to open. View your chests now?", "treasures");
        }
    }

    /// <summary>
    /// After each check it waits one second and starts a fresh run of itself, so the button keeps
    /// tracking gold and chests while the coroutine runs.
    /// </summary>
    public IEnumerator CheckBuyPack() {
        switch (buttonMode) {
            case buttonModes.CHEST:
                RewardTable.chestTypes chestReady = Player.instance.ChestReadyToOpen();
                if (chestReady == RewardTable.chestTypes.NONE) {
                    // hideObject is the visible part of the button: inactive when no chest is
                    // ready, active otherwise.
                    hideObject.SetActive(false);
                } else {
                    hideObject.SetActive(true);
                    icon.sprite = chestSprites[(int)chestReady];
                    toolTip.tooltipText = "You have a chest that is ready to open!";
                }
                break;
            case buttonModes.PACK:
                // The reminder appears once gold reaches the threshold. For example, a threshold
                // of 500 with 500 gold shows it, and 499 gold hides it.
                if (Player.instance.gold >= Player.instance.packReminderThreshhold) {
                    hideObject.SetActive(true);
                    icon.sprite = packSprite;
                    buttonMode = buttonModes.PACK;
                    toolTip.tooltipText = "You have enough gold to purchase a pack!";
                } else {
                    hideObject.SetActive(false);
                }
                break;
        }
        yield return new WaitForSeconds(1f);
        StartCoroutine(CheckBuyPack());
    }
}

/*
 * Loads saved decks from the number keys: Update turns a key press into a deck index, and LoadDeck
 * switches the player's deck, refreshes whatever deck views are open and shows a notifier message.
 * Shift state comes from OnGUI and is kept in a static field. Disable blocks loading until Enable
 * or the next scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class HotkeyManager : MonoBehaviour
{
    public static HotkeyManager instance;
    public CanvasGroup notifierPrefab;
    public int loadedDeck;
    public bool disabled;

    /// <summary>
    /// Set from each GUI event in OnGUI, which runs after Update, so Update reads the state left by
    /// the last event handled.
    /// </summary>
    static bool shiftOn;

    void Start()
    {
        instance = this;
    }

    void Update()
    {
        // Keys 1 to 9 map to 0 to 8 and 0 maps to 9; only the first key found in this order counts
        // in a frame.
        int deckID = -1;
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            deckID = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            deckID = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            deckID = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            deckID = 3;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            deckID = 4;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            deckID = 5;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            deckID = 6;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            deckID = 7;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            deckID = 8;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            deckID = 9;
        }

        if (deckID >= 0)
        {
            if (shiftOn)
            {
                // Shift moves to the second set of ten, e.g. Shift+3 gives index 12, shown to the
                // player as deck 13.
                deckID += 10;
            }
            LoadDeck(deckID);
        }
    }

    void OnGUI()
    {
        Event currentEvent = Event.current;
        shiftOn = currentEvent.shift;
    }

    public void LoadDeck(int deckID)
    {
        // When disabled nothing happens, not even a message.
        if (disabled) return;

        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        loadedDeck = deckID;
        // The notifier is created on every call, parented to the game canvas with its local layout
        // kept and drawn on top; its text reports the outcome.
        CanvasGroup temp = Instantiate(notifierPrefab);

        temp.transform.SetParent(GameCanvas.instance.transform, false    );
        temp.transform.SetAsLastSibling();
        TextMeshProUGUI text = temp.GetComponentInChildren<TextMeshProUGUI>();
        string localDeckID = (deckID + 1).ToString();

        // Loading is allowed only in these scenes; elsewhere the message says it cannot be done
        // now.
        if (sceneName == "arena" || sceneName == "mission" || sceneName == "deck" || sceneName=="home" || sceneName=="crew" || sceneName=="treasures")
        {
            MyUtils.Log("Attempting to load " + localDeckID);
            // An index at or past the unlocked slot count, e.g. 12 with 10 slots, is refused as
            // locked.
            if (deckID < Player.instance.deckSlots.Count)
            {
                Player.instance.LoadDeck(deckID);
                if (sceneName == "deck")
                {
                    DeckViewer.instance.LoadDeck();
                    CollectionViewer.instance.DelayedRefreshAll();
                }
                else if(sceneName=="mission")
                {
                    if(MissionDetail.instance && MissionDetail.instance.gameObject.activeInHierarchy)
                    {
                        MissionDetail.instance.UpdateStats();
                    }
                }
                text.text = "Deck <color=white>" + localDeckID + "</color> has been loaded (<color=white>";
                // The deck name is added only when it is set.
                if (Player.instance.deck.deckName!=string.Empty)
                {
                    text.text += Player.instance.deck.deckName + "</color> ";
                }
                text.text += "using <color=white>" + Player.instance.selectedHero.displayName + "</color>)";
            }
            else
            {
                MyUtils.Log("deckID = " + deckID + " deckname = " + localDeckID + " Player slots = " + Player.instance.deckSlots.Count);
                text.text = "Unable to load deck " + localDeckID + " as it has not been unlocked!";
            }
        } else
        {
            text.text = "Unable to load deck " + localDeckID + " at this time.";
        }
        // In the splash and shop scenes the notifier is destroyed at once, so no message remains.
        if(sceneName=="splash" || sceneName=="shop")
        {
            Destroy(temp.gameObject);
        }
        // Open dialogs and menus are refreshed after every attempt, including refused ones.
        if (SelectArmyDialog.instance && SelectArmyDialog.instance.gameObject.activeInHierarchy)
        {
            SelectArmyDialog.instance.Refresh();
        }
        if(BottomMenu.instance)
        {
            BottomMenu.instance.UpdateHeroButtonImages();
        }
        if (ColiseumDialog.instance)
        {
            ColiseumDialog.instance.UpdateSelectArmyImages();
        }
        if(ChooseCrewOpponent.instance)
        {
            ChooseCrewOpponent.instance.UpdateSelectArmyButton();
        }
    }

    public void Disable()
    {
        disabled = true;
    }

    public void Enable()
    {
        disabled = false;
    }

    /// <summary>
    /// Every scene load re-enables hotkeys, so Disable lasts only until the next load.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        //called after every level loaded
        disabled = false;
    }
}

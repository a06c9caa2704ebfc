/*
 * Fills a scrolling list with one item per hero in heroOrder, either every hero or, in shop mode,
 * only locked ones, and handles selecting, inspecting and buying heroes from those items. Buying
 * takes two steps: BuyHero checks funds and opens a confirmation dialog, and ConfirmUnlock checks
 * again, spends a free premium hero or gems, unlocks, refreshes every item and selects the new
 * hero. Leaving the scene drops deck equipment the selected hero cannot use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeroSceneManager : MonoBehaviour
{
    public static HeroSceneManager instance;

    public bool shopMode;
    public GameObject heroItemPrefab;
    public ItemListManager itemList;
    public ScrollRect myScrollRect;
    public GameObject confirmUnlockDialog;
    public TextMeshProUGUI confirmDescText;
    public TextMeshProUGUI confirmPriceText;
    public HeroData heroToUnlock;
    public GameObject allHeroesUnlocked;
    private HeroItem selectedItem;
    public List<HeroData> heroOrder;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        int h = 0;
        if (myScrollRect)
        {
            myScrollRect.StopMovement();
            myScrollRect.enabled = false;
        }
        for (int i = 0; i < heroOrder.Count; i++)
        {
            // Looks the hero up by name so the item uses the object held by HeroManager, which for
            // player heroes is the runtime copy.
            HeroData hero = HeroManager.instance.GetHero(heroOrder[i].heroName);
            if ((shopMode && hero.unlocked == false) || !shopMode)
            {
                // don't create the particular type of hero entry
                bool create = true;
                // Locked special heroes are hidden, and prototype heroes appear only in
                // development builds.
                if (hero.unlockType == HeroData.unlockTypes.SPECIAL && hero.unlocked == false)
                {
                    create = false;
                }
                // don't create prototype heroes unless we want to unlock
                if(hero.prototype && !Debug.isDebugBuild)
                {
                    create = false;
                }
                if (create)
                {
                    GameObject instance = GameObject.Instantiate(heroItemPrefab);
                    HeroItem item = instance.GetComponent<HeroItem>();
                    FadeInOnEnable fadeIn = item.GetComponent<FadeInOnEnable>();
                    if (fadeIn)
                    {
                        // h counts created items, so fades start 0.06 s apart: the fifth item
                        // waits 0.24 s.
                        fadeIn.startDelay = h * 0.06f;
                    }
                    h++;

                    item.heroData = hero;
                    item.Configure();
                    itemList.AddItem(instance);
                }
            }
        }
        // With nothing listed the all-unlocked notice shows and scrolling stays off.
        if (h == 0)
        {
            allHeroesUnlocked.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(ScrollHack());
        }
        // The loading monitor is flagged ready on both paths.
        GetComponent<LoadingPanelMonitor>().ready = true;
    }

    public System.Collections.IEnumerator ScrollHack()
    {
        yield return new WaitForSeconds(0.5f);
        myScrollRect.enabled = true;
    }

    public void SelectHero(HeroItem heroItem)
    {
        Player.instance.selectedHero = heroItem.heroData;
        Refresh();
    }

    public void GetInfo(HeroItem heroItem)
    {
        GameCanvas.instance.ShowHeroDetailDialog(heroItem.heroData, 0);
    }

    public void BuyHero(HeroItem heroItem)
    {
        heroToUnlock = heroItem.GetComponent<HeroItem>().heroData;
        selectedItem = heroItem;
        // Either enough gems or at least one free premium hero opens the dialog; the free hero
        // takes priority and its price line is left empty.
        if (Player.instance.gems >= heroToUnlock.unlockCost || (int) Player.instance.freePremiumHero > 0)
        {
            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            confirmUnlockDialog.SetActive(true);
            confirmUnlockDialog.GetComponent<PanelHideShow>().Show();
            confirmUnlockDialog.transform.SetAsLastSibling();
            if ((int)Player.instance.freePremiumHero > 0)
            {
                confirmDescText.text = "Unlock <color=white>" + heroToUnlock.heroName + ", " + heroToUnlock.heroTitle + "</color>?";
                confirmPriceText.text = string.Empty;
            }
            else
            {
                confirmDescText.text = "Unlock <color=white>" + heroToUnlock.heroName + ", " + heroToUnlock.heroTitle + "</color> for";
                confirmPriceText.text = heroToUnlock.unlockCost + " <sprite=4>?";
            }
        }
        else
        {
            NotifyPopup.instance.ShowNavigate("Need more gems!", "You need more <sprite=4> to unlock this hero. Get more <sprite=4> now?", "getGems");
        }
    }

    public void ConfirmUnlock()
    {
        confirmUnlockDialog.GetComponent<PanelHideShow>().HideAll();

        // Funds are checked again because they may have changed while the dialog was open; the
        // free hero is spent before any gems.
        if (Player.instance.gems >= heroToUnlock.unlockCost || (int)Player.instance.freePremiumHero > 0)
        {
            if ((int)Player.instance.freePremiumHero > 0)
            {
                Player.instance.freePremiumHero -= 1;
            } else
            {
                Player.instance.gems -= heroToUnlock.unlockCost;
            }
            HeroManager.instance.UnlockHero(heroToUnlock);
            // Clearing refunded lets GetDefaultHero pick this hero again.
            heroToUnlock.refunded = false;
            Refresh();
            NotifyPopup.instance.Show(heroToUnlock.heroName + " unlocked!");
            selectedItem.unlockParticle.SetActive(true);
            SelectHero(selectedItem);
        }
        else
        {
            NotifyPopup.instance.ShowNavigate("Need more gems!", "You need more <sprite=4> to unlock this hero. Get more <sprite=4> now?", "getGems");
		}
	}

    public void Refresh()
    {
        List<GameObject> items = itemList.items;
        MyUtils.Log("Refreshing - item list count = " + items.Count);
        // Every item is reconfigured from its hero data, not only the changed one.
        foreach(GameObject go in items)
        {
            HeroItem item = go.GetComponent<HeroItem>();
            item.Configure();
        }
    }

    public void ExitScene()
    {
        // Checks both equipment slots of the current deck against the selected hero and clears any
        // it cannot equip before returning to the previous level.
        if(!Player.instance.selectedHero.CanEquip(Player.instance.deckSlots[Player.instance.selectedDeck].eq1))
        {
            Player.instance.deckSlots[Player.instance.selectedDeck].eq1 = null;
        }
        if (!Player.instance.selectedHero.CanEquip(Player.instance.deckSlots[Player.instance.selectedDeck].eq2))
        {
            Player.instance.deckSlots[Player.instance.selectedDeck].eq2 = null;
        }

        LevelManager.instance.LoadLastLevelFade();
    }
}

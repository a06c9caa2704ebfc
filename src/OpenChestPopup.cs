/*
 * Rolls a chest's rewards, credits them to the player, then spawns and animates a chest object
 * while a counter tallies the gold. Show does the rolling, crediting and spawning in one pass; a
 * DOTween completion callback chains a second rotation, and a coroutine reveals any item found
 * after a delay. Update polls the gold counter and stops the chest controller once, guarded by
 * animDone. chestObject is shared by Show, the tweens, OnDisable and CloseDialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OpenChestPopup : MonoBehaviour
{
    public RewardTable rewardTable;
    public GameObject chestPrefab;
    public float initialDelay = 1f;
    public float incrementTime = 0.1f;
    public Vector3 offset;
    public float chestScale = 4f;
    public Vector3 startRotation;
    public Vector3 endRotation;
    public Vector3 endRotation2;
    public TextMeshProUGUI titleText;
    public string titleOverride = string.Empty;
    public GameObject rareItemBackground;
    public TextMeshProUGUI rareItemText;
    public TextCounter goldTextCounter;
    public RectTransform goldGroup;
    public Image heroFG;
    public Image heroBG;
    public HeroData heroData;

    InventoryItem itemReward;
    int rewardAmount;
    GameObject chestObject;
    ChestController chestController;
    /// <summary>
    /// Keeps chestController.Stop from running on every frame after the count finishes.
    /// </summary>
    bool animDone;
    
    public float rewardGroupOffset;

    /// <summary>
    /// When true, goldReward replaces the rolled gold amount.
    /// </summary>
    public bool fixedGoldAmount;
    public int goldReward;

	void Start () {
        rareItemBackground.SetActive(false);
    }

    /// <summary>
    /// A non-null argument replaces rewardTable; passing null reuses the table already assigned.
    /// </summary>
    public void Show(RewardTable chest = null) {
        if (chestObject)
        {
            // Removes the chest from a previous Show so only one exists at a time.
            Destroy(chestObject);
        }

        if (chest) {
            rewardTable = chest;
        }
        
        rareItemBackground.gameObject.SetActive(false);

        if (rewardTable)
        {
            rewardAmount = rewardTable.GenerateGold();
            itemReward = rewardTable.GenerateItem();

            if (itemReward) {
                // A "Gem" item never reaches the treasure list; it raises gems, gemsFromItems and
                // totalGemsEarned by 1 each.
                if (itemReward.itemName == "Gem")
                {
                    Player.instance.gems += 1;
                    Player.instance.gemsFromItems += 1;
                    Player.instance.totalGemsEarned += 1;
                }
                else
                {
                    TreasureManager.instance.AddSingleItem(itemReward, true);
                }
            }
        }

        if (heroData) {
            heroFG.sprite = heroData.heroFG;
            heroBG.sprite = heroData.heroBG;
        }
        
        if(fixedGoldAmount) {
            // Overrides the roll even when there is no reward table, so a fixed amount still pays
            // out with rewardTable null.
            rewardAmount = goldReward;
        }
                
        // Gold is credited immediately, before any animation plays.
        Player.instance.gold += rewardAmount;
        Player.instance.goldFromChests += rewardAmount;
        
        chestObject = Instantiate(chestPrefab);
        Vector3 newChestPos = chestObject.transform.position;
        newChestPos += offset;
        chestObject.transform.position = newChestPos;
        chestObject.transform.localScale = Vector3.zero;
        // Scales from zero to chestScale over 0.7s. The rotation runs 1.5s to endRotation, then
        // EndChestRotate adds 0.5s to endRotation2, for 2s of turning in all.
        chestObject.transform.DOScale(chestScale, 0.7f).SetEase(Ease.InExpo);
        chestObject.transform.rotation = Quaternion.Euler(startRotation);
        chestObject.transform.DORotate(endRotation, 1.5f).SetEase(Ease.InOutCirc).OnComplete(EndChestRotate);
        chestController = chestObject.GetComponent<ChestController>();
        if (rewardTable)
        {
            chestController.chestType = rewardTable.chestType;
        }
        else
        {
            // Falls back to the wood chest type when there is no reward table.
            chestController.chestType = RewardTable.chestTypes.WOOD;
        }

        if (itemReward) {
            if (TreasureSceneManager.instance) {
                TreasureSceneManager.instance.NewTreasureFound();
            }
            
            chestController.specialTreasure = itemReward.worldObject.gameObject;
            rareItemBackground.GetComponentInChildren<Tooltip>().tooltipText = itemReward.description;
            StartCoroutine(SpecialItemText());
        }

        goldTextCounter.endValue = rewardAmount;
        goldTextCounter.StartAnim();
        
        if (titleOverride != String.Empty) {
            titleText.text = titleOverride;
        } else {
            titleText.text = "Opening <color=white>" + rewardTable.chestName + "</color> Chest...";   
        }        
    }

    IEnumerator SpecialItemText()
    {
        // The reveal waits 3s, then grows from a quarter scale to full size over 0.5s.
        yield return new WaitForSeconds(3f);

        rareItemBackground.SetActive(true);
        rareItemText.text = "Item Found: <color=white>" + itemReward.displayName + "</color>!";
        rareItemBackground.transform.localScale = Vector3.one * 0.25f;
        rareItemBackground.transform.DOScale(1f, 0.5f);
    }

    void Update()
    {
        if (goldTextCounter.countFinished && animDone == false)
        {
            // Runs once, after the gold count finishes.
            chestController.Stop();
            animDone = true;
        }
    }

    void EndChestRotate()
    {
        chestObject.transform.DORotate(endRotation2, 0.5f);
    }

    void OnDisable() {
        // Destroying here means hiding the panel also removes the world-space chest.
        Destroy(chestObject);
    }

    public void CloseDialog()
    {
        if(chestObject) {
            // Shrinks the chest over 0.5s while the panel hides.
            chestObject.transform.DOScale(0, 0.5f);
        }
        GetComponent<PanelHideShow>().HideAll();
    }
}

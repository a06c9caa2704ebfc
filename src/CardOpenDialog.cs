/*
 * Shows a dialog that reveals newly gained cards, wrapping each card in a scene-specific reveal
 * prefab with staggered fade-in, particles and rarity labels and sounds. Show runs first: it
 * records the item list's start position once, picks the buttons and reveal prefab for the scene,
 * clears the list and turns off camera controls. AddItem adds cards one at a time and accumulates
 * itemCount and itemsWidth. RecalcWidth uses those totals to size the dialog and choose the title.
 * Close restores camera controls and hides the panel.
 */
using TMPro;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardOpenDialog : MonoBehaviour {
    public static CardOpenDialog instance;
    public ItemListManager itemList;
    public GameObject revealPrefabMission;
    public GameObject revealPrefabStore;
    public GameObject revealPrefabOther;
    public GameObject revealPrefabHome;
    private GameObject revealPrefab;
    public TextMeshProUGUI titleText;
    public SimpleButton okButton;
    public SimpleButton oneButton;
    public SimpleButton viewArmyButton;
    public AudioClip rareSound;
    public string rareSoundName;
    public float rareVolume = 0.5f;
    public AudioClip ultraSound;
    public string ultraSoundName;
    public float ultraVolume = 0.5f;
    /// <summary>
    /// Reset in Show and grown by AddItem, so RecalcWidth reflects only the cards added since the
    /// last Show.
    /// </summary>
    private int itemCount = 0;
    private float itemsWidth = 0f;
    public float windowSizingFudge;
    private RectTransform myRect;
    public float centerOneCardFudge = 50f;
    public float dialogMinWidth = 500f;
    private Vector2 startingItemsRectPos;
    /// <summary>
    /// The start position is recorded once, so the single-card offset in RecalcWidth never
    /// compounds across shows.
    /// </summary>
    private bool startingPosRecorded = false;
    private bool missionMode = false;
    
    public void Show() {
        myRect = (RectTransform) transform;
        if (!startingPosRecorded) {
            startingItemsRectPos = ((RectTransform) itemList.transform).anchoredPosition;
            startingPosRecorded = true;
        }
        
        instance = this;
        // The mission and home scenes use a single button. Other scenes show OK and View Army. All
        // of these buttons start disabled.
        if(MyUtils.GetCurrentSceneName() == "mission" || MyUtils.GetCurrentSceneName() == "home") {
            missionMode = true;
            okButton.gameObject.SetActive(false);
            viewArmyButton.gameObject.SetActive(false);
            oneButton.gameObject.SetActive(true);
            oneButton.Disable();
        } else {
            oneButton.gameObject.SetActive(false);
            okButton.gameObject.SetActive(true);
            viewArmyButton.gameObject.SetActive(true);
            okButton.Disable();
            viewArmyButton.Disable();
        }

        GetComponent<PanelHideShow>().ShowAll();
        transform.SetAsLastSibling();
        itemList.ClearItems();
        itemCount = 0;
        itemsWidth = 0;
        if (viewArmyButton) {
            viewArmyButton.Disable();
        }

        if (CameraController.instance) {
            CameraController.instance.controlsEnabled = false;
        }

        // Clips are reloaded by name on each Show, replacing any clip assigned in the Inspector.
        rareSound = BundleLoader.LoadSound(rareSoundName);
        ultraSound = BundleLoader.LoadSound(ultraSoundName);

        string sceneName = MyUtils.GetCurrentSceneName();
        switch (sceneName) {
            case "mission":
                revealPrefab = revealPrefabMission;
                break;
            case "store":
                revealPrefab = revealPrefabStore;
                break;
            case "home":
                revealPrefab = revealPrefabHome;
                break;
            default:
                revealPrefab = revealPrefabOther;
                break;
        }
        itemList.Lock();
    }

    public void Close() {
        if (CameraController.instance) {
            CameraController.instance.controlsEnabled = true;
        }

        if (MissionSceneManager.instance) {
            MissionSceneManager.instance.NotifyDialogClosed();
        }
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }

    public void AddItem(Card item) {
        item.cardConfigurator.displayMode = CardConfigurator.displayModes.STORE;
        item.ConfigureAll();
       
        GameObject rewardObject = Instantiate(revealPrefab);
        // With worldPositionStays false, the card keeps its local position and scale inside the
        // reveal prefab.
        item.transform.SetParent(rewardObject.transform, worldPositionStays: false);
        itemList.AddItem(rewardObject.gameObject);
        var ral = rewardObject.GetComponent<FadeInOnEnable>();
        if (ral) {
            // Each card is staggered 0.7 s after the previous one, so card 0 fades in at 2.2 s and
            // card 1 at 2.9 s. The first two particle components start at 1.5 s and 1.8 s plus the
            // same stagger.
            ral.startDelay = 0.7f * itemCount + 2.2f;
        }
        PlayParticles[] pp = rewardObject.GetComponents<PlayParticles>();
        if (pp != null && pp.Length > 0) {
            pp[0].startDelay = 0.7f * itemCount + 1.5f;
            pp[1].startDelay = 0.7f * itemCount + 1.8f;
        }

        // Incrementing here shifts the sound delays below by one step. The first card's rare sound
        // plays at 0.7 × 1 + 1.5 = 2.2 s, together with its fade-in.
        itemCount++;
        RectTransform itemRect = (RectTransform) item.transform;
        // Adds the card's scaled width plus list spacing. For example, a 200-wide card at scale
        // 0.5 with spacing 20 adds 120.
        itemsWidth += itemRect.rect.width * itemRect.transform.localScale.x + itemList.itemSpacing;
        TextMeshProUGUI rareText = rewardObject.GetComponentInChildren<TextMeshProUGUI>();

        // Rarities other than rare, epic and legendary get an empty label.
        switch (item.cardData.rarity) {
            case CardData.cardRarities.RARE:
                rareText.text = CardData.rarityColors[2] + "Rare!</color>";
                if (rareSound) {
                    SoundPlayer.instance.PlayDelayed(rareSound, rareVolume, 0.7f * itemCount + 1.5f);
                }
                break;
            case CardData.cardRarities.ULTRARARE:
                rareText.text = CardData.rarityColors[3] + "EPIC!</color>";
                if (ultraSound) {
                    SoundPlayer.instance.PlayDelayed(ultraSound, ultraVolume, 0.7f * itemCount + 1.5f);
                }
                break;
            case CardData.cardRarities.LEGENDARY:
                rareText.text = CardData.rarityColors[4] + "LEGENDARY!</color>";
                if (ultraSound) {
                    SoundPlayer.instance.PlayDelayed(ultraSound, ultraVolume, 0.7f * itemCount + 1.5f);
                }
                break;
            default:
                rareText.text = string.Empty;
                break;
        }

        StopCoroutine("EnableOk");
        // Each added card schedules the buttons to be enabled 3 s later.
        StartCoroutine(EnableOk(3f));
    }

    private IEnumerator EnableOk(float delay) {
        yield return new WaitForSeconds(delay);
        if (missionMode) {
            oneButton.Enable();
        } else {
            okButton.Enable();
            viewArmyButton.Enable();
        }
    }

    public void RecalcWidth() {
        myRect = (RectTransform) transform;
        RectTransform itemsRect = (RectTransform) itemList.transform;
                
        // A single card is nudged by centerOneCardFudge from the recorded position. Any other
        // count resets the list to that position.
        if (itemCount == 1) {
            titleText.text = "You have gained the following card:";
            Vector2 fudgePos = startingItemsRectPos;
            fudgePos.x += centerOneCardFudge;
            itemsRect.anchoredPosition = fudgePos;
        } else {
            itemsRect.anchoredPosition = startingItemsRectPos;
            titleText.text = "You have gained the following cards:";
        }
        
        // The width is clamped to the minimum. For example, itemsWidth 360 plus a fudge of 40
        // gives 400, which rises to a dialogMinWidth of 500.
        float finalWidth = itemsWidth + windowSizingFudge;
        if (finalWidth < dialogMinWidth) {
            finalWidth = dialogMinWidth;
        }
        // Only the width changes; the dialog keeps its current height.
        myRect.sizeDelta = new Vector2(finalWidth, myRect.sizeDelta.y);
    }

    public void ArmyButton() {
        LevelManager.instance.LoadLevelFade("deck");
    }
}

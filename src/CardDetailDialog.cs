/*
 * Shows a detail panel for one card: a freshly built Card placed in mySpot, text for name,
 * description and stats, and a list of ability entries. Show opens the panel and calls Refresh,
 * which rebuilds everything from cardToDisplay and raises the modal block and the panel to the
 * top. Update pins the built card to mySpot's position. The sacrifice button and the
 * available-count text appear only in the "deck" scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class CardDetailDialog : MonoBehaviour {
    public static CardDetailDialog instance;
    public CardSpot mySpot;                         // assign in Inspector
    public CardData cardToDisplay;
    /// <summary>
    /// Card instance owned by this dialog. It is destroyed and replaced on each Refresh.
    /// </summary>
    private Card newCard;

    public TextMeshProUGUI nameText;                // assign in Inspector
    public TextMeshProUGUI statText;                // assign in Inspector
    public TextMeshProUGUI descriptionText;         // assign in Inspector
    public TextMeshProUGUI raceText;                // assign in Inspector
    public RaceIcon raceIcon;                       // set in Inspector
    public ItemListManager itemList;                // assign in Inspector
    public HeroAbilityGroup specialPrefab;          // assign in Inspector
    public TextMeshProUGUI cardsAvailableText;      // assign in Inspector
    public GameObject sacrificeButton;              // assign in Inspector

    private void Awake() {
        instance = this;
    }

    public void Show(CardData card) {
        GetComponent<PanelHideShow>().ShowAll();
        cardToDisplay = card;
        Refresh();
    }

    private void Update() {
        if (newCard) {
            // Copied every frame so the card tracks the spot if the spot moves.
            newCard.transform.position = mySpot.transform.position;
        }
    }

    public void Refresh() {
        mySpot.ClearSpot();
        if (newCard != null) {
            Destroy(newCard.gameObject);
        }
        // A new Card is built by name, and the texts below read that card's data rather than
        // cardToDisplay directly.
        newCard = Factory.MakeCard(cardToDisplay.cardName, true);
        newCard.transform.SetParent(transform);
        newCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
        newCard.cardConfigurator.ConfigureAll(newCard.cardData);
        newCard.transform.localScale = mySpot.transform.localScale;
        newCard.transform.position = mySpot.transform.position;
        mySpot.add(newCard);

        CardData data = newCard.cardData;

        //set text values
        nameText.text = data.displayName;
        descriptionText.text = data.cardDescription;
        descriptionText.GetComponent<Typewriter>().Reset();

        // Each lookup array is indexed by its enum value cast to int, and each colored run is
        // closed with a color end tag.
        string stats = "Faction: " + CardData.colorStrings[(int) data.cardColor] +
                       CardData.cardColorNames[(int) data.cardColor] + "</color>";
        stats += "\nRarity: " + CardData.rarityColors[(int) data.rarity] + CardData.rarityNames[(int) data.rarity] +
                 "</color>      Set: <color=white>" + CardData.setNames[(int) data.cardSet] +
                 "</color>";
        stats += "\n<sprite=11><color=white> " + data.startingPlayTime +
                 "</color> turns to enter combat";
        // Spells get no attack or health line, and units with noAttack get only health.
        if (data.cardType != CardData.cardTypes.SPELL) {
            if (!data.noAttack) {
                stats += "\n<sprite=8>";
                stats += "<color=white>" + data.baseAttack + "</color> attack";
                stats += "    <sprite=7><color=white>" + data.baseDefense + "</color> health";
            } else {
                stats += "\n<sprite=7><color=white>" + data.baseDefense + "</color> health";
            }
        }
        statText.text = stats;

        // Only the first hidden "Attack" or "Ranged" special becomes a basic-attack entry; any
        // later one is skipped.
        bool foundBasic = false;
        itemList.ClearItems();
        itemList.ScrollToBeginning(false);
        itemList.Lock();
        for (int i = 0; i < data.specials.Count; i++) {
            // Visible specials are colored purple for magic, red for debuff or white otherwise,
            // and magic takes precedence over debuff.
            if (data.specials[i].showSpecial) {
                HeroAbilityGroup newSpecial = Instantiate(specialPrefab);
                if (data.specials[i].magic) {
                    newSpecial.abilityName.text = "Special: <#B066FF>" + data.specials[i].specialName + "</color>";
                } else if (data.specials[i].debuff) {
                    newSpecial.abilityName.text = "Special: <color=red>" + data.specials[i].specialName + " (debuff)</color>";
                } else {
                    newSpecial.abilityName.text = "Special: <color=white>" + data.specials[i].specialName + "</color>";
                }
                // Removes "___" and fills "#targets" with the spell's target count. For example,
                // "Hits #targets foes" with 3 targets becomes "Hits 3 foes".
                newSpecial.abilityDescription.text = data.specials[i].description.Replace("___", string.Empty)
                    .Replace("#targets", data.spellTargets.ToString());
                itemList.AddItem(newSpecial.gameObject);
                FadeInOnEnable foe = newSpecial.GetComponent<FadeInOnEnable>();
                // The fade-in delay uses the index in specials, skipped entries included. Entries
                // at index 0 and 3 fade in at 0.3 s and 0.6 s.
                foe.startDelay = 0.3f + 0.1f * i;
            } else if (data.specials[i].specialName == "Attack" && !foundBasic) {
                HeroAbilityGroup newSpecial = Instantiate(specialPrefab);
                newSpecial.abilityName.text = "Basic Attack";
                newSpecial.abilityDescription.text = data.specials[i].description.Replace("___", string.Empty);
                itemList.AddItem(newSpecial.gameObject);
                FadeInOnEnable foe = newSpecial.GetComponent<FadeInOnEnable>();
                foe.startDelay = 0.3f + 0.1f * i;
                foundBasic = true;
            } else if (data.specials[i].specialName == "Ranged" && !foundBasic) {
                HeroAbilityGroup newSpecial = Instantiate(specialPrefab);
                newSpecial.abilityName.text = "Ranged Attack";
                newSpecial.abilityDescription.text = data.specials[i].description.Replace("___", string.Empty);
                itemList.AddItem(newSpecial.gameObject);
                FadeInOnEnable foe = newSpecial.GetComponent<FadeInOnEnable>();
                foe.startDelay = 0.3f + 0.1f * i;
                foundBasic = true;
            }
        }

        GameCanvas.instance.ShowModalBlock();
        // The block goes to the top first and the panel after it, so the panel draws above the
        // block.
        GameCanvas.instance.modalBlock.transform.SetAsLastSibling();
        transform.SetAsLastSibling();

        raceIcon.race = data.cardColor;
        raceIcon.Configure();

        string currentScene = SceneManager.GetActiveScene().name;
        // The sacrifice option and the owned-card count are hidden outside the deck scene.
        if (currentScene != "deck") {
            sacrificeButton.SetActive(false);
            cardsAvailableText.gameObject.SetActive(false);
        } else {
            sacrificeButton.SetActive(true);
            cardsAvailableText.gameObject.SetActive(true);
            cardsAvailableText.text = Player.instance.collection.GetCardCount(data.cardName) + " cards available";
        }
    }

    public void SacrificeButton() {
        GetComponent<PanelHideShow>().Hide();
        // Unlike Close, this path does not resume SpeedControl.
        ModalBlock.instance.Hide();
        NotifyPopup.instance.ShowSacrifice(cardToDisplay);

    }

    public void Close() {
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
        if (SpeedControl.instance) {
            SpeedControl.instance.Resume(false);
        }
    }
}

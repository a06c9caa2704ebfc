/*
 * Drives the deck scene through its public UI handlers. ToDeck starts every case: it signs up a
 * new player, adds cards and equipment, and opens the scene. Shown finds a card by name among the
 * collection's on-screen cards, and Click and Sacrifice build on it, so a card must be visible
 * under the current faction filter before they use it. The asserted numbers follow from the
 * starting state: 12 Reef Spearman in all, 3 of them in the 12-card starting army, plus 1000 gold
 * and 50 gems. Each case runs in its own Session, and the sort case shares one pair of files
 * across two sessions.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The deck scene (army builder and collection), entered from home's Army button.
public class DeckTests
{
    // A new player with extra cards (and equipment) made at home, then the Army button.
    static void ToDeck(string name)
    {
        SignIn.NewPlayer(name);
        Player.instance.collection.Add("Reef Spearman", 8);
        Player.instance.collection.Add("Coral Bulwark", 2);
        Player.instance.collection.Add("Tusk Brawler", 4);
        EquipmentManager.instance.AddEquipment("Iron Helm", 2, true);
        EquipmentManager.instance.AddEquipment("Tusk Drum", 1, true);
        EquipmentManager.instance.AddEquipment("Coral Shield", 1, true);
        HomeSceneManager.instance.LoadLevel("deck");
        // The wait checks for a full card spot as well as the scene name, so the collection has
        // laid out cards before Shown searches them; Engine.Run then gives the scene one more
        // second.
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && CollectionViewer.instance && CardSpots.instance.spots.Any(s => s.isFull())));
        Engine.Run(1f);
    }

    /// <summary>
    /// Returns the first Card in a collection spot with that name; First throws if no such card is
    /// shown, for example when another faction is selected.
    /// </summary>
    static Card Shown(string cardName)
    {
        return Object.FindObjectsOfType<Card>().First(c => c.currentCardSpot && c.currentCardSpot.type == CardSpot.types.COLLECTION && c.cardData.cardName == cardName);
    }

    // The collection's shown card of that name, clicked as the player does.
    static void Click(string cardName, int times = 1)
    {
        // The lookup is repeated for every click, so each click targets whichever card of that
        // name is shown at that moment.
        for (int i = 0; i < times; i++) CollectionViewer.instance.CardClicked(Shown(cardName));
        Engine.Run(0.5f);
    }

    // The card's detail (right click), then its Sacrifice button.
    static SacrificeDialog Sacrifice(string cardName)
    {
        // Opens the detail dialog with the card's data in place of a right click, and runs half a
        // second of engine time after each step so the dialogs can appear.
        GameCanvas.instance.ShowCardDetailDialog(Shown(cardName).cardData);
        Engine.Run(0.5f);
        CardDetailDialog.instance.SacrificeButton();
        Engine.Run(0.5f);
        return SignIn.Shown<SacrificeDialog>();
    }

    /// <summary>
    /// Name of the first card in the first collection spot, which shows what a sort or filter puts
    /// first.
    /// </summary>
    static string FirstShown() { return CardSpots.instance.spots[0].cards[0].cardData.cardName; }

    /// <summary>
    /// Counts copies by name in the currently selected army slot, which is not always slot 0.
    /// </summary>
    static int InArmy(string cardName) { return Player.instance.deckSlots[Player.instance.selectedDeck].cards.Count(c => c.cardName == cardName); }

    [Fact]
    public void CardsGoIntoTheArmyUntilItIsFullComeBackOneByOneAndTheArmyClearsAfterTheConfirmation()
    {
        using (new Session())
        {
            ToDeck("dana");
            // The starting army holds 12 cards, so 7 Reef Spearman and 1 Coral Bulwark bring it to
            // exactly 20.
            Assert.Equal(12, DeckViewer.instance.totalCardCount);
            Click("Reef Spearman", 7);
            Click("Coral Bulwark");
            Assert.Equal(20, Player.instance.deckSlots[0].cards.Count);
            Assert.Equal("army 1 of 3: (20/20)", DeckViewer.instance.deckTitleText.text);
            // 12 Reef Spearman are owned and 3 start in the army; after 7 more go in, 12 - 10 = 2
            // remain shown.
            Assert.Equal(2, CollectionViewer.instance.GetCurrentCardCount("Reef Spearman"));
            // A click on a full army is refused: the count stays 20 and the collection is masked
            // with the full-army message.
            Click("Reef Spearman");
            Assert.Equal(20, Player.instance.deckSlots[0].cards.Count);
            Assert.True(CollectionViewer.instance.collectionDisableMask.activeSelf);
            Assert.Equal("Your army is full.", CollectionViewer.instance.collectionDisableMask.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

            // Clicking the army's Reef Spearman row takes one copy back: 10 in the army drop to 9,
            // and the shown count rises from 2 to 3.
            GameObject reefRow = DeckViewer.instance.listManager.items.First(g => g.GetComponent<DeckItem>().cardData.cardName == "Reef Spearman");
            DeckViewer.instance.ItemClicked(reefRow);
            Assert.Equal(9, InArmy("Reef Spearman"));
            Assert.Equal(3, CollectionViewer.instance.GetCurrentCardCount("Reef Spearman"));

            // Clearing asks first; only after ConfirmYes is the army emptied and all 12 Reef
            // Spearman shown again.
            DeckViewer.instance.ClearDeck();
            ConfirmationDialog confirm = SignIn.Shown<ConfirmationDialog>();
            Assert.Equal("Clear Army?", confirm.headerText.text);
            confirm.ConfirmYes();
            Engine.Run(0.5f);
            Assert.Empty(Player.instance.deckSlots[0].cards);
            Assert.Equal(12, CollectionViewer.instance.GetCurrentCardCount("Reef Spearman"));
        }
    }

    [Fact]
    public void SlotsAreSwitchedAndTheNextSlotIsBoughtWithGemsUntilTheGemsRunShort()
    {
        using (new Session())
        {
            ToDeck("dana");
            // Slot indexes start at 0, so selectedDeck 1 is the second army, titled "army 2 of 3".
            DeckViewer.instance.NextDeckButton();
            Engine.Run(0.5f);
            Assert.Equal(1, Player.instance.selectedDeck);
            Click("Coral Bulwark");
            Assert.Equal("army 2 of 3: (1/20)", DeckViewer.instance.deckTitleText.text);
            // The third slot is still locked, so moving onto it shows the lock panel with a 25 gem
            // price in place of an army.
            DeckViewer.instance.NextDeckButton();
            Assert.True(DeckViewer.instance.slotLocked.activeSelf);
            Assert.Equal("unlock for 25 <sprite=4>", DeckViewer.instance.slotUnlockCostText.text);

            // Unlocking spends 25 of the starting 50 gems, sets maxDeckSlots to 3 and raises the
            // title's total from 3 to 4.
            DeckViewer.instance.UnlockDeckButton();
            DeckViewer.instance.ConfirmUnlockSpot();
            Engine.Run(0.5f);
            Assert.Equal(25, (int)Player.instance.gems);
            Assert.Equal(3, (int)Player.instance.maxDeckSlots);
            Assert.Equal("army 3 of 4: (0/20)", DeckViewer.instance.deckTitleText.text);

            // With 25 gems left the next locked slot is refused: the Need Gems prompt appears and
            // neither gems nor slot count change.
            DeckViewer.instance.NextDeckButton();
            DeckViewer.instance.UnlockDeckButton();
            Engine.Run(0.5f);
            Assert.Equal("Need Gems!", SignIn.Shown<NavigationPrompt>().header);
            Assert.Equal(3, (int)Player.instance.maxDeckSlots);
            Assert.Equal(25, (int)Player.instance.gems);

            // Two steps back from the locked fourth view land on selectedDeck 1, whose Coral
            // Bulwark shows that switching slots kept each army's cards.
            DeckViewer.instance.LastDeckButton();
            DeckViewer.instance.LastDeckButton();
            Engine.Run(0.5f);
            Assert.Equal(1, Player.instance.selectedDeck);
            Assert.Equal(1, InArmy("Coral Bulwark"));
        }
    }

    [Fact]
    public void AnArmyOfTwentyIsSetAsTheDefenceOnTheServerAndNamedGivenACardBackAndExported()
    {
        using (var s = new Session())
        {
            ToDeck("dana");
            // With only the 12 starting cards the dialog opens with its set button disabled and
            // the second card back locked; it is closed before cards are added.
            DeckViewer.instance.SetDefenseDeck();
            Engine.Run(0.5f);
            SetDefenseDialog dialog = SetDefenseDialog.instance;
            Assert.False(dialog.setDefenseButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            Assert.True(dialog.cardBackLocks[1].activeSelf);
            Assert.False(dialog.cardBackSelectors[1].GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            dialog.Close();

            // Eight Reef Spearman fill the army to 20, which enables setting the defence.
            Click("Reef Spearman", 8);
            DeckViewer.instance.SetDefenseDeck();
            Engine.Run(0.5f);
            Assert.True(dialog.setDefenseButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            dialog.SetDefenseButton();
            // The save reaches the session's server over time, so the test waits for the account's
            // Defense before checking its 20 cards and the 400 Elo stored with it.
            Assert.True(SignIn.Until(() => s.Server.state.Accounts["dana"].Defense != null));
            Assert.Equal("Defenses set.", dialog.errorText.text);
            Assert.True(Player.instance.fixedDefense);
            Assert.Equal(20, s.Server.state.Accounts["dana"].Defense["cards"].AsArray().Count);
            Assert.Equal(400, s.Server.state.Accounts["dana"].Elo);

            // The typed name holds quotes, a backslash and a slash, and the saved deck name comes
            // out as "IronWall".
            dialog.nameInput.text = "\"Iron\\/Wall\"";
            dialog.SelectCardBack(0);
            dialog.ClearDefenseButton();
            Assert.Equal("Defenses cleared.", dialog.errorText.text);
            Assert.False(Player.instance.fixedDefense);
            // The export lists the hero first and then counts by name: 3 + 8 = 11 Reef Spearman
            // and the 3 starting Tusk Brawler.
            dialog.CopyToClipboard();
            Engine.Run(0.5f);
            Assert.Equal("IronWall", Player.instance.deckSlots[0].deckName);
            Assert.Equal(Deck.cardBacks.NORMAL, Player.instance.deckSlots[0].cardBack);
            string export = SignIn.Shown<CopyPasteDialog>().inputField.text;
            Assert.StartsWith("Hero: Grull Ironhide\n11 Reef Spearman\n3 Tusk Brawler\n", export);
        }
    }

    [Fact]
    public void FourCardsCombineIntoTheirEvolutionOrGambleForOneOfTheirRarityForGems()
    {
        using (new Session())
        {
            ToDeck("dana");
            // ORC is selected so Tusk Brawler is among the shown cards before its four copies are
            // clicked into the combiner.
            DeckViewer.instance.ToggleCombiner();
            CardCombiner combiner = CardCombiner.instance;
            CollectionViewer.instance.SelectColor((int)CardData.cardColors.ORC);
            Engine.Run(0.5f);
            Click("Tusk Brawler", 4);
            Assert.Equal("click combine to upgrade", combiner.errorText.text);
            // Four copies of one card combine for 2 gems: 50 drop to 48, one Tusk Chieftain is
            // gained, and 8 - 4 = 4 Tusk Brawler remain.
            combiner.ShowConfirmDialog();
            CombinerConfirm confirm = SignIn.Shown<CombinerConfirm>();
            Assert.Equal("Combine (2<sprite=4>)", confirm.buttonText.text);
            confirm.DoCombine();
            Engine.Run(1f);
            Assert.Equal(48, (int)Player.instance.gems);
            Assert.Equal(1, Player.instance.collection.CardCount("Tusk Chieftain"));
            Assert.Equal(4, Player.instance.collection.CardCount("Tusk Brawler"));

            CollectionViewer.instance.SelectColor((int)CardData.cardColors.ATLANTEAN);
            Engine.Run(0.5f);
            // A Coral Bulwark with three Reef Spearman is rejected for rarity. Removing the Coral
            // Bulwark from the first combiner spot and adding a Grove Warden gives four cards of
            // one rarity but different names, which the button offers as a gamble.
            Click("Coral Bulwark");
            Click("Reef Spearman", 3);
            Assert.Equal("<color=red>cards must have the same rarity</color>", combiner.errorText.text);
            combiner.CardClicked(combiner.combinerSpots[0].cards[0]);
            CollectionViewer.instance.SelectColor((int)CardData.cardColors.HIGH_ELF);
            Engine.Run(0.5f);
            Click("Grove Warden");
            Assert.Equal("Gamble", combiner.buttonText.text);
            // With 0 gems the gamble is refused and no Reef Spearman are spent; confirm is still
            // the dialog captured for the first combine.
            Player.instance.SetGems(0);
            combiner.ShowConfirmDialog();
            confirm.DoCombine();
            Engine.Run(0.5f);
            Assert.Equal("Need more gems!", SignIn.Shown<NavigationPrompt>().header);
            Assert.Equal(12, Player.instance.collection.CardCount("Reef Spearman"));

            // Pointing the server URL at an unreachable local port makes the gamble fail with the
            // connection popup; the URL is restored before the real attempt.
            Player.instance.SetGems(5);
            string url = ServerManager.instance.serverURL;
            ServerManager.instance.serverURL = "http://127.0.0.1:1/";
            confirm.DoCombine();
            Assert.True(SignIn.Until(() => SignIn.Shown<PopupDialog>() != null));
            Assert.Equal("Unable to connect to the game server.", SignIn.Shown<PopupDialog>().bodyText.text);
            ServerManager.instance.serverURL = url;
            // The snapshot lets the test find the single card whose count rose. The gamble cost 1
            // of 5 gems, took 3 Reef Spearman (12 down to 9) and gave one other common card.
            var before = Player.instance.collection.cards.ToDictionary(k => (string)k.Key, k => (int)k.Value);
            confirm.DoCombine();
            Engine.Run(1f);
            Assert.Equal(4, (int)Player.instance.gems);
            Assert.Equal(9, Player.instance.collection.CardCount("Reef Spearman"));
            string gained = Player.instance.collection.cards.Select(k => (string)k.Key).Single(n => Player.instance.collection.CardCount(n) > (before.ContainsKey(n) ? before[n] : 0));
            Assert.NotEqual("Reef Spearman", gained);
            Assert.Equal(CardData.cardRarities.COMMON, Factory.GetCardData(gained).rarity);
        }
    }

    [Fact]
    public void SparesAreSacrificedForGoldGemsForARefundableCardOrHeroExperience()
    {
        using (new Session())
        {
            ToDeck("dana");
            // 12 owned minus 3 in the army leaves 9 available; the count stops at 0, and at 0 the
            // gold button is disabled.
            SacrificeDialog dialog = Sacrifice("Reef Spearman");
            Assert.Equal("9 cards available", dialog.totalCardCount.text);
            dialog.DecrementCount();
            Assert.Equal("0", dialog.sacrificeCardCount.text);
            Assert.False(dialog.goldButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            // Twelve increments stop at the 9 available, and six decrements leave 3, worth 150
            // gold at 50 each.
            for (int i = 0; i < 12; i++) dialog.IncrementCount();
            Assert.Equal("9", dialog.sacrificeCardCount.text);
            for (int i = 0; i < 6; i++) dialog.DecrementCount();
            Assert.Equal("Exchange for <color=white>150</color> <sprite=2>", dialog.goldRewardText.text);
            // 1000 starting gold plus 150 gives 1150; the 9 copies left are split between the army
            // and the collection view.
            dialog.SacrificeGold();
            Engine.Run(1.5f);
            Assert.Equal(1150, (int)Player.instance.gold);
            Assert.Equal(9, Player.instance.collection.CardCount("Reef Spearman"));
            Assert.Equal(9, InArmy("Reef Spearman") + CollectionViewer.instance.GetCurrentCardCount("Reef Spearman"));
            Assert.Equal("You have recieved <color=white>150</color> <sprite=2> in exchange for <color=white>3 Reef Spearman</color> cards.", SignIn.Shown<PopupDialog>().bodyText.text);

            dialog = Sacrifice("Coral Bulwark");
            // One Coral Bulwark is offered for 12 gems rather than gold, taking gems from 50 to 62
            // and leaving 1 copy.
            dialog.IncrementCount();
            Assert.Equal("Exchange for <color=white>12</color> <sprite=4>", dialog.goldRewardText.text);
            dialog.SacrificeGold();
            Engine.Run(1.5f);
            Assert.Equal(62, (int)Player.instance.gems);
            Assert.Equal(1, Player.instance.collection.CardCount("Coral Bulwark"));

            CollectionViewer.instance.SelectColor((int)CardData.cardColors.ORC);
            Engine.Run(0.5f);
            // Tusk Brawler is shown only under ORC. Two copies give 300 hero experience, after
            // which the hero shows 400 xp at level 3, and 8 - 2 = 6 copies remain.
            dialog = Sacrifice("Tusk Brawler");
            dialog.IncrementCount();
            dialog.IncrementCount();
            Assert.Equal("Exchange for <color=white>300</color> <sprite=3>", dialog.xpRewardText.text);
            dialog.SacrificeXP();
            Engine.Run(1.5f);
            Assert.Equal(400, Player.instance.selectedHero.xp);
            Assert.Equal(3, Player.instance.selectedHero.level);
            Assert.Equal(64, (int)Player.instance.gems);
            Assert.Equal(6, Player.instance.collection.CardCount("Tusk Brawler"));
        }
    }

    [Fact]
    public void TheCollectionIsFilteredAndSortedTheSortIsKeptForTheNextStartAndTheSceneLeadsToHeroesAndHome()
    {
        // Both sessions use the same prefs and data files, so a setting made in the first is read
        // back by the second.
        using (var f = new Files())
        {
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                ToDeck("dana");
                // SortRarity flips the order on each call: the default puts Coral Bulwark first,
                // the next call Reef Spearman, the next Coral Bulwark, and the third call leaves
                // Reef Spearman first for the restart.
                Assert.Equal("Coral Bulwark", FirstShown());
                CollectionViewer.instance.SortRarity();
                Assert.Equal("Reef Spearman", FirstShown());
                CollectionViewer.instance.SortRarity();
                Assert.Equal("Coral Bulwark", FirstShown());
                CollectionViewer.instance.SortRarity();
                CollectionViewer.instance.ShowAll();
                Assert.Equal("All Factions", CollectionViewer.instance.filterText.text);
                Assert.Equal("Reef Spearman", FirstShown());
                // Toggling ATLANTEAN in the all-factions view hides Reef Spearman and Coral
                // Bulwark, so Grove Warden comes first.
                CollectionViewer.instance.ToggleFilter((int)CardData.cardColors.ATLANTEAN);
                Assert.Equal("Grove Warden", FirstShown());
                CollectionViewer.instance.SelectColor((int)CardData.cardColors.ATLANTEAN);
                Assert.Equal("Atlantean Cards", CollectionViewer.instance.filterText.text);
                // The player owns no Dark Elf cards, so the empty mask and its message are shown.
                CollectionViewer.instance.SelectColor((int)CardData.cardColors.DARK_ELF);
                Assert.True(CollectionViewer.instance.noCardsMask.activeSelf);
                Assert.Equal("You do not have any Dark Elf cards", CollectionViewer.instance.noCardsMask.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                CollectionViewer.instance.ExitScene();
                Assert.True(SignIn.AtHome());
                OptionsMenu menu = SignIn.Options();
                menu.QuitGame();
                Assert.True(SignIn.Until(() => Engine.QuitRequested));
            }
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                // The second session logs in from the start screen and reopens the deck scene;
                // Reef Spearman coming first shows the rarity sort was kept.
                SignIn.Start();
                LoginManager.instance.LoginButtonClicked();
                Assert.True(SignIn.AtHome());
                HomeSceneManager.instance.LoadLevel("deck");
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && CardSpots.instance.spots.Any(s => s.isFull())));
                Assert.Equal("Reef Spearman", FirstShown());
                HeroView.instance.ViewHeroes();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "heroes"));
            }
        }
    }

    [Fact]
    public void EquipmentIsEquippedTakenFromAnotherArmyAfterTheConfirmationRemovedAndSold()
    {
        using (new Session())
        {
            ToDeck("dana");
            // The equipment dialog is looked up under the deck viewer's parent including inactive
            // objects, because it is hidden until Show is called.
            EquipmentDialog dialog = DeckViewer.instance.transform.parent.GetComponentInChildren<EquipmentDialog>(true);
            // pick clicks the first listed chooser with that equipment name and returns it.
            System.Func<string, EquipmentChooser> pick = name =>
            {
                EquipmentChooser c = dialog.itemList.items.Select(g => g.GetComponent<EquipmentChooser>()).First(x => x.equipment.equipmentName == name);
                c.OnClick();
                return c;
            };
            // Show(1) and Show(2) open the dialog for the first and second equipment spot; the 4
            // entries match the 2 Iron Helm, 1 Tusk Drum and 1 Coral Shield added in ToDeck.
            dialog.Show(1);
            Engine.Run(0.5f);
            Assert.Equal(4, dialog.itemList.items.Count);
            // Coral Shield is not allowed for this hero, so the status explains why and the equip
            // button is disabled.
            pick("Coral Shield");
            Assert.StartsWith("<color=red>only equippable by</color>", dialog.equipmentStatus.text);
            Assert.False(dialog.equipButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            pick("Iron Helm");
            dialog.EquipButton();
            Assert.Equal("Iron Helm", Player.instance.deckSlots[0].eq1.equipmentName);
            Assert.Equal("Iron Helm", HeroView.instance.eq1.myEquipment.equipmentName);
            // With Tusk Drum in spot 2, the hero panel shows the army size as a green 21.
            dialog.Show(2);
            pick("Tusk Drum");
            dialog.EquipButton();
            Engine.Run(0.5f);
            Assert.Equal("Tusk Drum", Player.instance.deck.eq2.equipmentName);
            Assert.Equal("<color=green>21</color>", HeroView.instance.armySize.text);

            // In the second army the Iron Helm worn by the first army is listed as equipped.
            // Taking it needs a confirmation, after which it leaves deckSlots[0] and sits in
            // deckSlots[1].
            DeckViewer.instance.NextDeckButton();
            dialog.Show(1);
            Engine.Run(0.5f);
            dialog.itemList.items.Select(g => g.GetComponent<EquipmentChooser>()).First(c => c.isEquipped && c.equipment.equipmentName == "Iron Helm").OnClick();
            Assert.Equal("equipped by Grull Ironhide in army #1", dialog.equipmentStatus.text);
            dialog.EquipButton();
            ConfirmationDialog confirm = SignIn.Shown<ConfirmationDialog>();
            Assert.Equal("Confirm Removal", confirm.headerText.text);
            confirm.ConfirmYes();
            Assert.Null(Player.instance.deckSlots[0].eq1);
            Assert.Equal("Iron Helm", Player.instance.deckSlots[1].eq1.equipmentName);

            // Selling Tusk Drum after confirmation pays 2 gems (50 to 52), clears it from the
            // first army and removes it from the owned equipment.
            dialog.Show(2);
            pick("Tusk Drum");
            dialog.SellButton();
            confirm = SignIn.Shown<ConfirmationDialog>();
            Assert.Equal("Sell Equipment?", confirm.headerText.text);
            confirm.ConfirmYes();
            Assert.Equal(52, (int)Player.instance.gems);
            Assert.Null(Player.instance.deckSlots[0].eq2);
            Assert.False(EquipmentManager.instance.playerEquipment.ContainsKey("Tusk Drum"));
            dialog.CancelButton();

            // When spot 1 already holds an item, the button becomes Remove, and pressing it
            // unequips the Iron Helm from the second army.
            dialog.Show(1);
            Assert.Equal("Remove", dialog.equipButton.buttonText.text);
            dialog.EquipButton();
            Assert.Null(Player.instance.deckSlots[1].eq1);

            // Iron Helm is equipped again and then sold from the same spot; after a later card
            // click, neither the selected army nor the second army holds it.
            dialog.Show(1);
            pick("Iron Helm");
            dialog.EquipButton();
            dialog.Show(1);
            pick("Iron Helm");
            dialog.SellButton();
            SignIn.Shown<ConfirmationDialog>().ConfirmYes();
            dialog.CancelButton();
            Click("Reef Spearman");
            Assert.Null(Player.instance.deck.eq1);
            Assert.Null(Player.instance.deckSlots[1].eq1);
        }
    }
}

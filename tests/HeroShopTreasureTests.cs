/*
 * Tests the shop, hero and treasure scenes through the Host harness, from a new player or guest
 * created at the start of each test. The helpers are used throughout. Enter loads a scene from
 * home's menu and waits out the fade, Buy clicks a product by its shop title and confirms it,
 * Cards sums copies across the collection, and Shows searches the session's screen text. The hero
 * test shares a Files pair across two Sessions, so a save written in the first is edited on the
 * server and read in the second. The treasure test first wins the same mission four times through
 * WinCoastRoad to collect chests.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HeroShopTreasureTests
{
    // Home's menu button for a scene, then the fade.
    static void Enter(string scene)
    {
        HomeSceneManager.instance.LoadLevel(scene);
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == scene));
        Engine.Run(2f);
    }

    /// <summary>
    /// Contains is a substring match, so a message is found even inside longer screen text.
    /// </summary>
    static bool Shows(string text) { return Session.Screen().Contains(text); }

    static ProductConfigurator Product(ProductGroup group, string title)
    {
        // First throws when no product carries the title, so a renamed product fails the test at
        // the lookup.
        return group.GetComponentsInChildren<ProductConfigurator>().First(p => p.purchaseData.shopTitle == title);
    }

    static void Buy(ProductGroup group, string title)
    {
        // The purchase is confirmed and given two seconds, with no check of its outcome. Each
        // caller asserts gold, gems, cards or messages itself.
        Product(group, title).BuyButtonClicked();
        StoreSceneManager.instance.PurchaseConfirmed();
        Engine.Run(2f);
    }

    /// <summary>
    /// The values are per-card copy counts, cast to int and summed, so the result counts copies
    /// rather than distinct cards.
    /// </summary>
    static int Cards() { return Player.instance.collection.cards.Values.Sum(n => (int)n); }

    static T Item<T>(ItemListManager list, int i) where T : Component { return list.items[i].GetComponent<T>(); }

    // A guest from the start, in the shop's gems tab.
    static void GuestInGemsTab()
    {
        // The first second lets the starting scene come up before the guest button is pressed.
        Engine.Run(1f);
        LoginManager.instance.GuestButtonClicked();
        SignIn.CreateGeneral(0);
        Enter("shop");
        StoreSceneManager.instance.SelectGems();
        Engine.Run(1f);
    }

    [Fact]
    public void TheShopSellsPacksTreasuresAndSingleCardsAndRefusesWhatThePlayerCannotPay()
    {
        using (new Session())
        {
            SignIn.NewPlayer("sam");
            Enter("shop");
            StoreSceneManager shop = StoreSceneManager.instance;
            shop.SelectTreasures();
            // The treasures tab hides the cards button, and the back button brings it back.
            Assert.True(shop.treasuresGroup.gameObject.activeSelf && !shop.cardsButton.activeSelf);
            Engine.Run(1f);

            // P4: the kit's treasures, for gold
            Buy(shop.treasuresGroup, "Adventurer Kit");
            // After the kit the player has 800 gold and nine treasures.
            Assert.Equal(800, (int)Player.instance.gold);
            Assert.Equal(9, TreasureManager.instance.items.Count);
            Assert.True(Shows("Purchased items have been added to your treasures."));
            shop.BackButtonPressed();
            Engine.Run(1f);
            Assert.True(shop.cardsButton.activeSelf);

            // P2: a gold pack gives the cards of the pack's seeded draw; the second is refused
            shop.SelectCards();
            Engine.Run(1f);
            PurchaseData standard = Product(shop.cardsGroup, "Standard Pack").purchaseData;
            // Setting Random.seed to the player's next seed for this pack and drawing from a fresh
            // copy of the pack prefab reproduces the cards the purchase will give. Both lists are
            // sorted before they are compared, so only which cards were drawn matters, not their
            // order.
            UnityEngine.Random.seed = Player.instance.nextPackSeed[standard.packPrefab.packID];
            Pack draw = UnityEngine.Object.Instantiate(standard.packPrefab);
            string[] expected = draw.GetCards().Select(c => c.cardName).ToArray();
            int owned = Cards();
            Buy(shop.cardsGroup, "Standard Pack");
            // Gold drops from 800 to 300, so this pack cost 500, and a second one is refused
            // because only 300 remain.
            Assert.Equal(300, (int)Player.instance.gold);
            Assert.Equal(owned + 5, Cards());
            Assert.Equal(expected.OrderBy(n => n), CardOpenDialog.instance.GetComponentsInChildren<Card>().Select(c => c.cardData.cardName).OrderBy(n => n));
            Product(shop.cardsGroup, "Standard Pack").BuyButtonClicked();
            Assert.Equal("You need more <sprite=2> to purchase this.", shop.purchaseFailedText.text);
            // Cancelling closes the failure state before the next purchase.
            shop.PurchaseCanceled();

            // P3: a gem pack asks the server first; then too few gems
            Buy(shop.cardsGroup, "Premium Pack");
            Assert.Equal(20, (int)Player.instance.gems);
            // The total reaches owned + 10, so the gem pack added five cards on top of the gold
            // pack's five.
            Assert.Equal(owned + 10, Cards());
            Product(shop.cardsGroup, "Premium Pack").BuyButtonClicked();
            Assert.True(Shows("Need more gems!"));
            shop.BackButtonPressed();
            Engine.Run(1f);

            // P7: a single card from the rotating store; P8: a Rare Coin brings new cards
            shop.SelectSingles();
            Engine.Run(1f);
            CardStoreManager store = CardStoreManager.instance;
            SingleCardItem single = Item<SingleCardItem>(store.storeItems, 0);
            string cardName = single.cardToShow.cardName;
            int copies = Player.instance.collection.CardCount(cardName);
            single.BuyButton();
            store.PurchaseConfirmed();
            Engine.Run(1f);
            Assert.Equal(copies + 1, Player.instance.collection.CardCount(cardName));
            Assert.True(Player.instance.storeCardsPurchased[single.cardIndex]);
            // After one purchase the store lists 4 items. The paid refresh changes the store seed
            // and lists 5.
            Assert.Equal(4, store.storeItems.items.Count);
            int seed = Player.instance.storePackSeed;
            ButtonGoodies refresh = store.goodyBoxButton.GetComponent<ButtonGoodies>();
            refresh.ButtonPressed();
            refresh.ActionConfirmed();
            Engine.Run(2f);
            Assert.NotEqual(seed, (int)Player.instance.storePackSeed);
            Assert.Equal(5, store.storeItems.items.Count);
            Assert.Null(TreasureManager.instance.GetItem("Rare Coin"));

            // P7's refusals: a gold card without the gold, a gem card without the gems
            Player.instance.gold = 10;
            Player.instance.gems = 0;
            SingleCardItem goldCard = store.storeItems.items.Select(i => i.GetComponent<SingleCardItem>()).First(i => i.gemPrice == 0);
            goldCard.BuyButton();
            Assert.True(Shows("You do not have enough <sprite=2> to purchase this card."));
            goldCard.gemPrice = 5;
            goldCard.BuyButton();
            Assert.True(Shows("You do not have enough <sprite=4> to purchase this card."));
        }
    }

    [Fact]
    public void CashPurchasesOnTheBillingStandInsEndInTheirFailureMessages()
    {
        // P5/P6 on Android: the store never connects
        using (new Session("splash", RuntimePlatform.Android))
        {
            // The Session was started on Android, so the gem pouch purchase ends in the connection
            // failure message.
            GuestInGemsTab();
            Product(StoreSceneManager.instance.gemsGroup, "Gem Pouch").BuyButtonClicked();
            Assert.True(Shows("Unable to connect to IAP store."));
            StoreSceneManager.instance.BackButtonPressed();
            Engine.Run(1f);
            // The first active banner opens the special purchase dialog, whose purchase fails the
            // same way.
            UnityEngine.Object.FindObjectsOfType<Banner>().First(b => b.gameObject.activeSelf).OnClick();
            Engine.Run(1f);
            SignIn.Shown<SpecialPurchaseDialog>().PurchaseButtonClicked();
            Assert.True(Shows("Unablet to connect to IAP store."));
            // P3's server check: a guest has no session, so the gem pack is not sold
            StoreSceneManager.instance.SelectCards();
            Engine.Run(1f);
            Buy(StoreSceneManager.instance.cardsGroup, "Premium Pack");
            Assert.True(Shows("Unable to purchase card packs - server connection lost."));
            // The guest still has the 50 gems they started with, so the refused gem pack charged
            // nothing.
            Assert.Equal(50, (int)Player.instance.gems);
        }
        // P5/P6 in a browser without Kongregate: the card payment is not offered; P9: the card form only logs
        using (new Session("splash", RuntimePlatform.WebGLPlayer))
        {
            GuestInGemsTab();
            PurchaseData gems = Product(StoreSceneManager.instance.gemsGroup, "Gem Pouch").purchaseData;
            Product(StoreSceneManager.instance.gemsGroup, "Gem Pouch").BuyButtonClicked();
            // In the WebGL session both the gem product and the special purchase show only the
            // card payment popup.
            Assert.StartsWith("Credit card payments for the web version", CreditChargePopup.instance.descriptionText.text);
            StoreSceneManager.instance.SpecialPurchaseConfirmed(SpecialPurchaseManager.instance.purchaseDatas[0]);
            Assert.StartsWith("Credit card payments for the web version", CreditChargePopup.instance.descriptionText.text);
            ConfirmCCPurchase form = StoreSceneManager.instance.transform.Find("CardForm").GetComponent<ConfirmCCPurchase>();
            // The card form is filled and submitted, then cancelled. Neither the gem count nor the
            // special purchase's bought-once flag changes.
            form.Show(gems);
            form.ccNumber.text = "4111111111111111";
            form.BuyButton();
            form.CancelButton();
            Engine.Run(1f);
            Assert.Equal(50, (int)Player.instance.gems);
            Assert.False(SpecialPurchaseManager.instance.CheckPurchasedOnce(SpecialPurchaseManager.instance.purchaseDatas[0]));
        }
    }

    [Fact]
    public void HeroesAreUnlockedSelectedShownLeftAndARefundableOneRefunded()
    {
        using (var files = new Files())
        {
            using (var s = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.NewPlayer("hera");
                // A new player's army holds 12 cards.
                Assert.Equal(12, Player.instance.deck.cards.Count);
                Enter("heroes");
                HeroSceneManager heroes = HeroSceneManager.instance;
                // Laertes and Hylock are taken by their positions in the hero list, indices 2 and
                // 3.
                HeroItem laertes = Item<HeroItem>(heroes.itemList, 2), hylock = Item<HeroItem>(heroes.itemList, 3);

                // R3: too few gems for Laertes; Hylock for 40 gems, selected at once (R1: the army trimmed to 10)
                laertes.BuyHero();
                Assert.True(Shows("You need more <sprite=4> to unlock this hero."));
                hylock.BuyHero();
                Assert.Equal("40 <sprite=4>?", heroes.confirmPriceText.text);
                heroes.ConfirmUnlock();
                // The price text asked for 40 gems and 10 remain, so the player had 50. That is
                // why Laertes, refused just before, costs more than 50.
                Assert.Equal(10, (int)Player.instance.gems);
                Assert.True(hylock.heroData.unlocked);
                Assert.True(Shows("Hylock unlocked!"));
                Assert.Equal("Hylock", Player.instance.selectedHero.heroName);
                Assert.Equal(10, Player.instance.deck.cards.Count);
                // Grull is selected and then Hylock again, so Hylock is the selected hero when the
                // scene is left.
                Item<HeroItem>(heroes.itemList, 1).SelectHero();
                Assert.Equal("Grull", Player.instance.selectedHero.heroName);
                hylock.SelectHero();

                // R2, R5: leaving drops the orc drum Hylock can't carry and keeps the helm anyone can
                laertes.GetInfo();
                Engine.Run(1f);
                Assert.Equal("Laertes", SignIn.Shown<HeroDetail>().heroName.text);
                Deck army = Player.instance.deckSlots[Player.instance.selectedDeck];
                // Both items go into the selected army slot. On leaving, ExitScene clears eq1 and
                // keeps eq2.
                army.eq1 = EquipmentManager.instance.GetData("Tusk Drum");
                army.eq2 = EquipmentManager.instance.GetData("Iron Helm");
                heroes.ExitScene();
                Assert.Null(army.eq1);
                Assert.Equal("Iron Helm", army.eq2.equipmentName);
                Assert.True(SignIn.AtHome());
                // Quitting sends the save to the server, and the test waits until the server's
                // record names Hylock as the selected hero.
                SignIn.Options().QuitGame();
                Assert.True(SignIn.Until(() => s.Server.state.Accounts["hera"].Save["selectedHero"].ToString() == "Hylock"));
            }
            // R4: a save an older client wrote (2.46) makes Hylock refundable
            using (var s = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                // The version stored on the server is changed before logging in, so the client
                // reads a save from that version.
                s.Server.state.Accounts["hera"].Save["version"] = "2.46";
                SignIn.Start();
                SignIn.LogIn("hera", "herapw1");
                Assert.True(SignIn.AtHome());
                Enter("heroes");
                HeroItem hylock = Item<HeroItem>(HeroSceneManager.instance.itemList, 3);
                Assert.True(hylock.refundButton.gameObject.activeSelf);
                // After the confirmed refund the player has 160 gems, Hylock is marked refunded,
                // Grull is selected again and Hylock's buy button returns.
                hylock.RefundButton();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Engine.Run(1f);
                Assert.Equal(160, (int)Player.instance.gems);
                Assert.True(hylock.heroData.refunded);
                Assert.Equal("Grull", Player.instance.selectedHero.heroName);
                Assert.True(hylock.buyButton.gameObject.activeSelf);

                // a free token unlocks without gems, before them
                Player.instance.freePremiumHero = 1;
                HeroItem laertes = Item<HeroItem>(HeroSceneManager.instance.itemList, 2);
                laertes.BuyHero();
                Assert.Equal(string.Empty, HeroSceneManager.instance.confirmPriceText.text);
                HeroSceneManager.instance.ConfirmUnlock();
                Assert.True(laertes.heroData.unlocked);
                Assert.Equal(0, (int)Player.instance.freePremiumHero);
                Assert.Equal(160, (int)Player.instance.gems);
            }
        }
    }

    // A campaign battle won: the pin tapped, the briefing's hooks, the win, the reward dialogs closed.
    static void WinCoastRoad()
    {
        // The pin is set directly on the camera controller in place of a tap, and
        // MissionPinSelected acts on it.
        CameraController.instance.selectedPin = GameObject.Find("MissionMap/Pins/Coast Road").GetComponent<MissionPin>();
        MissionSceneManager.instance.MissionPinSelected();
        Engine.Run(1f);
        // The coroutine is started by name, with 0f as its single argument.
        MissionSceneManager.instance.StartCoroutine("ShowMission", 0f);
        Engine.Run(2f);
        MissionSceneManager.instance.CheckChestRoom();
        MissionSceneManager.instance.StartMission();
        // GamePlayer.instance converts to true once a live instance exists, so Until waits for the
        // battle scene.
        Assert.True(SignIn.Until(() => GamePlayer.instance));
        Engine.Run(3f);
        GamePlayer.instance.IWin();
        Engine.Run(10f);
        SignIn.Shown<RewardWindow>().CloseDialog();
        Engine.Run(3f);
        GamePlayer.instance.openChest.transform.Find("Ok").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Run(2f);
        // The level-up popup is closed only when it is shown, since a win does not always raise
        // the level.
        if (SignIn.Shown<LevelUpPopup>()) SignIn.Shown<LevelUpPopup>().CloseDialog();
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission"));
        Engine.Run(2f);
    }

    [Fact]
    public void ChestsAreOpenedAndEveryKindOfTreasureUsed()
    {
        using (new Session())
        {
            SignIn.NewPlayer("tina");
            Enter("shop");
            StoreSceneManager.instance.SelectTreasures();
            Engine.Run(1f);
            Buy(StoreSceneManager.instance.treasuresGroup, "Adventurer Kit");
            StoreSceneManager.instance.BackButtonPressed();
            StoreSceneManager.instance.BackButtonPressed();
            Assert.True(SignIn.AtHome());
            Enter("mission");
            for (int i = 0; i < 4; i++) WinCoastRoad();
            // Where(c => c) drops empty chest slots through Unity's object-to-bool conversion,
            // leaving the two Silver chests the four wins produced.
            Assert.Equal(new[] { "Silver", "Silver" }, Player.instance.currentChests.Where(c => c).Select(c => c.chestName));
            MissionSceneManager.instance.HomeButtonPressed();
            Assert.True(SignIn.AtHome());
            Enter("treasures");
            TreasureSceneManager scene = TreasureSceneManager.instance;
            ChestsPanel chests = scene.chestsPanel;

            // T1
            scene.SelectEquipment();
            Assert.True(scene.equipPanel.gameObject.activeSelf && !chests.gameObject.activeSelf);
            scene.SelectChests();
            Engine.Run(1f);

            // T4: the first silver chest opened now for gems (2 at almost all its time left)
            int gems = Player.instance.gems, gold = Player.instance.gold;
            chests.spots[0].OpenButton();
            Assert.Equal("2 <sprite=4>?", chests.priceText.text);
            chests.OpenConfirmed();
            Engine.Run(3f);
            Assert.Null(Player.instance.currentChests[0]);
            Assert.True(Player.instance.gold > gold);
            chests.openChestPopup.CloseDialog();
            Engine.Run(1f);

            // T5: the fifth slot for 20 gems; the sixth costs more than is left
            gems = Player.instance.gems;
            // Slot index 4 is the fifth slot. Unlocking it costs 20 gems and raises
            // chestSpotsUnlocked to 5, after which the sixth slot's price exceeds what is left.
            chests.spots[4].OpenButton();
            chests.ConfirmUnlockSpot();
            Assert.Equal(gems - 20, (int)Player.instance.gems);
            Assert.Equal(5, (int)Player.instance.chestSpotsUnlocked);
            Assert.True(Player.instance.gems < chests.spots[5].unlockPrice);
            chests.spots[5].OpenButton();
            Assert.True(Shows("You do not have enough <sprite=4> to unlock this."));

            // T6: each kind of treasure, each by its own effect
            scene.SelectTreasure();
            Engine.Run(1f);
            TreasurePanel panel = scene.treasurePanel;
            // The use helper captures the result text between its two UseItem calls, so it reads
            // what the first use produced. The && chain below stops at the first treasure that
            // shows no text.
            Func<string, bool> use = name =>
            {
                TreasureItem item = panel.itemList.items.Select(i => i.GetComponent<TreasureItem>()).First(i => i.itemToDisplay.itemName == name);
                item.Select();
                panel.UseItem();
                Engine.Run(3f);
                string result = panel.centerText.text + panel.topText.text;
                panel.UseItem();
                Engine.Run(1f);
                return result != string.Empty;
            };
            int energy = Player.instance.energy, xp = Player.instance.selectedHero.xp, cards = Cards();
            gems = Player.instance.gems;
            gold = Player.instance.gold;
            Assert.True(use("Gem") && use("Gold Pouch") && use("Energy Draught") && use("Card Pouch") && use("Gear Crate"));
            // Each of the first five treasures has its own effect: one gem, 100 gold, 5 energy,
            // one card and one item in the equipment save list.
            Assert.Equal(gems + 1, (int)Player.instance.gems);
            Assert.Equal(gold + 100, (int)Player.instance.gold);
            Assert.Equal(energy + 5, (int)Player.instance.energy);
            Assert.Equal(cards + 1, Cards());
            Assert.Single(EquipmentManager.instance.GetSaveData().list);
            // The Hourglass sets slot 1's unlock time, the Hero Tome adds 300 xp to the selected
            // hero, and the Merchant Seal sets the store's tick time. Both times are expected to
            // equal the same fixed value.
            Assert.True(use("Hourglass") && use("Hero Tome") && use("Merchant Seal"));
            Assert.Equal(new DateTime(2016, 1, 1), Player.instance.chestUnlockTimes[1]);
            Assert.Equal(xp + 300, (int)Player.instance.selectedHero.xp);
            Assert.Equal(new DateTime(2016, 1, 1), Player.instance.storeTickDateTime);

            // T3: the second silver chest, its timer cleared, opened
            scene.SelectChests();
            Engine.Run(1f);
            gold = Player.instance.gold;
            // OpenButton alone opens this chest, with no gem price to confirm.
            chests.spots[1].OpenButton();
            Engine.Run(3f);
            Assert.Null(Player.instance.currentChests[1]);
            Assert.True(Player.instance.gold > gold);
            chests.openChestPopup.CloseDialog();

            // A chest dealt into the slot just opened waits for its own unlock
            Player.instance.currentChests[1] = Factory.GetChest("Gold");
            // DateTime(1, 1, 1) equals DateTime.MinValue. Refresh redraws the spots from the
            // player's data, and pressing the button leaves this chest in place.
            Player.instance.chestUnlockTimes[1] = new DateTime(1, 1, 1);
            chests.Refresh();
            chests.spots[1].OpenButton();
            Assert.NotNull(Player.instance.currentChests[1]);

            // T2: an idle chest (as the dev tool deals them) starts unlocking
            Player.instance.currentChests[2] = Factory.GetChest("Gold");
            Player.instance.chestUnlockTimes[2] = new DateTime(1, 1, 1);
            chests.Refresh();
            // Pressing the button sets the unlock time to the current SystemTime, within a second.
            // After two seconds the button reads Open Now!
            chests.spots[2].OpenButton();
            Assert.True((SystemTime.Now - Player.instance.chestUnlockTimes[2]).TotalSeconds < 1);
            Engine.Run(2f);
            Assert.Contains("Open Now!", chests.spots[2].buttonText.text);

            // T7
            scene.BackButtonPressed();
            Assert.True(SignIn.AtHome());
        }
    }
}

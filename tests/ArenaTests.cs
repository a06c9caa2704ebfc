/*
 * End-to-end tests of the game's arena and tourneys, driven through the game's own managers the
 * way a player's clicks would drive them. The static Arena class holds the repeated steps:
 * entering scenes, building a 20-card defence, fighting, closing the dialogs after a battle and
 * buying shop items. Each wait goes through SignIn.Until, whose result is asserted, and Engine.Run
 * lets time pass between steps. Each test opens one Files object and then several Session blocks
 * in turn. Between sessions the tests read or edit the shared data file's JSON directly, to check
 * or set what the server keeps.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The arena steps the tests repeat, done as a player does them.
static class Arena
{
    public static void Enter()
    {
        LevelManager.instance.LoadLevelFade("arena");
        // Both conditions must hold at once. The instance test uses Unity's Object bool, which is
        // false for a null or destroyed object.
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "arena" && ArenaSceneManager.instance));
        Engine.Run(3f);
    }

    // A Standard Pack from the shop, then the army filled to 20 cards in the deck scene and set as the defence.
    public static void BuildDefence()
    {
        LevelManager.instance.LoadLevelFade("shop");
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "shop" && StoreSceneManager.instance));
        Engine.Run(1.5f);
        StoreSceneManager.instance.SelectCards();
        Engine.Run(1.5f);
        // First throws if the shop shows no product titled Standard Pack, so a missing product
        // fails the test here.
        UnityEngine.Object.FindObjectsOfType<ProductConfigurator>().First(p => p.purchaseData.shopTitle == "Standard Pack").BuyButtonClicked();
        StoreSceneManager.instance.PurchaseConfirmed();
        Engine.Run(2f);
        LevelManager.instance.LoadLevelFade("deck");
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && DeckViewer.instance));
        Engine.Run(2f);
        // Colours 0 to 6 are tried in turn, and each listed card is clicked up to ten times; both
        // loops stop once the deck holds 20. For example, with 14 cards after colour 0, only six
        // more clicks are made in colour 1.
        for (int color = 0; color < 7 && DeckViewer.instance.totalCardCount < 20; color++)
        {
            CollectionViewer.instance.SelectColor(color);
            Engine.Run(0.5f);
            // ToList runs the filter once, before any click, so the clicks in this pass cannot
            // change which cards it visits.
            foreach (Card card in UnityEngine.Object.FindObjectsOfType<Card>().Where(c => c.currentCardSpot && c.GetComponentInParent<CollectionViewer>()).ToList())
                for (int i = 0; i < 10 && DeckViewer.instance.totalCardCount < 20; i++) { CollectionViewer.instance.CardClicked(card); Engine.Run(0.2f); }
        }
        // This fails if all seven colours together could not supply 20 cards.
        Assert.Equal(20, DeckViewer.instance.totalCardCount);
        DeckViewer.instance.SetDefenseDeck();
        Engine.Run(0.5f);
        SetDefenseDialog.instance.SetDefenseButton();
        // The dialog's message is the only check made that the server accepted the defence.
        Assert.Equal("Defenses set.", SetDefenseDialog.instance.errorText.text);
        SetDefenseDialog.instance.Close();
    }

    /// <summary>
    /// Waits until a BountyWindow for that opponent exists, then looks it up again, taking the
    /// first one if several match.
    /// </summary>
    public static BountyWindow Opponent(string name)
    {
        Assert.True(SignIn.Until(() => UnityEngine.Object.FindObjectsOfType<BountyWindow>().Any(b => b.opponentData.opponentName == name)));
        return UnityEngine.Object.FindObjectsOfType<BountyWindow>().First(b => b.opponentData.opponentName == name);
    }

    // With the chest slots full the arena warns once (a process-wide flag), and the battle goes on.
    public static void Fight(BountyWindow opponent)
    {
        opponent.BattleNow();
        Engine.Run(0.2f);
        // The no-room dialog is confirmed only when it is active. The manager is tested first
        // because the scene may already be changing.
        if (ArenaSceneManager.instance && ArenaSceneManager.instance.noChestRoomDialog.activeSelf) ArenaSceneManager.instance.OkNoChest();
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance && GamePlayer.instance.battleStarted));
    }

    /// <summary>
    /// The sequence is Fight, two seconds of battle, a win declared through GamePlayer.IWin, and
    /// four more seconds before the caller checks ratings or calls BackToArena.
    /// </summary>
    public static void WinBattle(BountyWindow opponent)
    {
        Fight(opponent);
        Engine.Run(2f);
        GamePlayer.instance.IWin();
        Engine.Run(4f);
    }

    public static string Popup()
    {
        // Joins with " | " the texts of every active TextMeshProUGUI under a NavigationPrompt,
        // PopupDialog or ConfirmationDialog. A caller's Assert.Contains on this string then
        // matches a message shown in any of them.
        return string.Join(" | ", UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().Where(t => t.isActiveAndEnabled
            && (t.GetComponentInParent<NavigationPrompt>() || t.GetComponentInParent<PopupDialog>() || t.GetComponentInParent<ConfirmationDialog>())).Select(t => t.text));
    }

    // The server's record of an account, read from its data file between sessions.
    public static JsonNode Account(string dataFile, string name) { return JsonNode.Parse(File.ReadAllText(dataFile))["Accounts"][name]; }

    /// <summary>
    /// Reads the whole data file, lets change edit the parsed tree in place, and writes it back.
    /// The tests call it only between Session blocks, so no session is open while the file is
    /// rewritten.
    /// </summary>
    public static void Edit(string dataFile, Action<JsonNode> change)
    {
        JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile));
        change(data);
        File.WriteAllText(dataFile, data.ToJsonString());
    }

    // From the battle's reward window back to the arena, closing what the battle shows on the way.
    public static void BackToArena()
    {
        // Waits until the reward window both exists and is active before closing it.
        Assert.True(SignIn.Until(() => SignIn.Shown<RewardWindow>() && SignIn.Shown<RewardWindow>().isActiveAndEnabled));
        SignIn.Shown<RewardWindow>().CloseDialog();
        // Each pass closes a level-up or rank popup if one is up, since either can stand between
        // the reward window and the arena. The wait ends once the arena is back.
        Assert.True(SignIn.Until(() =>
        {
            if (SignIn.Shown<LevelUpPopup>() && SignIn.Shown<LevelUpPopup>().isActiveAndEnabled) SignIn.Shown<LevelUpPopup>().CloseDialog();
            if (SignIn.Shown<BattleRankPopup>() && SignIn.Shown<BattleRankPopup>().isActiveAndEnabled) SignIn.Shown<BattleRankPopup>().CloseDialog();
            return SceneManager.GetActiveScene().name == "arena" && ArenaSceneManager.instance;
        }));
        Engine.Run(3f);
    }

    // The shop's Adventurer Kit for gold (it holds a Rare Coin), then back to the arena.
    public static void BuyRareCoin()
    {
        LevelManager.instance.LoadLevelFade("shop");
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "shop" && StoreSceneManager.instance));
        Engine.Run(1.5f);
        StoreSceneManager.instance.SelectTreasures();
        Engine.Run(1.5f);
        UnityEngine.Object.FindObjectsOfType<ProductConfigurator>().First(p => p.purchaseData.shopTitle == "Adventurer Kit").BuyButtonClicked();
        StoreSceneManager.instance.PurchaseConfirmed();
        Engine.Run(2f);
        // The count must be exactly one, so a player who already held a Rare Coin would fail here.
        // Enter then returns to the arena.
        Assert.Equal(1, (int)TreasureManager.instance.GetItem("Rare Coin").itemCount);
        Enter();
    }

    // A veteran's record: fame level 10, what tourneys ask (some hundred arena wins).
    public static void Veteran(string dataFile, string name)
    {
        Edit(dataFile, d => d["Accounts"][name]["Save"]["bountyXP"] = 3000);
    }

    public static void LogIn(string name)
    {
        SignIn.Start();
        // The password is the name followed by pw1.
        SignIn.LogIn(name, name + "pw1");
        Assert.True(SignIn.AtHome());
    }

    public static void TourneyTab()
    {
        // The tests use tab 1 for tourneys, 2 for the leaderboard and 3 for top battles, and go
        // back to 0 before fighting.
        ArenaSceneManager.instance.SelectTab(1);
        Engine.Run(3f);
    }
}

/// <summary>
/// Each test makes its own Files object. Bob uses Prefs2 and alice Prefs, but both share the one
/// Data file, so each session sees what earlier sessions saved on the server.
/// </summary>
public class ArenaTests
{
    // AR1-AR7, AR12: bob sets a defence. Alice, with her army cleared, is refused a chat challenge, a battle and a
    // vision; she builds an army, beats bob's defence five times for the arena chest (a Potion of Vision), buys a
    // Rare Coin for new opponents, sees bob's army, forfeits once, sees the leaderboard and the top battle and
    // watches its replay. On the server bob's rating falls, his one defence won earns fame, and he gets the duel.
    [Fact]
    public void ArenaBattlesAgainstAStoredDefence()
    {
        using (var files = new Files())
        {
            // Bob's session ends before alice's starts, so his stored defence is in the data file
            // when she looks for him.
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                SignIn.NewPlayer("bob");
                Arena.BuildDefence();
                Arena.Enter();
            }
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.NewPlayer("alice");
                LevelManager.instance.LoadLevelFade("deck");
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && DeckViewer.instance));
                // Clearing the deck and confirming leaves alice with no army, which is the state
                // the three refusals below need.
                DeckViewer.instance.ClearDeck();
                DeckViewer.instance.ClearDeckYes();
                Arena.Enter();
                ChatPanel.instance.Toggle();
                ChatOptions.instance.Show("bob");
                ChatOptions.instance.ChallengeClicked();
                Engine.Run(0.5f);
                Assert.Contains("You need an army of at least 10 cards to challenge another player.", Arena.Popup());
                Arena.Opponent("bob").BattleNow();
                Engine.Run(0.5f);
                Assert.Contains("You must have 20 cards in your deck to participate in the Arena.", Arena.Popup());
                Arena.Opponent("bob").ShowVision();
                Engine.Run(0.5f);
                Assert.Contains("You do not currently have any<color=white>Potions of Vision</color>. Purchase some now?", Arena.Popup());

                Arena.BuildDefence();
                Arena.Enter();
                // Bob's rating is 400 before any battle against him.
                Assert.Equal(400, Arena.Opponent("bob").opponentData.eloScore);
                Arena.WinBattle(Arena.Opponent("bob"));
                // One win leaves alice rated 416 with 16 bountyXP.
                Assert.Equal(416, (int)Player.instance.eloScore);
                Assert.Equal(16, (int)Player.instance.bountyXP);
                Arena.BackToArena();
                Assert.Empty(QuickbattleManager.instance.opponents);
                // Wins 2 to 5 each come after 901 seconds of engine time and make five with the
                // first. The arena chest that follows brings the Potion of Vision, and the
                // chest-win counter is back at 0.
                for (int win = 2; win <= 5; win++)
                {
                    Engine.Run(901f);
                    Arena.WinBattle(Arena.Opponent("bob"));
                    Arena.BackToArena();
                }
                Assert.True(SignIn.Until(() => TreasureManager.instance.GetItem("Potion of Vision") != null));
                Assert.Equal(0, (int)Player.instance.arenaChestWins);
                OpenChestPopup chest = UnityEngine.Object.FindObjectsOfType<OpenChestPopup>().First(c => c.isActiveAndEnabled);
                Assert.True(SignIn.Until(() => chest.rareItemText.text.Contains("Potion of Vision")));
                chest.CloseDialog();

                // Tab 2 lists the leaderboard, with alice above bob after her wins.
                ArenaSceneManager.instance.SelectTab(2);
                Engine.Run(2f);
                var rows = UnityEngine.Object.FindObjectsOfType<LeaderboardItem>().Where(r => r.isActiveAndEnabled).Select(r => r.nameText.text).ToList();
                Assert.Equal(new[] { "alice", "bob" }, rows);
                ArenaSceneManager.instance.SelectTab(0);

                Arena.BuyRareCoin();
                // The opponent list is still empty after buying the coin; only the confirmed
                // refresh below brings bob back, and it uses up the Rare Coin.
                Assert.Empty(QuickbattleManager.instance.opponents);
                ArenaSceneManager.instance.refreshButton.ButtonPressed();
                ArenaSceneManager.instance.refreshButton.ActionConfirmed();
                BountyWindow bob = Arena.Opponent("bob");
                Assert.Null(TreasureManager.instance.GetItem("Rare Coin"));
                // The confirmed vision uses up the Potion of Vision and shows bob's army.
                bob.ShowVision();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Engine.Run(1f);
                Assert.Contains("bob's army", SignIn.Shown<VisionPopup>().titleText.text);
                Assert.Null(TreasureManager.instance.GetItem("Potion of Vision"));
                SignIn.Shown<VisionPopup>().Close();
                // The rating before the forfeit is kept to check that the forfeit lowers it.
                int elo = Player.instance.eloScore;
                Arena.Fight(bob);
                GamePlayer.instance.ForfeitBattle();
                GamePlayer.instance.ForfeitConfirmed();
                Assert.True(SignIn.Until(() => SignIn.Shown<DefeatDialog>() && SignIn.Shown<DefeatDialog>().isActiveAndEnabled));
                Assert.True(Player.instance.eloScore < elo);
                SignIn.Shown<DefeatDialog>().OkButton();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "arena" && ArenaSceneManager.instance));
                Engine.Run(2f);

                ArenaSceneManager.instance.SelectTab(3);
                Engine.Run(2f);
                TopBattleItem top = SignIn.Shown<TopBattleItem>();
                Assert.Contains("defeats", top.descriptionText.text);
                // PlayButton opens the top battle in REPLAY mode, and Battle.PlayToEnd must finish
                // it before the replay's victory dialog is awaited.
                top.PlayButton();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
                Assert.Equal(GamePlayer.gameModes.REPLAY, GamePlayer.instance.gameMode);
                Assert.True(Battle.PlayToEnd());
                Assert.True(SignIn.Until(() => SignIn.Shown<ReplayVictoryDialog>() && SignIn.Shown<ReplayVictoryDialog>().isActiveAndEnabled));
            }
            // This is read after alice's session has ended. Bob's rating has fallen below 400
            // through the five defeats, his stored Elo must equal the save's eloScore, and his one
            // defence won gives between 1 and 32 fame.
            JsonNode bobRecord = Arena.Account(files.Data, "bob");
            Assert.InRange((int)bobRecord["Elo"], 300, 399);
            Assert.Equal((int)bobRecord["Elo"], (int)bobRecord["Save"]["eloScore"]);
            Assert.InRange((int)bobRecord["Save"]["bountyXP"], 1, 32);
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                Arena.LogIn("bob");
                // Bob's client must load the same rating as the server record read above.
                Assert.Equal((int)bobRecord["Elo"], (int)Player.instance.eloScore);
                // The list keeps one duel per attacker, the latest: the forfeit.
                Assert.True(SignIn.Until(() => DuelsManager.instance.duels.Count > 0));
                DuelData duel = Assert.Single(DuelsManager.instance.duels);
                Assert.True(duel.attackerNameAlias == "alice" && !duel.winResult);
            }
        }
    }

    // AR8, AR10, AR11: the fame lock and the army rule refuse; the schedule shows the next tourney; veterans enter
    // the Open Cup; alice beats bob there and a Rare Coin brings him back as an opponent.
    [Fact]
    public void TourneyEntryAndBattle()
    {
        using (var files = new Files())
        {
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                SignIn.NewPlayer("bob");
                Arena.Enter();
                Arena.TourneyTab();
                // A new player sees the fame lock on the tourney tab.
                Assert.True(TourneyManager.instance.fameLock.activeSelf);
            }
            // While no session is open, bob is made a veteran and the tourney types are set to 2
            // and 3.
            Arena.Veteran(files.Data, "bob");
            Arena.Edit(files.Data, d => d["Config"]["TourneyTypes"] = new JsonArray(2, 3));
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                Arena.LogIn("bob");
                Arena.Enter();
                Arena.TourneyTab();
                Assert.False(TourneyManager.instance.fameLock.activeSelf);
                // The current tourney must end within 72 hours of now.
                Assert.InRange(SystemTime.TimeTo(TourneyManager.instance.currentTournies[0].tourneyEndTime).TotalHours, 0, 72);
                SignIn.Shown<TourneyEntryDialog>().ShowScheduleButton();
                Engine.Run(1f);
                // With types 2 and 3 configured, the schedule holds exactly one item, the Draft
                // Cup.
                Assert.Contains("Draft Cup", Assert.Single(UnityEngine.Object.FindObjectsOfType<TourneyScheduleItem>()).titleText.text);
                SignIn.Shown<TourneyScheduleDialog>().Close();
                SignIn.Shown<TourneyEntryDialog>().EnterTourneyButton();
                Engine.Run(0.5f);
                // Bob has no 20-card army yet, so entry is refused until BuildDefence.
                Assert.Contains("You must have at least <color=white>20 cards</color> in your army", Arena.Popup());
                Arena.BuildDefence();
                Arena.Enter();
                Arena.TourneyTab();
                SignIn.Shown<TourneyEntryDialog>().EnterTourneyButton();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Engine.Run(3f);
                Assert.Equal(40, (int)Player.instance.gems);
                Assert.Equal(30, (int)Player.instance.tourneyBattlesLeft);
            }
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                // Alice's account is made in a session of its own, so the veteran edit can be
                // applied before she logs in again.
                SignIn.NewPlayer("alice");
            }
            Arena.Veteran(files.Data, "alice");
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                Arena.LogIn("alice");
                Arena.BuildDefence();
                Arena.Enter();
                Arena.TourneyTab();
                SignIn.Shown<TourneyEntryDialog>().EnterTourneyButton();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Arena.WinBattle(Arena.Opponent("bob"));
                // One tourney win gives a tourneyElo of 401 and uses one battle, leaving 29 of 30.
                Assert.Equal(401, (int)Player.instance.tourneyElo);
                Assert.Equal(29, (int)Player.instance.tourneyBattlesLeft);
                Arena.BackToArena();
                Assert.True(SignIn.Until(() => TourneyManager.instance.tourneyLoaded));
                // Back in the arena, no opponent windows are shown until a Rare Coin refresh.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<BountyWindow>());
                // BuyRareCoin ends with Enter, so the tourney tab has to be selected again before
                // refreshing.
                Arena.BuyRareCoin();
                Arena.TourneyTab();
                ArenaSceneManager.instance.refreshButton.ButtonPressed();
                ArenaSceneManager.instance.refreshButton.ActionConfirmed();
                // Opponent asserts that bob's window appears again after the refresh.
                Arena.Opponent("bob");
            }
            // The first tourney in the file is taken. The server's entry for alice must hold the
            // same 401, and the pot must be 20.
            JsonNode tourney = JsonNode.Parse(File.ReadAllText(files.Data))["Tourneys"].AsObject().First().Value;
            Assert.Equal(401, (int)tourney["Entries"]["alice"]["Elo"]);
            Assert.Equal(20, (int)tourney["Pot"]);
        }
    }

    // AR9: a veteran enters the Draft Cup, picks ten cards, leaves; the draft resumes at the next start, and with
    // 25 picks and a hero she joins.
    [Fact]
    public void TourneyDraftResumes()
    {
        using (var files = new Files())
        {
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.NewPlayer("alice");
            }
            Arena.Veteran(files.Data, "alice");
            // Only type 3 is configured, so the tourney tab leads straight into the draft picker.
            Arena.Edit(files.Data, d => d["Config"]["TourneyTypes"] = new JsonArray(3));
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                Arena.LogIn("alice");
                Arena.Enter();
                Arena.TourneyTab();
                SignIn.Shown<TourneyEntryDialog>().EnterTourneyButton();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Engine.Run(1f);
                // The ten picks cycle through draw spots 0, 1, 2, 0 and so on, each time taking
                // the spot's first card. The session then ends mid-draft.
                for (int i = 0; i < 10; i++) { DraftPickerDialog.instance.CardClicked(DraftPickerDialog.instance.drawSpots[i % 3].cards[0]); Engine.Run(0.5f); }
            }
            // The ten picks are saved on the server under the account's DraftBuild.
            Assert.Equal(10, Arena.Account(files.Data, "alice")["DraftBuild"]["cards"].AsArray().Count);
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                Arena.LogIn("alice");
                Arena.Enter();
                Arena.TourneyTab();
                // The draft needs 25 picks, so 15 remain after the first ten.
                Assert.Contains("You have <color=white>15</color> cards left.", DraftPickerDialog.instance.countText.text);
                // Fifteen more picks make 25. Hiding the army then leads on to choosing a hero.
                for (int i = 0; i < 15; i++) { DraftPickerDialog.instance.CardClicked(DraftPickerDialog.instance.drawSpots[i % 3].cards[0]); Engine.Run(0.5f); }
                DraftPickerDialog.instance.HideArmy();
                Engine.Run(2f);
                SignIn.Shown<HeroItem>().SelectHero();
                Engine.Run(4f);
                Assert.Equal(25, Player.instance.draftDeck.cards.Count);
                Assert.Equal(20, Player.instance.draftHero.level);
            }
            // The server's tourney entry holds the same 25-card deck.
            JsonNode tourney = JsonNode.Parse(File.ReadAllText(files.Data))["Tourneys"].AsObject().First().Value;
            Assert.Equal(25, tourney["Entries"]["alice"]["Deck"]["cards"].AsArray().Count);
        }
    }
}

/*
 * Plays the campaign map as a new player, moving from map to briefing to battle and back through
 * helpers that must run in this order: GuestOnMap, then Brief, StartBattle and WinBattle. Each
 * scene change is awaited with SignIn.Until and followed by a short Engine.Run, so the new scene's
 * objects exist before they are used. Area clears, pin locks, energy, chests and coliseum standing
 * are read from the Player and manager singletons, so each test opens a new Session on fresh
 * Files. Prompt joins the texts of every navigation prompt, so a header and its body can be
 * matched in one string.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The campaign map: the FSM graph is not written, so the tests call its hooks (ShowMission, StartTalk, StartPostTalk by
// name, as the graph does) in the order a player's clicks reach them.
public class MissionTests
{
    // A new guest at home, then the Campaign button.
    static void GuestOnMap()
    {
        // After the guest button, CreateGeneral(0) picks the first general, and the home scene
        // then opens the map.
        SignIn.Start();
        LoginManager.instance.GuestButtonClicked();
        SignIn.CreateGeneral(0);
        SignIn.Shown<HomeSceneManager>().LoadLevel("mission");
        Assert.True(OnMap());
    }

    static bool OnMap()
    {
        // It waits for both the scene name and the manager instance, then runs one more second
        // whatever the result, so callers get the outcome of the wait with the map settled.
        bool map = SignIn.Until(() => SceneManager.GetActiveScene().name == "mission" && MissionSceneManager.instance);
        Engine.Run(1f);
        return map;
    }

    /// <summary>
    /// GameObject.Find returns null for a missing pin, so a wrong name throws on GetComponent.
    /// </summary>
    static MissionPin Pin(string name) { return GameObject.Find("MissionMap/Pins/" + name).GetComponent<MissionPin>(); }

    // A tap on a pin, then its briefing.
    static void Brief(string pin)
    {
        // The camera's selected pin is set first, as a tap would, then MissionPinSelected runs and
        // the ShowMission coroutine starts with a zero delay.
        CameraController.instance.selectedPin = Pin(pin);
        MissionSceneManager.instance.MissionPinSelected();
        MissionSceneManager.instance.StartCoroutine("ShowMission", 0f);
        Engine.Run(1f);
    }

    static void StartBattle()
    {
        // The chest-room check must pass here, or the start stops at the no-room dialog that the
        // replay test shows.
        MissionDetail.instance.StartMission();
        Assert.True(MissionSceneManager.instance.CheckChestRoom());
        MissionSceneManager.instance.StartMission();
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
        Engine.Run(1f);
    }

    // Won, the rewards window closed, back on the map after the post-battle talk.
    static void WinBattle()
    {
        // Six seconds let the reward window appear; after it closes, two more pass before the
        // battle is left, and the post-battle talk is then started by hand.
        GamePlayer.instance.IWin();
        Engine.Run(6f);
        SignIn.Shown<RewardWindow>().CloseDialog();
        Engine.Run(2f);
        GamePlayer.instance.ExitBattle();
        Assert.True(OnMap());
        MissionSceneManager.instance.StartCoroutine("StartPostTalk", 0f);
        Engine.Run(1f);
    }

    [Fact]
    public void TalkBriefingBattleAndTheAreaRewardsOfTheFirstClear()
    {
        using (var files = new Files())
        using (new Session("splash", RuntimePlatform.WindowsPlayer, files.Prefs, files.Data))
        {
            GuestOnMap();
            // Spider Hills stays locked and cannot be selected until Coast Road is cleared, which
            // the end of this test checks.
            Assert.True(Pin("Spider Hills").locked);
            Assert.False(Pin("Spider Hills").CanSelect());

            CameraController.instance.selectedPin = Pin("Coast Road");
            MissionSceneManager.instance.MissionPinSelected();
            // Each Continue moves the briefing one line, and after the last line the talk window
            // closes.
            MissionSceneManager.instance.StartCoroutine("StartTalk", 0f);
            Engine.Run(1f);
            Assert.Equal("Your purse or your life, traveller.", TalkMaker.instance.talkText.text);
            TalkMaker.instance.ShowAll();
            TalkMaker.instance.ContinueButton();
            Engine.Run(1f);
            Assert.Equal("No? Then we do this the hard way.", TalkMaker.instance.talkText.text);
            TalkMaker.instance.ContinueButton();
            Engine.Run(1f);
            Assert.False(TalkMaker.instance.gameObject.activeSelf);
            // win lines are shown though the mission has no briefing lines
            MissionData won = TalkMaker.instance.missionData;
            // The mission data is changed in place to have no briefing lines and one win line, and
            // the talk restarts in MISSION_WON mode.
            won.talks = new string[0];
            won.winTalks = new[] { "You fought well." };
            won.whoSaysWin = new[] { 0 };
            TalkMaker.instance.gameObject.SetActive(true);
            TalkMaker.instance.StartTalk(TalkMaker.Modes.MISSION_WON, MissionManager.instance.currentGroup);
            Engine.Run(1f);
            Assert.Equal("You fought well.", TalkMaker.instance.talkText.text);
            TalkMaker.instance.SkipTalk();

            MissionSceneManager.instance.StartCoroutine("ShowMission", 0f);
            Engine.Run(1f);
            Assert.Equal("Bandit Chief", MissionDetail.instance.heroName.text);
            // Each reward row is read by its last text element, which holds the label.
            Assert.Equal(new[] { "Wood Chest", "750 XP", "60 Gold" },
                MissionDetail.instance.rewardList.GetComponentsInChildren<RewardItem>().Select(r => r.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Last().text));
            int energy = Player.instance.energy;
            StartBattle();
            // Starting the battle costs one energy.
            Assert.Equal(energy - 1, Player.instance.energy);
            // GroupBy keeps the order in which each card name first appears, so the expected
            // string lists Hollow Shade before Tusk Brawler.
            Assert.Equal("Hollow Shade x4, Tusk Brawler x2", string.Join(", ", Player.opponentInstance.deck.cards.GroupBy(c => c.cardName).Select(g => g.Key + " x" + g.Count())));
            WinBattle();
            // After a single win no card or gold reward is waiting; the area's rewards come only
            // with its second battle.
            Assert.False(MissionSceneManager.instance.MissionCardsAvailable() || MissionSceneManager.instance.MissionGoldAvailable());

            Brief("Coast Road");
            Assert.Equal("Bandit Camp", MissionDetail.instance.missionNameText.text);
            StartBattle();
            WinBattle();
            // Gold is read before the reward is given so the 150 shows as the difference.
            int gold = Player.instance.gold;
            Assert.True(MissionSceneManager.instance.MissionCardsAvailable());
            // Rewards are handed out in order: cards, then gold with the area-complete dialog,
            // then the hero unlock, and each dialog is closed before the next.
            MissionSceneManager.instance.GiveRewardCards();
            Assert.Equal(1, Player.instance.collection.CardCount("Dusk Archer"));
            CardOpenDialog.instance.Close();
            MissionSceneManager.instance.GiveRewardGold();
            Assert.Equal(gold + 150, Player.instance.gold);
            Assert.Equal("<color=green>The Coast Road</color> has been completed.", MissionSceneManager.instance.areaCompleteDialog.descriptionText.text);
            MissionSceneManager.instance.areaCompleteDialog.CloseDialog();
            Assert.True(MissionSceneManager.instance.MissionHeroUnlockAvailable());
            MissionSceneManager.instance.GiveHeroUnlock();
            Assert.Equal("Sela Stormborn", HeroUnlockedDialog.instance.heroName.text);
            Assert.True(HeroManager.instance.heroList.First(h => h.heroName == "Sela").unlocked);
            HeroUnlockedDialog.instance.OkButton();
            // Clearing the area gives one star, unlocks the next pin and moves the camera's
            // selection to it.
            Assert.Equal(1, (int)Player.instance.starsCollected);
            Assert.False(Pin("Spider Hills").locked);
            Assert.Equal(Pin("Spider Hills"), CameraController.instance.selectedPin);
        }
    }

    static string Prompt() { return string.Join(" | ", UnityEngine.Object.FindObjectsOfType<NavigationPrompt>().SelectMany(n => n.GetComponentsInChildren<TMPro.TextMeshProUGUI>()).Select(t => t.text)); }

    [Fact]
    public void AReplayOfAClearedAreaWarnsOfFullChestSlotsOnceAndAtALowerDifficultyGivesNoChestAndTheReducedXp()
    {
        using (var files = new Files())
        using (new Session("splash", RuntimePlatform.WindowsPlayer, files.Prefs, files.Data))
        {
            GuestOnMap();
            // Two wins clear Coast Road, and the briefing then offers a difficulty button.
            for (int i = 0; i < 2; i++) { Brief("Coast Road"); StartBattle(); WinBattle(); }
            Brief("Coast Road");
            Assert.True(MissionDetail.instance.DifficultyButton.activeSelf);
            RewardTable silver = ((GameObject)Resources.Load("Chests/Silver")).GetComponent<RewardTable>();
            // Four silver chests fill the slots, and the warning flag is reset so the check warns
            // again.
            for (int i = 0; i < 4; i++) Player.instance.AddChest(silver);
            global.chestWarningShown = false;
            MissionDetail.instance.StartMission();
            // The first check stops at the no-room dialog; after Cancel the next check passes, so
            // the warning is shown only once.
            Assert.False(MissionSceneManager.instance.CheckChestRoom());
            Assert.True(MissionSceneManager.instance.noRoomForChestDialog.activeSelf);
            MissionSceneManager.instance.CancelNoChests();
            Assert.True(MissionSceneManager.instance.CheckChestRoom());
            global.chestWarningShown = false;

            MissionDetail.instance.ShowChooseDifficulty();
            ChooseDifficultyPopup popup = MissionDetail.instance.chooseDifficultyPopup;
            Assert.Equal("Max 1 stars", popup.starsText.text);
            popup.IncreaseDifficulty();
            Assert.Equal(-1, MissionManager.instance.currentGroup.reducedDifficulty);
            popup.DecreaseDifficulty();
            popup.DecreaseDifficulty();
            Assert.Equal(0, MissionManager.instance.currentGroup.reducedDifficulty);
            Assert.False(MissionManager.instance.awardChest);
            // At the lower difficulty the XP drops from the 750 of the first briefing to 500 and
            // no chest is awarded.
            Assert.Equal(500, MissionManager.instance.GetXPReward());
            popup.ButtonStart();
            // No chest is awarded at this difficulty, so the room check passes even though the
            // slots are full.
            Assert.True(MissionSceneManager.instance.CheckChestRoom());
            MissionSceneManager.instance.StartMission();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
            GamePlayer.instance.IWin();
            Engine.Run(6f);
            RewardWindow rewards = SignIn.Shown<RewardWindow>();
            Assert.Equal("500", rewards.xpRewardTextCounter.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(rewards.chestGroup.activeSelf);
        }
    }

    [Fact]
    public void TheStartIsRefusedWithoutAnArmyOrEnergyEnergyIsBoughtWithAGemAndTheButtonsLeaveTheMap()
    {
        using (var files = new Files())
        using (new Session("splash", RuntimePlatform.WindowsPlayer, files.Prefs, files.Data))
        {
            GuestOnMap();
            Brief("Coast Road");
            // Loading deck slot 1 leaves no army, so the start is refused; slot 0 is loaded back
            // before the energy check.
            HotkeyManager.instance.LoadDeck(1);
            MissionDetail.instance.StartMission();
            Assert.Contains("No Army! | You need an army before you can begin this mission.", Prompt());
            SignIn.Shown<NavigationPrompt>().NoButton();
            HotkeyManager.instance.LoadDeck(0);

            Player.instance.energy = 0;
            MissionDetail.instance.StartMission();
            Engine.Run(1f);
            Assert.Contains("Out of Energy! | You are out of energy. Refresh your energy for 1<sprite=4>?", Prompt());
            SignIn.Shown<NavigationPrompt>().NoButton();
            // The refresh dialog is a child of the map manager and is shown directly rather than
            // through the prompt.
            EnergyRefreshDialog refresh = MissionSceneManager.instance.transform.Find("EnergyRefresh").GetComponent<EnergyRefreshDialog>();
            refresh.GetComponent<PanelHideShow>().Show();
            int gems = Player.instance.gems;
            refresh.RefreshGems();
            Assert.Equal(gems - 1, (int)Player.instance.gems);
            Assert.Equal(Player.instance.maxEnergy, Player.instance.energy);
            // With no gems, the refresh shows the out-of-gems dialog and leaves energy at 0.
            Player.instance.gems = 0;
            Player.instance.energy = 0;
            refresh.GetComponent<PanelHideShow>().Show();
            refresh.RefreshGems();
            Assert.True(refresh.outOfGemsDialog.activeSelf);
            Assert.Equal(0, Player.instance.energy);
            // a saved tick counted on, as a sign-in does: one tick an interval, not one per chain
            Player.instance.CalcEnergyGain(SystemTime.Now.ToBinary().ToString());
            // Running one second short of four update intervals is expected to yield four energy.
            Engine.Run(Player.instance.energyUpdateSeconds * 4 - 1);
            Assert.Equal(4, Player.instance.energy);

            // The army button goes to the deck scene, and its exit returns to the map without
            // auto-selecting a mission; the treasure button leaves too, and a faded load brings
            // the map back.
            MissionDetail.instance.ShowArmyButton();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && DeckViewer.instance));
            Engine.Run(1f);
            CollectionViewer.instance.ExitScene();
            Assert.True(OnMap());
            Assert.False(MissionManager.instance.autoSelectMission);
            MissionSceneManager.instance.ViewTreasure();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "treasures"));
            LevelManager.instance.LoadLevelFade("mission");
            Assert.True(OnMap());
            MissionSceneManager.instance.HomeButtonPressed();
            Assert.True(SignIn.AtHome());
        }
    }

    [Fact]
    public void TheColiseumNeedsAFullArmyThenFightsTheServersWarlordsAndPaysGemsForTheWinsWhenTheTimeIsUp()
    {
        using (var files = new Files())
        {
            // The player on the second prefs file builds a defence so that a warlord exists on the
            // server for the coliseum, and two seconds pass before the session closes.
            using (new Session("splash", RuntimePlatform.WindowsPlayer, files.Prefs2, files.Data))
            {
                SignIn.NewPlayer("bob");
                Arena.BuildDefence();
                Engine.Run(2f);
            }
            using (new Session("splash", RuntimePlatform.WindowsPlayer, files.Prefs, files.Data))
            {
                SignIn.NewPlayer("carol");
                UnityEngine.Object.FindObjectsOfType<HomeSceneManager>()[0].LoadLevel("mission");
                Assert.True(OnMap());
                // The Coliseum pin is locked until Coast Road is cleared twice.
                Assert.True(Pin("Coliseum").locked);
                for (int i = 0; i < 2; i++) { Brief("Coast Road"); StartBattle(); WinBattle(); }
                Brief("Coliseum");
                ColiseumDialog dialog = ColiseumDialog.instance;
                Assert.True(dialog.gameObject.activeSelf);
                dialog.EnterGames();
                // Entering without a full army shows the 20-card prompt and starts no coliseum
                // run.
                Assert.Contains("Not enough cards | You must have 20 cards in your army to participate in the Coliseum.", Prompt());
                Assert.False(Player.instance.coliseumInProgress);
                SignIn.Shown<NavigationPrompt>().NoButton();
                dialog.CloseDialog();

                // The same helper then gives this player a full army, and the map is reloaded so
                // the dialog opens fresh.
                Arena.BuildDefence();
                LevelManager.instance.LoadLevelFade("mission");
                Assert.True(OnMap());
                Brief("Coliseum");
                dialog = ColiseumDialog.instance;
                dialog.EnterGames();
                // The opponent is the other player's warlord; if the wait fails, the assert
                // message shows the stored coliseum data.
                Assert.True(SignIn.Until(() => dialog.heroNameText.text == "bob"), PlayerPrefs.GetString("_ColiseumData"));
                Assert.Equal(30, (int)Player.instance.coliseumBattlesLeft);
                // The potion button stays hidden until a Potion of Vision is owned, and pressing
                // it uses the potion and opens the vision popup.
                Assert.False(dialog.potionButton.gameObject.activeSelf);
                TreasureManager.instance.AddNewItem("Potion of Vision", 1, 0);
                dialog.PotionButton();
                Assert.True(SignIn.Shown<VisionPopup>().gameObject.activeInHierarchy);
                Assert.Equal(0, TreasureManager.instance.GetCount("Potion of Vision"));
                int rank = Player.instance.coliseumRank, gems = Player.instance.gems;

                dialog.StartBattle();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
                Engine.Run(1f);
                Assert.Equal(GamePlayer.gameModes.COLISEUM, GamePlayer.instance.gameMode);
                GamePlayer.instance.IWin();
                Engine.Run(6f);
                SignIn.Shown<RewardWindow>().CloseDialog();
                Assert.True(OnMap());
                // One win moves the rank 2 places up, counts a win and uses up one of the 30
                // battles.
                Assert.Equal(rank - 2, (int)Player.instance.coliseumRank);
                Assert.Equal(1, (int)Player.instance.coliseumWins);
                Assert.Equal(29, (int)Player.instance.coliseumBattlesLeft);

                // The run ends on its timer, which is polled for up to 40 s; it then shows
                // Coliseum Complete and pays 1 gem for the single win.
                Assert.True(SignIn.Until(() => !Player.instance.coliseumInProgress, 40f));
                Assert.Equal("Coliseum Complete!", MissionSceneManager.instance.areaCompleteDialog.headerText.text);
                Assert.Equal(gems + 1, (int)Player.instance.gems);
            }
        }
    }
}

/*
 * Drives whole battles through the game's own managers and button handlers, as a player would, and
 * checks scene changes, on-screen text, player values and the server's data file. The static
 * Battle helpers hold the shared steps: getting a guest home, walking to a mission or quick
 * battle, answering tutorial panels, holding or stepping the battle loop, and placing cards and
 * attaching specials by hand. Most helpers read singletons such as GamePlayer.instance,
 * Player.instance and CardSpots.instance, so they work only after the scene that sets them has
 * loaded, and callers must keep that order. Every BattleTests fact except the Elo one opens a
 * Files and a Session first. The rule tests start from Held, which leaves a paused battle with an
 * empty board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The battle steps the tests repeat, done as a player does them.
static class Battle
{
    // A new guest at home.
    public static void Guest(int hero = 0)
    {
        // Runs the engine for a second before the handler is called directly, so the login scene
        // and its LoginManager.instance are up by then.
        Engine.Run(1f);
        // The guest path needs no registration. CreateGeneral then picks the hero by index: 0
        // unless the caller passes another.
        LoginManager.instance.GuestButtonClicked();
        SignIn.CreateGeneral(hero);
    }

    // From home: the campaign button, the group's pin, its briefing (the mission graph runs ShowMission) and its start.
    public static void StartMission(string group)
    {
        // The scene is loaded only when the game is at home. Callers already on the mission map,
        // for example after CloseRewards("mission") or a defeat exit, skip the load and go
        // straight to the wait.
        if (SceneManager.GetActiveScene().name == "home") HomeSceneManager.instance.LoadLevel("mission");
        // Both conditions must hold, because the lines below call into
        // MissionSceneManager.instance as soon as the wait ends.
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission" && MissionSceneManager.instance));
        Engine.Run(1f);
        // The pin is found by the group's name under MissionMap/Pins and set as the camera's
        // selection before MissionPinSelected runs. If the group has no such pin, Find returns
        // null and GetComponent throws.
        CameraController.instance.selectedPin = GameObject.Find("MissionMap/Pins/" + group).GetComponent<MissionPin>();
        MissionSceneManager.instance.MissionPinSelected();
        // ShowMission is started by name with a 0f argument. The second of engine time after it
        // lets the coroutine open the briefing before MissionDetail.instance is used.
        MissionSceneManager.instance.StartCoroutine("ShowMission", 0f);
        Engine.Run(1f);
        MissionDetail.instance.StartMission();
        // CheckChestRoom must pass before the mission's StartMission is called. The assert stops
        // the test here if it does not.
        Assert.True(MissionSceneManager.instance.CheckChestRoom());
        MissionSceneManager.instance.StartMission();
        Assert.True(InBattle());
    }

    /// <summary>
    /// Waits for the battle scene and its GamePlayer, then runs half a second more even if the wait
    /// failed, and returns only the wait's result.
    /// </summary>
    public static bool InBattle()
    {
        bool battle = SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance);
        Engine.Run(0.5f);
        return battle;
    }

    // Answers the tutorial until the coin flip has been shown and the battle started.
    public static bool Begin()
    {
        return SignIn.Until(() =>
        {
            // The panel is checked on each poll, so any number of tutorial pages is answered until
            // battleStarted turns true.
            if (HelpManager.instance.helpPanel.activeInHierarchy) HelpManager.instance.ShowNextHelp();
            return GamePlayer.instance.battleStarted;
        });
    }

    // Runs the battle, answering the tutorial and every tip, until it ends; the status lines it showed are kept.
    public static bool PlayToEnd(List<string> log = null, float seconds = 900f)
    {
        return SignIn.Until(() =>
        {
            if (HelpManager.instance.helpPanel.activeInHierarchy) HelpManager.instance.ShowNextHelp();
            if (TriggeredHelp.instance.helpPanel.activeInHierarchy) TriggeredHelp.instance.HideHelp();
            // Opponent health comes before the player's. A line reads, for example, "... is using
            // Strike 18/20".
            string status = GamePlayer.instance.statusText.text + " " + Player.opponentInstance.health + "/" + Player.instance.health;
            // Only a status that differs from the last entry is added. A line shown over many
            // polls is kept once, while one that comes back after another line is added again.
            if (log != null && (log.Count == 0 || log[log.Count - 1] != status)) log.Add(status);
            // The wait is bounded by seconds, 900 unless the caller passes less.
            return GamePlayer.instance.currentPhase == GamePlayer.phases.END;
        }, seconds);
    }

    /// <summary>
    /// False when nothing is found at the path, and also when the object found is inactive in the
    /// hierarchy.
    /// </summary>
    public static bool Active(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy; }

    // An opponent as the arena, coliseum, crew and tourney lists give one, started through QuickbattleManager.
    public static void Fight(GamePlayer.gameModes mode, string opponentName)
    {
        // Every opponent is built from the same "Decks/Tide Guard" prefab. Only its opponentName
        // changes, so any name passed gets that deck.
        MissionData opponent = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Decks/Tide Guard")).GetComponent<MissionData>();
        opponent.opponentName = opponentName;
        opponent.transform.SetParent(QuickbattleManager.instance.transform);
        // The opponent's rating is copied to Player.opponentInstance before the battle starts, so
        // the arena Elo change is reckoned against it.
        Player.opponentInstance.eloScore = opponent.eloScore;
        QuickbattleManager.instance.StartMission(opponent, mode);
        Assert.True(InBattle());
        // Fails if QuickbattleManager started the battle in a mode other than the one asked for.
        Assert.Equal(mode, GamePlayer.instance.gameMode);
    }

    // B9: the rewards, then the chest, rank-up and level-up dialogs in turn, each closed with its button, until the scene changes.
    public static List<string> CloseRewards(string scene)
    {
        // Records the order in which dialogs were first seen and closed. The tests compare it,
        // e.g. { "Rewards", "OpenChest", "LevelUp" } after the mission win.
        var shown = new List<string>();
        Assert.True(SignIn.Until(() =>
        {
            // The four dialogs are checked in this fixed order on each poll, so two dialogs
            // visible on the same poll are closed in list order.
            foreach (string dialog in new[] { "Rewards", "OpenChest", "RankUp", "LevelUp" })
            {
                // The level-up popup is an instantiated clone directly under Canvas, while the
                // other three are children of Canvas/Battle.
                GameObject go = GameObject.Find(dialog == "LevelUp" ? "Canvas/LevelUp(Clone)" : "Canvas/Battle/" + dialog);
                // A dialog already in shown is not closed again within this call. A dialog that
                // never appears is simply missing from the result.
                if (go == null || !go.activeInHierarchy || shown.Contains(dialog)) continue;
                shown.Add(dialog);
                if (dialog == "Rewards") go.GetComponent<RewardWindow>().CloseDialog();
                else if (dialog == "OpenChest") Click("Canvas/Battle/OpenChest/Ok");
                else if (dialog == "RankUp") go.GetComponent<BattleRankPopup>().CloseDialog();
                else go.GetComponent<LevelUpPopup>().CloseDialog();
            }
            // The wait ends only when the given scene is active. A wrong scene name makes the
            // Assert.True around this wait fail.
            return SceneManager.GetActiveScene().name == scene;
        }));
        return shown;
    }

    // A battle held between steps (PAUSE keeps the step loop idle) with an empty board, for the rule tests.
    public static GamePlayer Held()
    {
        Guest();
        StartMission("Coast Road");
        Assert.True(Begin());
        // Hold comes after Begin so the coin flip and tutorial are done before the loop is paused
        // and the cards are cleared.
        Hold();
        // The board is emptied last, so rule tests place exactly the cards they check.
        CardSpots.instance.ClearCards();
        return GamePlayer.instance;
    }

    public static void Hold()
    {
        // The tip panel is hidden before pausing, since closing it afterwards resumes the battle.
        if (TriggeredHelp.instance.helpPanel.activeInHierarchy) TriggeredHelp.instance.HideHelp();
        GamePlayer.instance.PauseGame();
        // The second of engine time lets the pause take hold before the caller changes anything.
        Engine.Run(1f);
    }

    // Runs the battle from the given phase for the given side until it reaches the next turn or its end.
    public static void Step(GamePlayer.phases phase, int turn)
    {
        GamePlayer game = GamePlayer.instance;
        if (TriggeredHelp.instance.helpPanel.activeInHierarchy) TriggeredHelp.instance.HideHelp();
        // Side 1 is Player.instance and side 0 the opponent, the same mapping Place uses for
        // owners.
        game.playerTurn = turn;
        // Writing the phase replaces PAUSE, so the step loop resumes from here.
        game.currentPhase = phase;
        Assert.True(SignIn.Until(() =>
        {
            if (TriggeredHelp.instance.helpPanel.activeInHierarchy) TriggeredHelp.instance.HideHelp();
            // Tips that pop up mid-step are hidden on each poll so they do not hold the loop. The
            // wait allows ten seconds to reach STAGING or END.
            return game.currentPhase == GamePlayer.phases.STAGING || game.currentPhase == GamePlayer.phases.END;
        }, 10f));
        // Pausing again leaves the battle held for the next Step or the asserts that follow.
        game.PauseGame();
    }

    // A card put straight into the first free spot of that kind, as SummonCard does.
    public static Card Place(int player, CardSpot.types type, string cardName)
    {
        Card card = Factory.MakeCard(cardName);
        // The card is set to NORMAL display and configured before it goes into a spot, so it is
        // complete when the spot takes it.
        card.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
        card.ConfigureAll();
        CardSpots.instance.Get(player, type, true).add(card, true);
        // The owner is set after the card is placed: side 1 gets Player.instance, any other number
        // the opponent.
        card.SetOwner(player == 1 ? Player.instance : Player.opponentInstance);
        Engine.Run(0.5f);
        return card;
    }

    // A special of the given kind, made from a special of the content, and one added to a card as its data holds them.
    public static T Make<T>(string name, bool passive = false) where T : Component
    {
        // The Armor special prefab serves only as a carrier object with a Special component.
        GameObject go = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Specials/Armor"));
        // DestroyImmediate removes Special_Armored at once rather than at the frame's end, so the
        // new object carries only the Special and the behaviour added below.
        UnityEngine.Object.DestroyImmediate(go.GetComponent<Special_Armored>());
        go.name = name;
        Special special = go.GetComponent<Special>();
        special.specialName = name;
        // Both the name and the passive flag are written on the Special, not on the added
        // behaviour.
        special.passive = passive;
        // Callers reach the Special through GetComponent<Special>() on the returned behaviour, as
        // Give and the BlockHero test do.
        return go.AddComponent<T>();
    }

    public static T Give<T>(Card card, string name, bool passive = false) where T : Component
    {
        T behaviour = Make<T>(name, passive);
        // The special is parented under the card's data and added to its specials list, where the
        // card's notifications and the tests look for it.
        behaviour.transform.SetParent(card.cardData.transform);
        card.cardData.specials.Add(behaviour.GetComponent<Special>());
        Engine.Run(0.5f);
        return behaviour;
    }

    public static void Process(Special special)
    {
        // Processes with false, unlike the direct Process(true) calls in the tests. The two
        // seconds after let what it starts finish before the caller reads values.
        special.Process(false);
        Engine.Run(2f);
    }

    /// <summary>
    /// Reads the whole data file on each call, so it sees the latest write. Indexing a key the
    /// object lacks yields null, which the arena test uses to see that the running battle was
    /// cleared.
    /// </summary>
    public static System.Text.Json.Nodes.JsonNode Server(string dataFile, string part) { return System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(dataFile))[part]; }

    /// <summary>
    /// Null for a missing or inactive object. Otherwise the object must carry a TMP_Text component.
    /// </summary>
    public static string Text(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy ? go.GetComponent<TMPro.TMP_Text>().text : null; }

    /// <summary>
    /// Calls the button's listeners directly, without a pointer event. Throws if nothing active is
    /// found at the path.
    /// </summary>
    public static void Click(string path) { GameObject.Find(path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }
}

/// <summary>
/// Each fact drives its own session from a fresh login or guest to the asserted result. The steps
/// within a fact depend on the state left by the ones before.
/// </summary>
public class BattleTests
{
    // B1-B9: a new guest's campaign battle, from the tutorial and the coin flip through a defeat and retries to a win,
    // its rewards and chest, back to the map; then a forfeited battle left from the defeat.
    [Fact]
    public void AMissionBattlePlaysFromTheCoinFlipToItsEndAndRetriesLeavesAndRewards()
    {
        // Fixes Unity's random sequence for this run.
        UnityEngine.Random.seed = 1;
        // The Session is disposed before Files, in the reverse order of the usings.
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Guest();
            // Set before StartMission, which is where the battle is created.
            Player.instance.battleSeed = -2147432584;
            Battle.StartMission("Coast Road");
            GamePlayer game = GamePlayer.instance;
            Assert.Equal(GamePlayer.gameModes.MISSION, game.gameMode);
            Assert.Equal(6, Player.opponentInstance.deck.cards.Count);

            // A forfeit during the coin flip opens no dialog, and the flip goes on to be shown.
            game.ForfeitBattle();
            Assert.False(Battle.Active("Canvas/Battle/ForfeitDialog"));
            Assert.True(SignIn.Until(() => Battle.Active("Canvas/Battle/CoinFlip")));
            // The flip dialog's result must match which side moves first: playerTurn 1 means the
            // player won the flip.
            Assert.Equal(game.playerTurn == 1, SignIn.Shown<CoinFlipDialog>().playerWins);
            Assert.Equal(GamePlayer.phases.FLIP, game.currentPhase);
            Assert.True(Battle.Begin());

            // The help button replays the tutorial. Two ShowNextHelp calls go through its two
            // pages, and the second one closes it.
            GameObject.Find("Canvas/Battle/Help/Ask").GetComponent<ButtonHelp>().Activate();
            Assert.Equal("Cards you draw wait in staging, then march into battle against the card opposite.", Battle.Text("Canvas/Battle/Help/Panel/Board"));
            HelpManager.instance.ShowNextHelp();
            Assert.Equal("The battle plays itself. A general whose health reaches zero loses.", Battle.Text("Canvas/Battle/Help/Panel/Turns"));
            HelpManager.instance.ShowNextHelp();
            Assert.False(HelpManager.instance.helpPanel.activeSelf);
            Assert.True(HelpManager.instance.helpFinished);

            SpeedControl.instance.Faster();
            // One Faster step from the start selects timeScales[1] and stores index 1 as the saved
            // BattleSpeed.
            Assert.Equal(SpeedControl.instance.timeScales[1], Time.timeScale);
            Assert.Equal(1, PlayerPrefs.GetInt("BattleSpeed"));
            SpeedControl.instance.PauseButton();
            // Five seconds confirm that the battle stays in PAUSE while paused, rather than only
            // changing on the same frame.
            Engine.Run(5f);
            Assert.Equal(GamePlayer.phases.PAUSE, game.currentPhase);
            Assert.Equal("<color=yellow>paused</color>", SpeedControl.instance.speedText.text);
            SpeedControl.instance.ResumeButton();
            Assert.NotEqual(GamePlayer.phases.PAUSE, game.currentPhase);

            // A triggered tip holds the battle in PAUSE for as long as it is open, shown by the
            // three more seconds below.
            Assert.True(SignIn.Until(() => TriggeredHelp.instance.helpPanel.activeInHierarchy));
            Assert.Equal(GamePlayer.phases.PAUSE, game.currentPhase);
            Engine.Run(3f);
            Assert.Equal(GamePlayer.phases.PAUSE, game.currentPhase);
            TriggeredHelp.instance.HideHelp();
            Assert.NotEqual(GamePlayer.phases.PAUSE, game.currentPhase);
            Assert.NotEmpty(Player.instance.triggeredHelpShown);

            var log = new List<string>();
            // Snapshot taken before any battle ends, so the later asserts count only the final
            // win's rewards.
            int gold = Player.instance.gold, xp = Player.instance.selectedHero.xp, xpReward = MissionManager.instance.GetXPReward();
            int defeats = 0;
            // Each loss is answered with Retry, and the loop breaks on the first win. Example:
            // loss, loss, win gives defeats = 2. The assert below needs at least one loss before
            // the win.
            for (; defeats < 6; defeats++)
            {
                Assert.True(Battle.PlayToEnd(log));
                Engine.Run(5f);
                if (Player.instance.health > 0) break;
                Assert.True(Battle.Active("Canvas/Battle/Defeat/Retry") && Battle.Active("Canvas/Battle/Defeat/Exit"));
                SignIn.Shown<DefeatDialog>().RetryButton();
                // Retry restores the player's health to 20 and takes the battle out of END.
                Assert.Equal(20, Player.instance.health);
                Assert.NotEqual(GamePlayer.phases.END, game.currentPhase);
            }
            Assert.True(defeats > 0 && Player.instance.health > 0 && Player.opponentInstance.health <= 0);
            // The log holds lines from all the retries, so these may come from any of the battles.
            Assert.Contains(log, s => s.Contains("Bandit Chief</color> is using <color=green>Strike"));
            Assert.Contains(log, s => s.Contains("Grull</color> is using <color=green>Firebrand"));
            Assert.Contains(log, s => s.Contains("entered the battle."));

            Assert.True(Battle.Active("Canvas/Battle/Rewards"));
            Assert.Equal("Bandit Chief", SignIn.Shown<RewardWindow>().titleText.text);
            // The win pays 60 gold plus the bonus CalcBonusGold gives for 60, and the mission's XP
            // reward plus its own bonus.
            Assert.Equal(gold + 60 + SpecialPurchaseManager.CalcBonusGold(60), Player.instance.gold);
            Assert.Equal(xp + xpReward + SpecialPurchaseManager.CalcBonusXP(xpReward), Player.instance.selectedHero.xp);
            // No RankUp here: the mission win shows rewards, the chest and a level-up, in that
            // order.
            Assert.Equal(new[] { "Rewards", "OpenChest", "LevelUp" }, Battle.CloseRewards("mission"));
            Assert.True(Player.instance.gold > gold + 60);
            Assert.True(MissionManager.instance.missionWon);

            // Starting from the mission scene, StartMission skips the home load.
            Battle.StartMission("Coast Road");
            Assert.True(Battle.Begin());
            GamePlayer.instance.ForfeitBattle();
            Assert.True(Battle.Active("Canvas/Battle/ForfeitDialog"));
            // Cancelling the dialog must resume the battle, not leave it in PAUSE.
            GamePlayer.instance.ForfeitCanceled();
            Assert.NotEqual(GamePlayer.phases.PAUSE, GamePlayer.instance.currentPhase);
            GamePlayer.instance.ForfeitBattle();
            GamePlayer.instance.ForfeitConfirmed();
            Engine.Run(1f);
            // forfeitCount is cast to int, as is done with the other counters read in these tests.
            Assert.Equal(1, (int)Player.instance.forfeitCount);
            DefeatDialog defeat = SignIn.Shown<DefeatDialog>();
            Assert.True(defeat.gameObject.activeInHierarchy);
            defeat.ExitButton();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission"));
            // The forfeited battle leaves missionWon false.
            Assert.False(MissionManager.instance.missionWon);
        }
    }

    // B1 per mode, B6's arena rule, B8's OK: arena (Elo both ways, the duel and the running battle on the server),
    // coliseum, tourney, crew and direct battles end their own way and leave to their own scene.
    [Fact]
    public void EachModeEndsItsOwnWay()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            SignIn.Start();
            // Two accounts are registered so that the arena has a named opponent, and the server
            // keeps a duel with a defender.
            SignIn.Register("rival", "rivalpw1", "rival@example.com");
            SignIn.Register("hero", "heropw1", "hero@example.com");
            SignIn.LogIn("hero", "heropw1");
            SignIn.CreateGeneral(0);

            int elo = Player.instance.eloScore, gold = Player.instance.gold;
            // bountyXP is set one short of the first xpValues step, and the win that follows is
            // expected to show RankUp after Rewards, with goldOnRankUp added.
            Player.instance.bountyXP = EloRewards.instance.xpValues[0] - 1;
            Battle.Fight(GamePlayer.gameModes.ARENA, "rival");
            // Forfeit is disabled at the start of an arena match, as its tooltip states.
            Assert.False(GamePlayer.instance.forfeitButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            Assert.Equal("You cannot forfeit arena matches until 30 turns have passed.", GamePlayer.instance.forfeitButtonTooltip.tooltipText);
            Assert.True(Battle.Begin());
            Engine.Run(1f);
            // While the arena battle runs, the server file holds a Battle entry for the account.
            // It is gone once the battle ends.
            Assert.NotNull(Battle.Server(files.Data, "Accounts")["hero"]["Battle"]);
            GamePlayer.instance.IWin();
            Engine.Run(1f);
            // The gain is reckoned with the same EloCalc against 900 and the global kFactor. At
            // 1000 against 1000 with 32, for example, it is 16.
            int gain = MyUtils.EloCalc(true, elo, 900, @global.kFactor) - elo;
            Assert.True(gain > 0);
            Assert.Equal(elo + gain, (int)Player.instance.eloScore);
            Assert.Equal(gain, SignIn.Shown<RewardWindow>().ratingGain);
            Assert.Null(Battle.Server(files.Data, "Accounts")["hero"]["Battle"]);
            var duel = Battle.Server(files.Data, "Duels").AsArray().Last();
            Assert.Equal("rival", (string)duel["Defender"]);
            Assert.True((bool)duel["Win"]);
            // Only the first two dialogs are compared, since a level-up may follow them.
            Assert.Equal(new[] { "Rewards", "RankUp" }, Battle.CloseRewards("arena").Take(2));
            Assert.Equal(gold + 100 + SpecialPurchaseManager.CalcBonusGold(100) + @global.goldOnRankUp, Player.instance.gold);

            elo = Player.instance.eloScore;
            Battle.Fight(GamePlayer.gameModes.ARENA, "rival");
            Assert.True(Battle.Begin());
            Battle.Hold();
            // With turnCounter forced to 30 and the loop released from STAGING, the forfeit button
            // is re-checked and enabled.
            GamePlayer.instance.turnCounter = 30;
            GamePlayer.instance.currentPhase = GamePlayer.phases.STAGING;
            Assert.True(SignIn.Until(() => GamePlayer.instance.currentPhase != GamePlayer.phases.STAGING));
            Assert.True(GamePlayer.instance.forfeitButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            Assert.Equal("Ends the battle with a loss", GamePlayer.instance.forfeitButtonTooltip.tooltipText);
            GamePlayer.instance.ForfeitBattle();
            GamePlayer.instance.ForfeitConfirmed();
            Engine.Run(1f);
            Assert.True(Player.instance.eloScore < elo);
            // The defeat dialog shows the rating change as a signed number, e.g. "-15" for a loss
            // of 15.
            Assert.Equal((Player.instance.eloScore - elo).ToString(), SignIn.Shown<DefeatDialog>().loseDialogRating.text);
            Assert.False((bool)Battle.Server(files.Data, "Duels").AsArray().Last()["Win"]);
            SignIn.Shown<DefeatDialog>().OkButton();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "arena"));

            int wins = Player.instance.coliseumWins;
            // Rank 50 becomes 48 after one coliseum win.
            Player.instance.coliseumRank = 50;
            Battle.Fight(GamePlayer.gameModes.COLISEUM, "rival");
            GamePlayer.instance.IWin();
            Engine.Run(1f);
            Assert.Equal(wins + 1, (int)Player.instance.coliseumWins);
            Assert.Equal(48, (int)Player.instance.coliseumRank);
            Assert.Equal("Rewards", Battle.CloseRewards("arena")[0]);

            int tourneyElo = Player.instance.tourneyElo;
            Battle.Fight(GamePlayer.gameModes.TOURNEY, "rival");
            GamePlayer.instance.IWin();
            Engine.Run(1f);
            // A tourney win raises tourneyElo by exactly 1.
            Assert.Equal(tourneyElo + 1, (int)Player.instance.tourneyElo);
            Assert.Equal("Rewards", Battle.CloseRewards("arena")[0]);

            Battle.Fight(GamePlayer.gameModes.CREWOFFENSE, "rival");
            GamePlayer.instance.IWin();
            Engine.Run(1f);
            Assert.Equal("Rewards", Battle.CloseRewards("crew")[0]);

            Battle.Fight(GamePlayer.gameModes.CREWDEFENSE, "rival");
            Assert.True(Battle.Begin());
            GamePlayer.instance.ForfeitBattle();
            GamePlayer.instance.ForfeitConfirmed();
            Engine.Run(1f);
            // Crew defense ends a forfeit with an OK button that leads back to the crew scene.
            Assert.True(SignIn.Shown<DefeatDialog>().okButton.activeSelf);
            SignIn.Shown<DefeatDialog>().OkButton();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "crew"));

            QuickbattleManager.instance.StartDirectChallenge();
            Assert.True(Battle.InBattle());
            GamePlayer.instance.IWin();
            Engine.Run(1f);
            // A direct challenge win shows the replay result dialog and no rewards.
            Assert.True(Battle.Active("Canvas/Battle/Replay"));
            Assert.False(Battle.Active("Canvas/Battle/Rewards"));
            SignIn.Shown<ReplayVictoryDialog>().DialogClosed();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "crew"));
        }
    }

    // B10 and the replay and revenge ends: the defender replays the arena duel with its seed (the same battle, seen
    // from the other side), closes the result, then takes revenge for gold.
    [Fact]
    public void ADuelIsReplayedWithItsSeedAndAvengedByTheDefender()
    {
        // One Files is shared by two sessions. Both use the same data file but different prefs, so
        // the second account sees what the first wrote.
        using (var files = new Files())
        {
            string winner;
            int seed;
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.Start();
                SignIn.Register("rival", "rivalpw1", "rival@example.com");
                SignIn.Register("hero", "heropw1", "hero@example.com");
                SignIn.LogIn("hero", "heropw1");
                SignIn.CreateGeneral(0);
                Battle.Fight(GamePlayer.gameModes.ARENA, "rival");
                // The seed is read right after the battle starts, before any of it is played.
                seed = GamePlayer.instance.seed;
                Assert.True(Battle.PlayToEnd());
                // The winner is judged from the hero's side. The replay below must give the same
                // result from the rival's side.
                winner = Player.instance.health > 0 ? "hero" : "rival";
                Engine.Run(5f);
            }
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                SignIn.Start();
                SignIn.LogIn("rival", "rivalpw1");
                SignIn.CreateGeneral(1);
                // The rival's duel list is filled after login, so the test waits until it holds
                // exactly the one duel.
                Assert.True(SignIn.Until(() => DuelsManager.instance.duels.Count == 1));
                DuelData duel = DuelsManager.instance.duels[0];
                Assert.Equal(seed, duel.battleSeed);
                HeroData mine = Player.instance.selectedHero;

                QuickbattleManager.instance.StartReplay(duel);
                Assert.True(Battle.InBattle());
                Assert.Equal(GamePlayer.gameModes.REPLAY, GamePlayer.instance.gameMode);
                Assert.Equal("Exit Replay", GamePlayer.instance.forfeitButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Assert.True(Battle.PlayToEnd());
                Engine.Run(5f);
                Assert.True(Battle.Active("Canvas/Battle/Replay"));
                // In the replay the rival plays the other side, so the rival's health stays above
                // zero exactly when the rival won the original.
                Assert.Equal(winner == "rival", Player.instance.health > 0);
                // Watching the replay must leave the rival's own selected hero in place.
                Assert.Same(mine, Player.instance.selectedHero);
                SignIn.Shown<ReplayVictoryDialog>().DialogClosed();
                Assert.True(SignIn.AtHome());

                int gold = Player.instance.gold;
                QuickbattleManager.instance.StartRevenge(DuelsManager.instance.duels[0]);
                Assert.True(Battle.InBattle());
                Assert.Equal(GamePlayer.gameModes.REVENGE, GamePlayer.instance.gameMode);
                Assert.True(Battle.Begin());
                GamePlayer.instance.IWin();
                Engine.Run(1f);
                // Revenge pays revengeGoldReward plus its bonus, and removes the duel from the
                // local list.
                Assert.Equal(gold + DuelsManager.instance.revengeGoldReward + SpecialPurchaseManager.CalcBonusGold(DuelsManager.instance.revengeGoldReward), Player.instance.gold);
                Assert.Empty(DuelsManager.instance.duels);
                Assert.Equal("Rewards", Battle.CloseRewards("home")[0]);
                var duels = Battle.Server(files.Data, "Duels").AsArray();
                // On the server the avenged duel is marked Deleted, and the revenge adds a new
                // duel whose defender is the hero.
                Assert.True((bool)duels.First(d => (long)d["Id"] == duel.duelID)["Deleted"]);
                Assert.Equal("hero", (string)duels.Last()["Defender"]);
            }
        }
    }

    /// <summary>
    /// Worked values: at equal ratings the expected score is 0.5, so 32 * 0.5 = 16 (1016 or 984).
    /// At 1000 against 1400 the expected score is 1/11, and 32 * 10/11 = 29.09, which gives 1029.
    /// At 1400 against 1000 with false, 32/11 = 2.9 gives 1402, so fractions are cut off.
    /// </summary>
    [Fact]
    public void EloGainsAndLossesFollowTheRatingsWithTheArenaScaling()
    {
        Assert.Equal(1016, MyUtils.EloCalc(true, 1000, 1000, 32));
        Assert.Equal(984, MyUtils.EloCalc(false, 1000, 1000, 32));
        Assert.Equal(1029, MyUtils.EloCalc(true, 1000, 1400, 32));
        Assert.Equal(1402, MyUtils.EloCalc(true, 1400, 1000, 32, false));
        // At 3000 a win gains 10 when the fifth argument is left out, against the plain 16 with
        // false. A sure win at 3000 against 1000 still gains 1. A loss at 410 against 400 (about
        // 16) stops at 400.
        Assert.Equal(3010, MyUtils.EloCalc(true, 3000, 3000, 32));
        Assert.Equal(3016, MyUtils.EloCalc(true, 3000, 3000, 32, false));
        Assert.Equal(3001, MyUtils.EloCalc(true, 3000, 1000, 32));
        Assert.Equal(400, MyUtils.EloCalc(false, 410, 400, 32));
    }

    // The angry gods after the turn limit hit the side whose turn it is for 1, 1, 2, 2, 3; RESOLVE checks the opponent
    // first (both at zero: the player wins); a player who cannot draw with a free staging spot takes 2 and can die of it.
    [Fact]
    public void TheAngryGodsAndTheWinAndLossChecks()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            GamePlayer game = Battle.Held();
            // Starting the counter at 2 gives hits of 1, 1, 2, 2, 3 over the next five steps.
            game.angryGodsCounter = 2;
            var hits = new List<int>();
            for (int turn = 0; turn < 5; turn++)
            {
                // Sides alternate 0, 1, 0, 1, 0, so the opponent takes the first, third and fifth
                // hits.
                int side = turn % 2, before = side == 1 ? Player.instance.health : Player.opponentInstance.health;
                Battle.Step(GamePlayer.phases.ANGRYGODS, side);
                hits.Add(before - (side == 1 ? Player.instance.health : Player.opponentInstance.health));
            }
            Assert.Equal(new[] { 1, 1, 2, 2, 3 }, hits);

            // An empty draw pile with a free staging spot costs 2 health. Starting at 2 makes that
            // hit fatal.
            Player.instance.deck.playCards.Clear();
            Player.instance.health = 2;
            Battle.Step(GamePlayer.phases.DRAW, 1);
            Engine.Run(5f);
            Assert.Equal(0, Player.instance.health);
            Assert.Equal("You ran out of cards and were defeated.", SignIn.Shown<DefeatDialog>().loseDialogText.text);

            SignIn.Shown<DefeatDialog>().RetryButton();
            Assert.True(Battle.Begin());
            Battle.Hold();
            // With both generals at zero, RESOLVE checks the opponent first, so the result is a
            // win: rewards show and no defeat.
            Player.instance.health = 0;
            Player.opponentInstance.health = 0;
            Battle.Step(GamePlayer.phases.RESOLVE, 1);
            Engine.Run(5f);
            Assert.True(Battle.Active("Canvas/Battle/Rewards"));
            Assert.False(Battle.Active("Canvas/Battle/Defeat"));
        }
    }

    // Each card special, hero special and equipment special in the content does what its code says in one battle step.
    [Fact]
    public void TheSpecialsActInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            // The opponent's health before the brawler strikes an empty opposite spot.
            int opponentHealth = Player.opponentInstance.health;

            // melee: the unit opposite, else the general; armour takes 1 off each hit
            Card brawler = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            // With no unit opposite, the brawler's 3 goes to the opposing general.
            Battle.Process(brawler.cardData.specials[0]);
            Assert.Equal(opponentHealth - 3, Player.opponentInstance.health);
            Card bulwark = Battle.Place(0, CardSpot.types.PLAY, "Coral Bulwark");
            Battle.Process(brawler.cardData.specials[0]);
            // Coral Bulwark starts at 7. Its armour takes 1 off the brawler's 3, so 2 are lost.
            Assert.Equal(7 - 2, bulwark.cardData.defense);
            Battle.Process(bulwark.cardData.specials[0]);
            Assert.Equal(2 - 1, brawler.cardData.defense);

            // ranged: a unit anywhere on the other side, else the general
            Card archer = Battle.Place(0, CardSpot.types.PLAY, "Dusk Archer");
            // The archer's 2 take the brawler from 1 to -1, so defense can go below zero.
            Battle.Process(archer.cardData.specials[0]);
            Assert.Equal(-1, brawler.cardData.defense);
            CardSpots.instance.ClearCards();
            int health = Player.instance.health;
            archer = Battle.Place(0, CardSpot.types.PLAY, "Dusk Archer");
            Battle.Process(archer.cardData.specials[0]);
            // After the board is cleared the archer has no unit to hit, so its 2 go to the
            // player's general.
            Assert.Equal(health - 2, Player.instance.health);

            // spells and magic: Spark 2-3 to one enemy unit, Thunder 1-2 to up to two, Mend 2-3 to a wounded friend
            Card spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            // Spearman starts at 3 and Warden at 4. Spark's loss is summed over both because it
            // picks one of them.
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card spark = Battle.Place(0, CardSpot.types.SPELL, "Spark Bolt");
            Battle.Process(spark.cardData.specials[0]);
            int lost = 3 - spearman.cardData.defense + 4 - warden.cardData.defense;
            Assert.InRange(lost, 2, 3);
            Assert.True(spark.cardData.specials[0].hadTargets);
            CardSpots.instance.ClearCards();
            spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card tyrant = Battle.Place(0, CardSpot.types.PLAY, "Sky Tyrant");
            // Thunder is looked up by name, since the tyrant may carry more than one special.
            Battle.Process(tyrant.cardData.specials.First(x => x.specialName == "Thunder"));
            Assert.InRange(3 - spearman.cardData.defense, 1, 2);
            Assert.InRange(4 - warden.cardData.defense, 1, 2);
            // Whichever unit Thunder left below its starting 3 is healed. If the spearman was not
            // hit, the warden is used.
            Card wounded = spearman.cardData.defense < 3 ? spearman : warden;
            int woundedDefense = wounded.cardData.defense;
            Card mend = Battle.Place(1, CardSpot.types.SPELL, "Mending Light");
            Battle.Process(mend.cardData.specials[0]);
            // The range starts at 1, since the heal is capped at maxDefense, as the next line
            // checks.
            Assert.InRange(wounded.cardData.defense - woundedDefense, 1, 3);
            Assert.True(wounded.cardData.defense <= wounded.cardData.maxDefense);

            // hero specials: Strike every turn, Firebrand 1-3 every other turn; equipment: Iron Helm's +2 health,
            // Ember Charm's 1 damage every third turn
            Special strike = Player.opponentInstance.selectedHero.heroSpecials[0];
            // Strike is taken from the opponent's hero and processed twice, 1 each time.
            Assert.Equal("Strike", strike.specialName);
            health = Player.instance.health;
            Battle.Process(strike);
            Battle.Process(strike);
            Assert.Equal(health - 2, Player.instance.health);
            Special firebrand = Player.instance.selectedHero.heroSpecials[0];
            Assert.Equal("Firebrand", firebrand.specialName);
            var firebrandHits = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                opponentHealth = Player.opponentInstance.health;
                Battle.Process(firebrand);
                firebrandHits.Add(opponentHealth - Player.opponentInstance.health);
            }
            // Of four Firebrand turns, exactly two do nothing, and the others deal 1 to 3 each.
            Assert.Equal(2, firebrandHits.Count(x => x == 0));
            Assert.All(firebrandHits.Where(x => x != 0), x => Assert.InRange(x, 1, 3));
            // The opponent's max health is the hero's plus the 2 from Iron Helm.
            Assert.Equal(Player.opponentInstance.selectedHero.maxHealth + 2, Player.opponentInstance.maxHealth);
            Special wind = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Specials/Second Wind")).GetComponent<Special>();
            wind.SetOwner(Player.instance);
            Player.instance.health = Player.instance.maxHealth - 5;
            Battle.Process(wind);
            // Second Wind heals 1 or 2 when the player is 5 below max, and nothing at full health.
            Assert.InRange(Player.instance.health - (Player.instance.maxHealth - 5), 1, 2);
            Player.instance.health = Player.instance.maxHealth;
            Battle.Process(wind);
            Assert.Equal(Player.instance.maxHealth, Player.instance.health);

            Player.instance.deck.eq1 = EquipmentManager.instance.Make("Ember Charm");
            // Building the equipment specials from the deck yields exactly one special for the
            // single Ember Charm.
            Player.instance.deck.BuildEquipmentSpecials(Player.instance);
            Special ember = Assert.Single(Player.instance.deck.equipmentSpecials);
            var emberHits = new List<int>();
            for (int i = 0; i < 6; i++)
            {
                opponentHealth = Player.opponentInstance.health;
                Battle.Process(ember);
                emberHits.Add(opponentHealth - Player.opponentInstance.health);
            }
            // Six turns give a hit on the third and the sixth only.
            Assert.Equal(new[] { 0, 0, 1, 0, 0, 1 }, emberHits);
        }
    }

    // B11: once the bot check is due, a battle opens with the question; a right answer passes, a wrong one flags the
    // player, and leaving the battle with the question unanswered flags too.
    [Fact]
    public void TheBotQuestionFlagsAWrongAnswerOrNoAnswer()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Guest();
            // A threshold of -1 leaves only the due time deciding whether the question is asked.
            BotDetector.instance.botCheckThreshold = -1;
            // nextBotCheckTime is private and is reached by reflection. Its value must be written
            // as an ObscuredFloat to match the field's type.
            var due = typeof(BotDetector).GetField("nextBotCheckTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (bool right in new[] { true, false })
            {
                due.SetValue(BotDetector.instance, (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)0f);
                Battle.StartMission("Coast Road");
                BotTest test = SignIn.Shown<BotTest>();
                Assert.True(test.gameObject.activeInHierarchy);
                // The shown text is matched against the question list to find its index, and so
                // its correct answer. Example: correct answer 2 becomes (2 + 1) % 3 = 0 when a
                // wrong answer is wanted.
                int question = Array.IndexOf(test.questions, test.questionText.text), answer = test.correctAnswers[question];
                if (!right) answer = (answer + 1) % 3;
                new Action[] { test.Answer1, test.Answer2, test.Answer3 }[answer]();
                Assert.False(test.gameObject.activeSelf);
                // botCatches adds up over the loop: 0 after the right answer, 1 after the wrong
                // one.
                Assert.Equal(right ? 0 : 1, (int)Player.instance.botCatches);
                GamePlayer.instance.ExitBattle();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission"));
            }
            Battle.StartMission("Coast Road");
            // Without the due time reset, the next battle opens with no question.
            Assert.False(SignIn.Shown<BotTest>() && SignIn.Shown<BotTest>().gameObject.activeInHierarchy);
            GamePlayer.instance.ExitBattle();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission"));
            due.SetValue(BotDetector.instance, (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)0f);
            Battle.StartMission("Coast Road");
            Assert.True(Battle.Active("Canvas/Battle/BotTest"));
            GamePlayer.instance.ExitBattle();
            // Leaving with the question unanswered counts as a second catch.
            Assert.Equal(2, (int)Player.instance.botCatches);
        }
    }

    // More card specials in a battle step: reactions to damage (Retaliate, Berserk, Regenerate), staging timers
    // (Hasten, Slow), cards brought in (Summon, DrawCard), damage over time (Poisoned), and in a whole turn the
    // answers to an attack (Block, Frenzy, Weaken).
    [Fact]
    public void MoreSpecialsActInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            GamePlayer game = Battle.Held();
            Card brawler = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            Card warden = Battle.Place(0, CardSpot.types.PLAY, "Grove Warden");
            // Retaliate and Berserk are passive, so they act when the warden is hit. Regenerate is
            // processed by hand below.
            Battle.Give<Special_Retaliate>(warden, "Retaliate", true);
            Battle.Give<Special_Berserk>(warden, "Berserk", true);
            Special_Regenerate regenerate = Battle.Give<Special_Regenerate>(warden, "Regenerate");
            Battle.Process(brawler.cardData.specials[0]);
            // Trace: the brawler's 3 take the warden from 4 to 1. Berserk raises its attack from 1
            // to 2, and Retaliate takes the brawler from 2 to 1.
            Assert.Equal(4 - 3, warden.cardData.defense);
            Assert.Equal(1 + 1, warden.cardData.attack);
            Assert.Equal(2 - 1, brawler.cardData.defense);
            regenerate.GetComponent<Special>().Process(true);
            Engine.Run(1f);
            Assert.Equal(2, warden.cardData.defense);

            Card slowBolt = Battle.Place(1, CardSpot.types.STAGING, "Spark Bolt");
            Card tyrant = Battle.Place(0, CardSpot.types.STAGING, "Sky Tyrant");
            // Hasten on the opponent's side cuts its own staging tyrant from 3 to 2. Slow, below,
            // raises the player's staged bolt from 1 to 2.
            Battle.Give<Special_Hasten>(warden, "Hasten").GetComponent<Special>().Process(true);
            Assert.Equal(3 - 1, tyrant.cardData.playTime);
            Battle.Give<Special_Slow>(warden, "Slow").GetComponent<Special>().Process(true);
            Assert.Equal(1 + 1, slowBolt.cardData.playTime);

            var summon = Battle.Give<Special_Summon>(brawler, "Summon");
            summon.possibleCards = new[] { Factory.GetCardData("Web Skitter") };
            // Side 1's turn and its attack list are set up before Summon runs, which puts the Web
            // Skitter in the second play spot, next to the brawler.
            game.playerTurn = 1;
            game.BuildAttackList();
            var draw = Battle.Give<Special_DrawCard>(brawler, "Draw");
            // With no skipped turns, two processes draw one card: the deck loses one, and staging
            // holds it plus the bolt already there.
            draw.turnSkips = 0;
            int inDeck = Player.instance.deck.playCards.Count;
            summon.GetComponent<Special>().Process(true);
            Assert.Equal("Web Skitter", CardSpots.instance.GetSpots(1, CardSpot.types.PLAY)[1].cards[0].cardData.cardName);
            draw.GetComponent<Special>().Process(true);
            draw.GetComponent<Special>().Process(true);
            Assert.Equal(inDeck - 1, Player.instance.deck.playCards.Count);
            Assert.Equal(2, CardSpots.GetFullCount(CardSpots.instance.GetSpots(1, CardSpot.types.STAGING)));

            Special poison = Battle.Give<Special_Poisoned>(warden, "Poisoned").GetComponent<Special>();
            poison.Process(true);
            poison.Process(true);
            // Two poison ticks take the warden from 2 to 0.
            Assert.Equal(0, warden.cardData.defense);

            // a whole turn of the battle: the attack meets Block, then Frenzy and Weaken answer the hit (OnAttack)
            CardSpots.instance.ClearCards();
            brawler = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            warden = Battle.Place(0, CardSpot.types.PLAY, "Grove Warden");
            Battle.Give<Special_Frenzy>(brawler, "Frenzy", true);
            Battle.Give<Special_Weaken>(brawler, "Weaken", true);
            Battle.Give<Special_Block>(warden, "Block", true);
            Battle.Step(GamePlayer.phases.SPELLCONDENSE, 1);
            Engine.Run(2f);
            // In the full turn Block takes 1 off the brawler's 3, leaving the warden at 2. Frenzy
            // then raises the brawler's attack to 4, and Weaken lowers the warden's from 1 to 0.
            Assert.Equal(4 - (3 - 1), warden.cardData.defense);
            Assert.Equal(3 + 1, brawler.cardData.attack);
            Assert.Equal(1 - 1, warden.cardData.attack);
        }
    }

    // Whole turns with killing specials (Explode when its card dies, Assassinate on a hit) and a spell stopped by an
    // enemy counterspell that is ready in staging (the spell goes back to the deck, the counterspell to the graveyard).
    [Fact]
    public void KillingSpecialsAndCounterspellsInAWholeTurn()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            Card brawler = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            Card spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            Card shade = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            Card rider = Battle.Place(0, CardSpot.types.PLAY, "Night Rider");
            Battle.Give<Special_Explode>(shade, "Explode", true);
            Battle.Give<Special_Assassinate>(spearman, "Assassinate", true);
            Battle.Step(GamePlayer.phases.SPELLCONDENSE, 1);
            Engine.Run(3f);
            // After the turn, both opposing units are gone, the rider at 0 defense, and both
            // player units have lost 1 to 3.
            Assert.Equal(0, CardSpots.GetFullCount(CardSpots.instance.GetSpots(0, CardSpot.types.PLAY)));
            Assert.Equal(0, rider.cardData.defense);
            Assert.InRange(2 - brawler.cardData.defense, 1, 3);
            Assert.InRange(3 - spearman.cardData.defense, 1, 3);

            CardSpots.instance.ClearCards();
            Card warden = Battle.Place(0, CardSpot.types.PLAY, "Grove Warden");
            Card counter = Battle.Place(0, CardSpot.types.STAGING, "Hollow Shade");
            // Play times of 0 make both the counterspell and the spell ready for ADDTOBATTLE in
            // this step.
            counter.cardData.playTime = 0;
            Battle.Give<Special_Counterspell>(counter, "Counterspell", true);
            Card spark = Battle.Place(1, CardSpot.types.STAGING, "Spark Bolt");
            spark.cardData.playTime = 0;
            int inDeck = Player.instance.deck.playCards.Count;
            Battle.Step(GamePlayer.phases.ADDTOBATTLE, 1);
            Engine.Run(2f);
            // The warden keeps its 4, since the spell was stopped. The counterspell ends last in
            // the graveyard, and the spell is back in the player's deck.
            Assert.Equal(4, warden.cardData.defense);
            Assert.Equal(0, CardSpots.GetFullCount(CardSpots.instance.GetSpots(0, CardSpot.types.STAGING)));
            Assert.Same(counter, CardSpots.instance.Get(0, CardSpot.types.GRAVEYARD, false).cards.Last());
            Assert.Equal(inDeck + 1, Player.instance.deck.playCards.Count);
        }
    }

    // Protections (MagicShield against magic, Resistance after two hits a turn, BlockHero on the general) and a debuff
    // passed on by an attack (Venom's Poisoned hurts each turn until a HealAll set to remove debuffs removes it).
    [Fact]
    public void ProtectionsAndDebuffsInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Battle.Give<Special_MagicShield>(warden, "Magic Shield", true);
            Battle.Process(Battle.Place(0, CardSpot.types.SPELL, "Spark Bolt").cardData.specials[0]);
            // Against Magic Shield, Spark takes at most 2.
            Assert.InRange(4 - warden.cardData.defense, 0, 2);

            CardSpots.instance.ClearCards();
            Card wall = Battle.Place(0, CardSpot.types.PLAY, "Grove Warden");
            Battle.Give<Special_Resistance>(wall, "Resistance", true);
            Special hit = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden").cardData.specials[0];
            for (int i = 0; i < 3; i++) Battle.Process(hit);
            // Of three hits of 1 in a turn, Resistance lets only two land (4 to 2). The turn
            // notice resets it, so the next hit lands again (2 to 1).
            Assert.Equal(4 - 2, wall.cardData.defense);
            wall.NotifySpecials("PreOpponentProcessTurn");
            Battle.Process(hit);
            Assert.Equal(4 - 3, wall.cardData.defense);

            CardSpots.instance.ClearCards();
            // BlockHero is made with Make and attached to the hero's specials rather than a card.
            // It takes 1 off the brawler's 3, and it is removed again afterwards.
            Special block = Battle.Make<Special_BlockHero>("Shield Wall", true).GetComponent<Special>();
            block.SetOwner(Player.instance);
            Player.instance.selectedHero.heroSpecials.Add(block);
            Engine.Run(0.5f);
            int health = Player.instance.health;
            Battle.Process(Battle.Place(0, CardSpot.types.PLAY, "Tusk Brawler").cardData.specials[0]);
            Assert.Equal(health - (3 - 1), Player.instance.health);
            Player.instance.selectedHero.heroSpecials.Remove(block);

            CardSpots.instance.ClearCards();
            Card bulwark = Battle.Place(0, CardSpot.types.PLAY, "Coral Bulwark");
            Card biter = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            Special poisoned = Battle.Make<Special_Poisoned>("Poisoned").GetComponent<Special>();
            poisoned.debuff = true;
            // Venom passes a copy of this Poisoned special, marked as a debuff, to the unit it
            // hits during the turn.
            Battle.Give<Special_Venom>(biter, "Venom", true).targetDebuffPrefab = poisoned;
            Battle.Step(GamePlayer.phases.SPELLCONDENSE, 1);
            Assert.True(bulwark.HasSpecial("Poisoned"));
            int defense = bulwark.cardData.defense;
            bulwark.cardData.specials.First(x => x.specialName == "Poisoned").Process(true);
            Assert.Equal(defense - 1, bulwark.cardData.defense);
            Special_HealAll rain = Battle.Give<Special_HealAll>(bulwark, "Healing Rain");
            Special healAll = rain.GetComponent<Special>();
            // Healing Rain is aimed at its own side, which here is the bulwark's.
            healAll.targetGroup = Special.targetGroups.FRIENDLY;
            Battle.Process(healAll);
            Assert.True(bulwark.HasSpecial("Poisoned"));
            // The first heal restores 1 or 2 but leaves the poison on. Once removeDebuffs is set,
            // the next heal strips it.
            Assert.InRange(bulwark.cardData.defense - (defense - 1), 1, 2);
            rain.removeDebuffs = true;
            Battle.Process(healAll);
            Assert.False(bulwark.HasSpecial("Poisoned"));
        }
    }
}

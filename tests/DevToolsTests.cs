/*
 * Exercises developer-only tools through the same paths a player or a typed command reaches them.
 * Click presses a uGUI Button found by its hierarchy path. OpenDevMenu sends Escape through the
 * session, presses DevMenu in the options menu and returns the dev dialog. Three cases set the
 * static flag @global.testBuild and clear it in finally so later tests run as a normal build; the
 * weather and solver case does not set it.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The developer tools a user can reach: the dev menu of a test build, and the tools on its dialog or typed calls.
public class DevToolsTests
{
    /// <summary>
    /// GameObject.Find takes a hierarchy path and finds only active objects, so the button must be
    /// showing; invoking onClick runs its listeners as a press would.
    /// </summary>
    static void Click(string path) { GameObject.Find(path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }

    static DevOptions OpenDevMenu(Session session)
    {
        // Escape opens the options menu whose DevMenu button is clicked; one second of engine time
        // lets the dev dialog appear.
        session.Execute("key Escape");
        Click("Canvas/OptionsMenu(Clone)/DevMenu");
        Engine.Run(1f);
        return SignIn.Shown<DevOptions>();
    }

    [Fact]
    public void TheDevMenuOfATestBuildGivesEverythingAndCountsEachCheat()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            try
            {
                SignIn.NewPlayer("dina");
                // Before testBuild is set, the options menu keeps its DevMenu entry hidden.
                Assert.False(SignIn.Options().transform.Find("DevMenu").gameObject.activeSelf);
                @global.testBuild = true;
                // The dev menu is opened from the mission scene so UnlockMissions has mission pins
                // to act on.
                BottomMenu.instance.LoadLevel("mission");
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission" && MissionSceneManager.instance));
                Engine.Run(2f);
                DevOptions dev = OpenDevMenu(session);

                dev.UnlockMissions();
                Assert.All(UnityEngine.Object.FindObjectsOfType<MissionPin>(), pin => Assert.False(pin.locked));
                // These values are read before the cheats run so the gains can be checked:
                // MakeRich adds 10000 gold and 1000 gems, and LevelHero adds one level.
                int gold = Player.instance.gold, gems = Player.instance.gems, level = Player.instance.selectedHero.level;
                dev.MakeRich();
                Assert.Equal(gold + 10000, (int)Player.instance.gold);
                Assert.Equal(gems + 1000, (int)Player.instance.gems);
                dev.GiveAllCards();
                Assert.All(Factory.instance.cardDatas, c => Assert.True(Player.instance.collection.GetCardCount(c.cardName) >= 10));
                dev.GiveTreasures();
                dev.GiveEquipment();
                Assert.All(EquipmentManager.instance.playerEquipment.Values, n => Assert.Equal(2, (int)n));
                dev.LevelHero();
                Assert.Equal(level + 1, Player.instance.selectedHero.level);
                dev.UnlockHeroes();
                Assert.All(HeroManager.instance.heroList.Where(h => h.playerHero), h => Assert.True(h.unlocked));
                dev.GiveChests();
                Assert.All(Player.instance.currentChests.Take(Player.instance.chestSpotsUnlocked), c => Assert.NotNull(c));
                dev.ResetMissions();
                dev.ClearItemPurchases();
                // After these ten calls cheatCatches reads 8, and ResetGame adds one more; after
                // ResetGame no TexQuality preference is left.
                Assert.Equal(8, (int)Player.instance.cheatCatches);
                dev.ResetGame();
                Assert.Equal(9, (int)Player.instance.cheatCatches);
                Assert.False(PlayerPrefs.HasKey("TexQuality"));

                // Quitting writes the save to the server, whose stored copy carries the count of
                // 9.
                dev.QuitGame();
                Assert.True(SignIn.Until(() => Engine.QuitRequested));
                Assert.Equal(9, (int)session.Server.state.Accounts["dina"].Save["cheatCatches"]);
            }
            finally { @global.testBuild = false; }
        }
    }

    [Fact]
    public void PackTesterBotCheckCardMakerAndWipeRunFromTheDevDialog()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            try
            {
                @global.testBuild = true;
                SignIn.Start();
                LoginManager.instance.GuestButtonClicked();
                SignIn.CreateGeneral(0);
                DevOptions dev = OpenDevMenu(session);
                string dialog = "Canvas/DevOptions(Clone)/";

                // 1000 standard packs of 5 cards, counted per card; the pack's seed moves on.
                int seed = Player.instance.nextPackSeed[0];
                // The pack tester prints its tallies to the console, so Console.Out is swapped for
                // a StringWriter for one engine step and restored in finally even if the step
                // throws.
                TextWriter console = Console.Out;
                var output = new StringWriter();
                Console.SetOut(output);
                try { session.Execute("call " + dialog + "PackTester.SetActive true"); Engine.Step(); }
                finally { Console.SetOut(console); }
                // Only "name = count" lines whose name is a known card are summed; 1000 packs of 5
                // cards give 5000, and the pack seed must differ afterwards.
                int[] counts = output.ToString().Split('\n').Select(l => l.Split(" = "))
                    .Where(p => p.Length == 2 && Factory.instance.cardDatas.Any(c => c.cardName == p[0])).Select(p => int.Parse(p[1])).ToArray();
                Assert.Equal(5000, counts.Sum());
                Assert.NotEqual(seed, (int)Player.instance.nextPackSeed[0]);

                // Six clicks at one place pass, the seventh in a row flags a bot; a move starts the count again.
                for (int i = 0; i < 6; i++) Click(dialog + "BotCheck");
                Assert.Equal(0, (int)Player.instance.botCatches);
                // Moving the mouse restarts the count: the click at the new place counts as the
                // first, five more make six, and only the next click raises botCatches from 0 to
                // 1.
                Input.mousePosition = new Vector3(10, 20, 0);
                Click(dialog + "BotCheck");
                for (int i = 0; i < 5; i++) Click(dialog + "BotCheck");
                Assert.Equal(0, (int)Player.instance.botCatches);
                Click(dialog + "BotCheck");
                Assert.Equal(1, (int)Player.instance.botCatches);

                // The card maker loads the card prefabs, previews one and renames it.
                session.Execute("call CardMaker.LoadObjects");
                // The maker is looked up among all engine objects; its name list holds one entry
                // per loaded card data.
                CardMaker maker = Engine.AllObjects().Select(g => g.GetComponent<CardMaker>()).First(m => m != null);
                Assert.Equal(Factory.instance.cardDatas.Count, maker.cardNames.Length);
                // Loading index 3 previews that card, whose data and name text carry the fourth
                // name; renaming the data and calling UpdateCardName renames the prefab.
                maker.selectedCardIndex = 3;
                maker.LoadCard();
                Assert.Equal(maker.cardNames[3], maker.card.cardData.displayName);
                Assert.Equal(maker.card.cardData.displayName, maker.card.cardConfigurator.cardNameText.text);
                maker.card.cardData.cardName = "Renamed Card";
                maker.UpdateCardName();
                Assert.Equal("Renamed Card", maker.GetPrefab().name);

                // The daily bonus's test hook grants the next day.
                int day = Player.instance.dailyBonusDays;
                session.Execute("call DailyBonusManager.TestNext");
                Assert.Equal(day + 1, (int)Player.instance.dailyBonusDays);

                // After WipePrefs, no TexQuality preference is left.
                Click(dialog + "WipePrefs");
                Assert.False(PlayerPrefs.HasKey("TexQuality"));
            }
            finally { @global.testBuild = false; }
        }
    }

    [Fact]
    public void AtTheStartTheTestKongLoginAndLoadAssetsSignInAndLoad()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            try
            {
                @global.testBuild = true;
                SignIn.Start();
                OpenDevMenu(session);
                // LoadAssets fills the card and hero lists; the test waits until both are
                // non-empty, then closes the dev dialog.
                Click("Canvas/DevOptions(Clone)/LoadAssets");
                Assert.True(SignIn.Until(() => Factory.instance.cardDatas.Count > 0 && HeroManager.instance.heroList.Count > 0));
                SignIn.Shown<DevOptions>().CloseMenu();
                Engine.Run(1f);

                // TestKongLogin signs in as "kong:test", after which that account exists on the
                // session's server and the general screen is shown.
                SplashSceneManager.instance.TestKongLogin();
                Assert.True(SignIn.GeneralShown());
                Assert.Equal("kong:test", ServerManager.instance.player_name);
                Assert.True(session.Server.state.Accounts.ContainsKey("kong:test"));
            }
            finally { @global.testBuild = false; }
        }
    }

    [Fact]
    public void TheMapWeatherCyclesAndTheSolverPlaysTheDecksAndWritesTheirElo()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            SignIn.Start();
            LoginManager.instance.GuestButtonClicked();
            SignIn.CreateGeneral(0);
            BottomMenu.instance.LoadLevel("mission");
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "mission" && MissionSceneManager.instance));
            Engine.Run(2f);

            WeatherMaker weather = UnityEngine.Object.FindObjectsOfType<WeatherMaker>().First();
            // Two NextWeather calls on the scene's weather maker reach Light Rain, activating
            // weather group 2 and deactivating group 0.
            weather.NextWeather();
            weather.NextWeather();
            Assert.Equal("Current Weather: Light Rain", weather.weatherText.text);
            Assert.True(weather.weatherGroups[2].activeSelf && !weather.weatherGroups[0].activeSelf);
            MissionWeather mapWeather = UnityEngine.Object.FindObjectsOfType<MissionWeather>().First();
            // The map weather goes from RAINING to STORMING, which shows the dark background, and
            // then to CLEAR.
            mapWeather.SelectWeather(MissionWeather.weatherTypes.RAINING);
            mapWeather.NextWeather();
            Assert.Equal(MissionWeather.weatherTypes.STORMING, mapWeather.weatherType);
            Assert.True(mapWeather.darkBackground.activeSelf);
            mapWeather.NextWeather();
            Assert.Equal(MissionWeather.weatherTypes.CLEAR, mapWeather.weatherType);

            // A battle won by the dev hook, then the solver takes over the battle scene.
            CameraController.instance.selectedPin = GameObject.Find("MissionMap/Pins/Coast Road").GetComponent<MissionPin>();
            // The Coast Road pin is selected directly, and ShowMission is started with a delay of
            // 0 to open its detail.
            MissionSceneManager.instance.MissionPinSelected();
            MissionSceneManager.instance.StartCoroutine("ShowMission", 0f);
            Engine.Run(1f);
            MissionDetail.instance.StartMission();
            MissionSceneManager.instance.StartMission();
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
            Engine.Run(1f);
            // IWin declares the player the winner; three seconds of engine time pass before the
            // solver starts.
            GamePlayer.instance.IWin();
            Engine.Run(3f);

            // A fixed seed: the solver's pairs and battles do not depend on the tests run before.
            UnityEngine.Random.seed = 1;
            // Activating AutoBattler starts the solver, which has one mission per asset under
            // Resources/Decks and puts GamePlayer into solver mode.
            session.Execute("call Canvas/Battle/AutoBattler.SetActive true");
            int[] before = AutoBattler.instance.missions.Select(m => (int)m.eloScore).ToArray();
            Assert.Equal(Resources.LoadAll("Decks").Length, before.Length);
            Assert.True(GamePlayer.instance.solverMode);
            // The wait runs with a limit of 600 until any mission's Elo differs from the snapshot,
            // and it hides the help panel whenever that panel shows.
            Assert.True(SignIn.Until(() =>
            {
                if (TriggeredHelp.instance.helpPanel.activeSelf) TriggeredHelp.instance.HideHelp();
                return !AutoBattler.instance.missions.Select(m => (int)m.eloScore).SequenceEqual(before);
            }, 600f));
        }
    }
}

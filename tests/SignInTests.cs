/*
 * Drives the game's sign-in flow through simulated frames, pressing its buttons and filling its
 * fields as a player would, then checks the messages shown and the accounts the in-process game
 * server holds. Each test opens a Session. Tests that span several starts nest their sessions
 * inside a Files instance, so the prefs and server data files carry over between starts and are
 * removed at the end. SignIn holds the shared steps: Start must come first, because login and
 * registration controls are used only after the splash and bundle download are done. NewPlayer
 * chains Start, Register, LogIn and CreateGeneral. Assertions go through singletons such as
 * LoginManager.instance, which a scene reload replaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Temp prefs (two devices) and server data files, deleted at the end, with the host's platform users cleared.
sealed class Files : IDisposable
{
    /// <summary>
    /// Path.GetTempFileName creates each file on disk, empty. The constructor deletes them at once,
    /// so a first session finds no prefs and no server data, as on a fresh install.
    /// </summary>
    public readonly string Prefs = Path.GetTempFileName(), Prefs2 = Path.GetTempFileName(), Data = Path.GetTempFileName();

    /// <summary>
    /// Running Dispose here also clears the static platform user fields that an earlier test may
    /// have left set, so each test starts with nobody signed in.
    /// </summary>
    public Files() { Dispose(); }

    public void Dispose()
    {
        // File.Delete does not throw for a missing file, so this works whether or not a session
        // ever wrote the ".tmp" companion of the data file.
        foreach (string f in new[] { Prefs, Prefs2, Data, Data + ".tmp" }) File.Delete(f);
        Kongregate.isConnected = Kongregate.isGuest = false;
        Kongregate.userId = "0";
        Kongregate.username = Kongregate.authToken = "";
        Kongregate.items = new string[0];
        // The assignments chain right to left: token becomes "" and then the Address setter runs.
        // That setter writes the address into the native library's page_url export, so this line
        // loads libwebpage.so if nothing has loaded it yet.
        WebPage.Address = WebPage.token = "";
        GooglePlayGames.PlayGamesPlatform.userId = GooglePlayGames.PlayGamesPlatform.userName = null;
        WebAutoLogin._webToken = string.Empty;
    }
}

// The sign-in steps the tests repeat, done as a player does them.
static class SignIn
{
    // Runs frames (simulated time) until done, at most the given game seconds.
    public static bool Until(Func<bool> done, float seconds = 30f)
    {
        // The loop stops on the first of three exits: the condition holds, the simulated clock
        // passes the deadline, or the game has asked to quit. Each Engine.Step advances
        // realtimeSinceStartup. For example, with the default of 30 seconds, a condition that
        // never holds returns false once about 30 game seconds have run.
        for (float end = Time.realtimeSinceStartup + seconds; !done() && Time.realtimeSinceStartup < end && !Engine.QuitRequested; ) Engine.Step();
        return done();
    }

    /// <summary>
    /// Returns null when no such object exists, which callers poll for inside Until. When several
    /// exist, the last one found is taken.
    /// </summary>
    public static T Shown<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

    // From the start to the sign-in: the quality popup on a first start, then the bundle download.
    public static void Start()
    {
        // The four seconds let the splash reach the point where the quality popup would show. The
        // popup is skipped when inactive, as on later starts with the same prefs file.
        Engine.Run(4f);
        if (SplashSceneManager.instance.GraphicsQualityPopup.gameObject.activeSelf) SplashSceneManager.instance.SelectHighQuality();
        // Waits for both the loader to finish and its UI to hide, so the login panel is ready for
        // the steps that follow.
        Assert.True(Until(() => BundleLoader.instance.finished && !SplashSceneManager.instance.bundleUI.gameObject.activeSelf));
    }

    public static void Register(string name, string password, string email)
    {
        // Clearing the message first keeps the StartsWith check below from matching text left by
        // an earlier step.
        LoginManager.instance.loginMessage.text = "";
        LoginManager.instance.RegisterButtonClicked();
        RegistrationDialog d = RegistrationDialog.instance;
        d.userName.text = name;
        // Password and confirmation are set to the same value, and likewise the two email fields,
        // so the mismatch checks exercised in the refusal test never trigger here.
        d.password.text = d.passConfirm.text = password;
        d.email.text = d.emailConfirm.text = email;
        d.RegisterButton();
        // The dialog's error text is passed as the failure message, so a refused registration
        // reports why it failed.
        Assert.True(Until(() => LoginManager.instance.loginMessage.text.StartsWith("Registration complete")), d.errorMessage.text);
    }

    /// <summary>
    /// Does not wait for an answer. Callers poll for the outcome through GeneralShown, AtHome or
    /// the login message.
    /// </summary>
    public static void LogIn(string name, string password)
    {
        LoginManager.instance.nameField.text = name;
        LoginManager.instance.passField.text = password;
        LoginManager.instance.LoginButtonClicked();
    }

    public static bool GeneralShown()
    {
        // The result is captured before the extra half second runs. The pause lets the dialog
        // finish opening before the caller uses it.
        bool shown = Until(() => LoginManager.instance.makeGeneral.gameObject.activeInHierarchy);
        Engine.Run(0.5f);
        return shown;
    }

    public static bool AtHome()
    {
        // Waits for the active scene to become "home". The extra second that follows lets it
        // settle before the caller looks for menus or popups.
        bool home = Until(() => SceneManager.GetActiveScene().name == "home");
        Engine.Run(1f);
        return home;
    }

    public static void CreateGeneral(int hero)
    {
        // Asserts that the general dialog appears, so this works only for an account that has no
        // general yet.
        Assert.True(GeneralShown());
        CreateGeneral general = LoginManager.instance.makeGeneral.GetComponent<CreateGeneral>();
        // Going by the assertions in these tests, index 0 yields Grull and index 1 yields Maren.
        general.SelectHero(hero);
        general.OkButton();
        Assert.True(AtHome());
    }

    // A new player: registers, logs in, creates the general and reaches home.
    public static void NewPlayer(string name, int hero = 0)
    {
        Start();
        Register(name, name + "pw1", name + "@example.com");
        LogIn(name, name + "pw1");
        CreateGeneral(hero);
    }

    public static OptionsMenu Options()
    {
        // Takes the first BottomMenu found, so this helper needs a scene that has one, such as
        // home.
        UnityEngine.Object.FindObjectsOfType<BottomMenu>().First().ShowOptions();
        Engine.Run(0.5f);
        return Shown<OptionsMenu>();
    }
}

public class SignInTests
{
    [Fact]
    public void ARegisteredAccountLogsInAndIsOfferedAGeneral()
    {
        // A fresh Session with no files passed, so no remembered login or quality choice exists.
        using (var s = new Session())
        {
            SignIn.Start();
            SignIn.Register("alice", "secret1", "alice@example.com");
            // Reading the email from the server's state before logging in shows that the
            // registration reached the server.
            Assert.Equal("alice@example.com", s.Server.state.Accounts["alice"].Email);
            SignIn.LogIn("alice", "secret1");
            Assert.True(SignIn.GeneralShown());
            Assert.Equal("alice", ServerManager.instance.player_name);
            Assert.True(ServerManager.instance.playerLoggedIn);
        }
    }

    [Fact]
    public void RegistrationRefusesAShortPasswordAMismatchABadWordAndATakenName()
    {
        using (var s = new Session())
        {
            SignIn.Start();
            SignIn.Register("alice", "secret1", "alice@example.com");
            // Reopens the dialog after alice's successful registration. Every attempt below reuses
            // this one instance through the lambda.
            LoginManager.instance.RegisterButtonClicked();
            RegistrationDialog d = RegistrationDialog.instance;
            Func<string, string, string, string> register = (name, password, confirm) =>
            {
                d.userName.text = name;
                d.password.text = password;
                d.passConfirm.text = confirm;
                d.email.text = d.emailConfirm.text = "bob@example.com";
                d.RegisterButton();
                // Half a second gives any server round trip time to update the error text before
                // it is read.
                Engine.Run(0.5f);
                return d.errorMessage.text;
            };
            // Each attempt breaks exactly one rule: a 3-character password, unequal passwords, a
            // name containing a refused word, and a name already registered.
            Assert.Equal("Passwords must be 6 characters long.", register("bob", "abc", "abc"));
            Assert.Equal("Entered passwords do not match.", register("bob", "secret1", "secret2"));
            Assert.Equal("Your username cannot contain the word 'scum'!", register("scumlord", "secret1", "secret1"));
            Assert.Equal("Name already taken", register("alice", "secret1", "secret1"));
            // Only alice's account exists, so none of the four refused attempts stored anything.
            Assert.Single(s.Server.state.Accounts);
        }
    }

    [Fact]
    public void LoggingInWithoutANameOrWithAWrongPasswordShowsTheMessageInRed()
    {
        using (new Session())
        {
            SignIn.Start();
            SignIn.Register("alice", "secret1", "alice@example.com");
            // A single space counts as no name. The red message is asserted with no frames run, so
            // this check is answered at once on the client.
            SignIn.LogIn(" ", "secret1");
            Assert.Equal("<color=red>Please enter your username.</color>", LoginManager.instance.loginMessage.text);
            SignIn.LogIn("alice", "wrong-password");
            // A wrong password needs the server's answer, hence the second of frames before
            // checking.
            Engine.Run(1f);
            Assert.Equal("<color=red>Invalid user name or password</color>", LoginManager.instance.loginMessage.text);
            // After a failed login, the lost-password button is offered and the panel accepts
            // input again.
            Assert.True(LoginManager.instance.lostPasswordButton.activeSelf);
            Assert.True(LoginManager.instance.loginPanel.interactable);
        }
    }

    [Fact]
    public void TheRememberedPasswordIsFilledInAtTheNextStartUntilTheToggleIsTurnedOff()
    {
        // All three sessions share one prefs file and one data file, acting as three starts on the
        // same device.
        using (var f = new Files())
        {
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                SignIn.Register("alice", "secret1", "alice@example.com");
                SignIn.LogIn("alice", "secret1");
                Assert.True(SignIn.GeneralShown());
            }
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                Assert.Equal("alice", LoginManager.instance.nameField.text);
                Assert.Equal("secret1", LoginManager.instance.passField.text);
                // Turning the toggle off and then logging in stores that choice. The third start
                // shows the toggle off and the password field empty.
                LoginManager.instance.rememberPassButton.Toggle();
                LoginManager.instance.LoginButtonClicked();
                Assert.True(SignIn.GeneralShown());
            }
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                Assert.False(LoginManager.instance.rememberPassButton.currentState);
                Assert.Equal("", LoginManager.instance.passField.text);
            }
        }
    }

    [Fact]
    public void ALostPasswordIsResetWithTheMailedCodeAndAnUnknownEmailIsRefused()
    {
        using (var s = new Session())
        {
            SignIn.Start();
            SignIn.Register("alice", "secret1", "alice@example.com");
            SignIn.LogIn("alice", "forgotten");
            // The lost-password button appears only after the server rejects the wrong password,
            // so the test polls for it.
            Assert.True(SignIn.Until(() => LoginManager.instance.lostPasswordButton.activeSelf));
            LoginManager.instance.LostPasswordButton();
            LostPasswordDialog d = LostPasswordDialog.instance;
            // One two-field dialog serves every step: the email, then the code, then the new
            // password with its confirmation. The second field matters only in the last step.
            Action<string, string> ok = (text, text2) =>
            {
                d.input.text = text;
                d.input2.text = text2;
                d.OkButton();
                Engine.Run(0.5f);
            };
            ok("nobody@example.com", "");
            Assert.Equal("Player not found. Please re-enter your email address.", d.errorText.text);
            ok("alice@example.com", "");
            Assert.Equal("Check your email for a recovery code and enter it below.", d.message.text);
            ok("wrong", "");
            Assert.Equal("Incorrect code. Please try again.", d.errorText.text);
            // The recovery code is read straight from the server's account, in place of the mailed
            // one.
            ok(s.Server.state.Accounts["alice"].RecoveryCode, "");
            Assert.Equal("Code verified!\nPlease enter a new password.", d.message.text);
            ok("newpass9", "newpass9");
            Assert.Equal("Password changed! Please login again.", LoginManager.instance.loginMessage.text);
            // The new password is filled into the login field, so pressing login right away signs
            // in without retyping.
            Assert.Equal("newpass9", LoginManager.instance.passField.text);
            LoginManager.instance.LoginButtonClicked();
            Assert.True(SignIn.GeneralShown());
        }
    }

    [Fact]
    public void ANewPlayerCreatesAGeneralGetsTheStartingArmyAndReachesHome()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice", hero: 0);
            Player p = Player.instance;
            Assert.Equal("Grull", p.selectedHero.heroName);
            Assert.All(p.heroSlots, h => Assert.Equal("Grull", h.heroName));
            // These are the starting values. The server's copy of the save also shows 1000 gold,
            // proving the new player's save was uploaded.
            Assert.Equal(17, p.collection.cardCount);
            Assert.Equal(12, p.deck.cards.Count);
            Assert.Equal(1000, p.gold);
            Assert.Equal(50, p.gems);
            Assert.Equal("alice", p.displayName);
            GameServer.Account account = s.Server.state.Accounts["alice"];
            Assert.Equal("alice", account.Alias);
            Assert.Equal(1000, (int)account.Save["gold"]);
        }
    }

    [Fact]
    public void AnAccountWithoutAnAliasChoosesOneAndOneInUseIsRefused()
    {
        using (var f = new Files())
        {
            using (var s = new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                // A Kongregate player already goes by "bobcat", so the new player's name can't be its alias.
                s.Server.state.Accounts["kong:77"] = new GameServer.Account { Name = "kong:77", Alias = "bobcat" };
                // The existing account already uses "bobcat" as its alias, so registering the name
                // "bobcat" leaves that account with an empty alias.
                SignIn.NewPlayer("bobcat");
                Assert.Equal("", s.Server.state.Accounts["bobcat"].Alias);
            }
            using (var s = new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                // No LogIn call is made here. The second start relies on the name and password
                // remembered in the prefs from the first session.
                LoginManager.instance.LoginButtonClicked();
                // A Unity object converts to false when it is null or destroyed, so the check is
                // safe before the dialog exists.
                Assert.True(SignIn.Until(() => AliasDialog.instance && AliasDialog.instance.gameObject.activeInHierarchy));
                AliasDialog d = AliasDialog.instance;
                d.aliasInput.text = "bob";
                d.OkButton();
                // The length rule is answered with no frames run. The taken-alias check below
                // needs half a second for the server, and "Bobcat Prime" passes both rules.
                Assert.Equal("Aliases must be at least 6 characters.", d.errorText.text);
                d.aliasInput.text = "bobcat";
                d.OkButton();
                Engine.Run(0.5f);
                Assert.Equal("This name is already being used, please choose another.", d.errorText.text);
                d.aliasInput.text = "Bobcat Prime";
                d.OkButton();
                Assert.True(SignIn.AtHome());
                Assert.Equal("Bobcat Prime", Player.instance.displayName);
                Assert.Equal("Bobcat Prime", s.Server.state.Accounts["bobcat"].Alias);
            }
        }
    }

    [Fact]
    public void SaveAndQuitKeepsGoldGemsCollectionDecksAndHeroesForTheNextStart()
    {
        using (var f = new Files())
        {
            string[] deck;
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.NewPlayer("alice", hero: 1);
                Player.instance.SetGold(1234);
                Player.instance.SetGems(77);
                // Adds 2 copies to the 17 starting cards. The next start expects 19.
                Player.instance.collection.Add("Spark Bolt", 2, false);
                // The deck's card names are captured before quitting, to compare with the deck
                // loaded at the next start.
                deck = Player.instance.deck.cards.Select(c => c.cardName).ToArray();
                OptionsMenu menu = SignIn.Options();
                menu.QuitGame();
                menu.QuitGame();
                // Until ends as soon as QuitRequested is set, and then returns true.
                Assert.True(SignIn.Until(() => Engine.QuitRequested));
            }
            // stored as by an old client (1.50): each later patch runs at the next start, 1.98's clears the bot catches
            Arena.Edit(f.Data, d => { d["Accounts"]["alice"]["Save"]["version"] = "1.50"; d["Accounts"]["alice"]["Save"]["botCatches"] = 3; });
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                LoginManager.instance.LoginButtonClicked();
                Assert.True(SignIn.AtHome());
                Player p = Player.instance;
                // The data file was edited to hold 3 bot catches, so 0 here shows that the later
                // patch ran at sign-in.
                Assert.Equal(0, (int)p.botCatches);
                Assert.Equal(1234, p.gold);
                Assert.Equal(77, p.gems);
                Assert.Equal(19, p.collection.cardCount);
                Assert.Equal(deck, p.deck.cards.Select(c => c.cardName).ToArray());
                // Hero 1 was chosen at creation, so Maren is the only unlocked hero and fills
                // every slot.
                Assert.Equal(new[] { "Maren" }, HeroManager.instance.GetUnlockedHeroes().Select(h => h.heroName).ToArray());
                Assert.All(p.heroSlots, h => Assert.Equal("Maren", h.heroName));
            }
        }
    }

    // The connection drops once the session is open, while the content loads: the player's save doesn't arrive.
    static ConfirmationDialog LoadFails()
    {
        SignIn.Start();
        LoginManager.instance.LoginButtonClicked();
        Assert.True(SignIn.Until(() => LoginManager.instance.loadingPanel.gameObject.activeSelf));
        string url = ServerManager.instance.serverURL;
        // Pointing the server URL at an unreachable local address makes the next request fail with
        // "Cannot connect". The URL is restored once the dialog shows, so later steps reach the
        // server again.
        ServerManager.instance.serverURL = "http://127.0.0.1:1/";
        Assert.True(SignIn.Until(() => SignIn.Shown<ConfirmationDialog>() != null));
        ServerManager.instance.serverURL = url;
        ConfirmationDialog c = SignIn.Shown<ConfirmationDialog>();
        Assert.Equal("Player load failed", c.headerText.text);
        Assert.StartsWith("Unable to retrieve player data: Cannot connect", c.bodyText.text);
        return c;
    }

    [Fact]
    public void AFailedPlayerLoadOffersSupportOrANewGame()
    {
        using (var f = new Files())
        {
            // The first session only creates alice, so the later starts have a remembered login
            // and a stored save.
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data)) SignIn.NewPlayer("alice");
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                // Declining the load-failure dialog leads to the "Need help" prompt. Accepting
                // that prompt reloads the splash, which the wait below detects through a new
                // LoginManager instance.
                LoadFails().ConfirmNo();
                Assert.Equal("Need help", SignIn.Shown<ConfirmationDialog>().headerText.text);
                LoginManager splash = LoginManager.instance;
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Assert.True(SignIn.Until(() => LoginManager.instance != splash && SplashSceneManager.instance.LoginPanel.activeInHierarchy));
            }
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                // Accepting the load-failure dialog leads to "New Game?", and accepting that
                // starts over at general creation with an empty collection.
                LoadFails().ConfirmYes();
                Assert.Equal("New Game?", SignIn.Shown<ConfirmationDialog>().headerText.text);
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Assert.True(SignIn.GeneralShown());
                Assert.Equal(0, Player.instance.collection.cardCount);
            }
        }
    }

    [Fact]
    public void ADisabledAccountAndAnOutdatedClientGetTheirNoticesAtSignIn()
    {
        using (var s = new Session())
        {
            SignIn.Start();
            SignIn.Register("alice", "secret1", "alice@example.com");
            // The ban is set directly in the server state, between registration and login.
            s.Server.state.Accounts["alice"].Banned = true;
            SignIn.LogIn("alice", "secret1");
            Assert.True(SignIn.Until(() => SignIn.Shown<PopupDialog>() != null));
            Assert.StartsWith("This account has been disabled by the administrators.", SignIn.Shown<PopupDialog>().bodyText.text);
            Assert.Equal("<color=red>Account disabled</color>", LoginManager.instance.loginMessage.text);

            s.Server.state.Accounts["alice"].Banned = false;
            // A minimum version the client does not meet makes sign-in end at the update prompt.
            s.Server.state.Config.MinVersion = "99";
            LoginManager.instance.LoginButtonClicked();
            Assert.True(SignIn.Until(() => SignIn.Shown<NavigationPrompt>() != null));
            Assert.Equal("Update needed!", SignIn.Shown<NavigationPrompt>().headerText.text);
            Assert.Equal("downloadClient", SignIn.Shown<NavigationPrompt>().navigateTo);
            Engine.Run(2f);
            // Two seconds later, the loading panel is still hidden, so sign-in did not carry on
            // past the prompt.
            Assert.False(LoginManager.instance.loadingPanel.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AnArenaBattleLeftUnfinishedCostsItsPenaltyAtTheNextSignIn()
    {
        using (var f = new Files())
        {
            int lossElo;
            using (var s = new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.NewPlayer("alice");
                Player.instance.eloScore = 1000;
                Player.instance.eloBest = 1000;
                // The 1000 rating is saved at once, so the server holds it as the baseline before
                // the battle.
                PlayerSaveManager.instance.SaveImmediately(true);
                QuickbattleManager.instance.missionType = GamePlayer.gameModes.ARENA;
                SceneManager.LoadScene("battle");
                // Loading the battle scene in arena mode makes the server record a Battle entry
                // holding lossElo. The session then closes with the battle unfinished.
                Assert.True(SignIn.Until(() => s.Server.state.Accounts["alice"].Battle != null));
                lossElo = (int)s.Server.state.Accounts["alice"].Battle["lossElo"];
            }
            // The penalty is negative, and the next sign-in applies it: 1000 + lossElo, after
            // which the Battle entry is cleared.
            Assert.True(lossElo < 0);
            using (var s = new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.Start();
                LoginManager.instance.LoginButtonClicked();
                Assert.True(SignIn.AtHome());
                Assert.StartsWith("You were disconnected from an arena match and lost the battle.", SignIn.Shown<PopupDialog>().bodyText.text);
                Assert.Equal(1000 + lossElo, (int)Player.instance.eloScore);
                Assert.Null(s.Server.state.Accounts["alice"].Battle);
            }
        }
    }

    [Fact]
    public void ALinkCodeFromOneAccountEnteredOnAnotherMovesThePlayerOver()
    {
        using (var f = new Files())
        {
            string code;
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.NewPlayer("alice", hero: 1);
                SignIn.Options().ShowLinkAccounts();
                Engine.Run(0.5f);
                LinkAccountDialog.instance.GetLinkCodeButton();
                Engine.Run(0.5f);
                // Group 1 captures the word-character code between the yellow color tag and the
                // next tag.
                code = Regex.Match(SignIn.Shown<PopupDialog>().bodyText.text, "link code is: <color=yellow>(\\w+)<").Groups[1].Value;
            }
            // Prefs2 acts as a second device against the same server data, so dave is a separate
            // account on the same server.
            using (new Session(prefsFile: f.Prefs2, dataFile: f.Data))
            {
                SignIn.NewPlayer("dave", hero: 0);
                SignIn.Options().ShowLinkAccounts();
                Engine.Run(0.5f);
                LinkAccountDialog.instance.EnterLinkCodeButton();
                LinkEnterCodeDialog d = LinkEnterCodeDialog.instance;
                d.input.text = "12345";
                d.LinkButton();
                // "12345" has 5 digits, so the code is refused on its length before any link is
                // attempted.
                Assert.Equal("Please enter a 12 digit code", d.errorText.text);
                d.input.text = code;
                d.LinkButton();
                SignIn.Shown<ConfirmationDialog>().ConfirmYes();
                Assert.True(SignIn.Until(() => SignIn.Shown<NavigationPrompt>() != null));
                Assert.Equal("Link Completed", SignIn.Shown<NavigationPrompt>().headerText.text);
                SignIn.Shown<NavigationPrompt>().YesButton();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "splash" && SplashSceneManager.instance.LoginPanel.activeInHierarchy));
                // Dave's remembered credentials now sign in to alice's player: her name and hero
                // come back, while the saved username pref stays "dave".
                LoginManager.instance.LoginButtonClicked();
                Assert.True(SignIn.AtHome());
                Assert.Equal("alice", Player.instance.playerName);
                Assert.Equal("Maren", Player.instance.selectedHero.heroName);
                Assert.Equal("dave", PlayerPrefs.GetString("SAVED_username"));
            }
        }
    }
}

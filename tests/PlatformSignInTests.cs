/*
 * Walks sign-in through the splash scene on each platform path: a Kongregate page with a known
 * user or with a guest who registers, Google Play on Android and its manual fallback, a token the
 * web page answers, and a failed asset-bundle download. The static platform values are set before
 * each Session opens, so they are in place when SignIn.Start runs. The splash managers' buttons
 * are then pressed in the order a player would press them, with SignIn.Until waiting for what
 * appears some frames later.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// Sign-in on the platforms, each on its stand-in with the host's settings giving the platform and a user, and the
// asset download. On the web the page's address (the host's --page) picks the mode and the page answers its token.
public class PlatformSignInTests
{
    const string KongregatePage = "https://www.kongregate.com/games/studio/cards";

    [Fact]
    public void OnAKongregatePageTheUserPlaysToHomeWhereItsItemsAreCredited()
    {
        using (new Files())
        {
            WebPage.Address = KongregatePage;
            Kongregate.isConnected = true;
            Kongregate.userId = "77";
            Kongregate.username = "kate";
            Kongregate.authToken = "tok77";
            using (new Session(platform: RuntimePlatform.WebGLPlayer))
            {
                // A connected user with an id gets the play button; the guest test below gets the
                // register dialog instead.
                SignIn.Start();
                Assert.Equal(@global.gameModes.KONGREGATE, @global.gameMode);
                Assert.True(SplashSceneManager.instance.KongregatePlayButton.activeSelf);
                SplashSceneManager.instance.StartKongLogin();
                SignIn.CreateGeneral(0);
                Assert.True(SignIn.AtHome());
                // The account name is the Kongregate id after a kong: prefix; the display name is
                // the Kongregate user name.
                Assert.Equal("kong:77", Player.instance.playerName);
                Assert.Equal("kate", Player.instance.displayName);
                Assert.False(KongInventoryCheck.instance.gemDialog.gameObject.activeSelf);      // nothing bought
                // Printed runs the action and returns what it wrote, which is where the Kongregate
                // build describes the box.
                Assert.Contains("Kongregate: would show the invite-friends box", HomeTests.Printed(HomeSceneManager.instance.ShowInviteFriends));

                Kongregate.items = new[] { "501", "gems_80", "1" };         // bought on the site
                int gems = Player.instance.gems;
                KongInventoryCheck.instance.CheckInventory();
                // The inventory answers later, so Until waits for the dialog; the gem item then
                // adds 80 to the count read before the check.
                Assert.True(SignIn.Until(() => KongInventoryCheck.instance.gemDialog.gameObject.activeSelf));
                Assert.Equal(gems + 80, (int)Player.instance.gems);

                // These calls have no assertion; they only need to run through with nothing to
                // choose from.
                OptionsMenu menu = SignIn.Options();        // the web build lists no resolutions
                menu.AdjustResolution();
                menu.ApplyResolution();
            }
        }
    }

    [Fact]
    public void AKongregateGuestIsAskedToRegisterThenPlays()
    {
        using (new Files())
        {
            WebPage.Address = KongregatePage;
            Kongregate.isConnected = true;
            using (new Session(platform: RuntimePlatform.WebGLPlayer))
            {
                SignIn.Start();
                Assert.True(SplashSceneManager.instance.KongregateRegisterDialog.activeSelf);
                SplashSceneManager.instance.StartKongLogin();
                Assert.Equal("Unable to start Kongregate login - user ID not found.", SplashSceneManager.instance.ErrorMessage.text);
                SplashSceneManager.instance.ShowRegisterBox();
                Kongregate.userId = "78";          // the player registers in Kongregate's box
                Kongregate.username = "carol";
                Kongregate.authToken = "tok78";
                // The play button and the closed dialog both follow the register box's answer, so
                // each one is awaited.
                Assert.True(SignIn.Until(() => SplashSceneManager.instance.KongregatePlayButton.activeSelf));
                Assert.True(SignIn.Until(() => !SplashSceneManager.instance.KongregateRegisterDialog.activeSelf));
                SplashSceneManager.instance.StartKongLogin();
                Assert.True(SignIn.GeneralShown());
                Assert.Equal("kong:78", LoginManager.instance.playerName);
            }
        }
    }

    [Fact]
    public void AGooglePlayUserSignsInFromTheDialog()
    {
        using (new Files())
        {
            GooglePlayGames.PlayGamesPlatform.userId = "4242";
            GooglePlayGames.PlayGamesPlatform.userName = "Dävid Ångström the Great";
            using (new Session(platform: RuntimePlatform.Android))
            {
                SignIn.Start();
                Assert.True(SplashSceneManager.instance.googlePlayDialog.activeInHierarchy);
                SplashSceneManager.instance.ShowGPLogin();
                SignIn.CreateGeneral(1);
                Assert.Equal("MOB:4242", Player.instance.playerName);
                // The id gets a MOB: prefix; the display name loses its accents and is cut to
                // sixteen characters, here partway through a word.
                Assert.Equal("David Angstrom t", Player.instance.displayName);
            }
        }
    }

    [Fact]
    public void WithoutGooglePlayTheAndroidPlayerSignsInByName()
    {
        using (new Session(platform: RuntimePlatform.Android))
        {
            SignIn.Start();
            SplashSceneManager.instance.ShowGPLogin();
            // The popup reports the failed Google Play connection, and the player moves on to the
            // manual login panel.
            Assert.Equal("Unable to connect to Google Play Games.", SignIn.Shown<PopupDialog>().bodyText.text);
            SplashSceneManager.instance.ShowManualLogin();
            Assert.True(SplashSceneManager.instance.LoginPanel.activeInHierarchy);
            SignIn.Register("alice", "secret1", "alice@example.com");
            SignIn.LogIn("alice", "secret1");
            Assert.True(SignIn.GeneralShown());
        }
    }

    [Fact]
    public void TheWebPagesTokenSignsInItsAccountAndAnUnknownTokenIsRefused()
    {
        using (var f = new Files())
        {
            string token;
            using (var s = new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.NewPlayer("alice");      // on the site: the account and its open session
                // Sessions maps each open session's key to its player's name, so the key found
                // here is the new account's token.
                token = s.Server.state.Sessions.First(x => x.Value == "alice").Key;
            }
            WebPage.Address = "https://cards.example/play";
            WebPage.token = "not-a-token";
            // Prefs2 gives the web client prefs apart from the first session's, while the shared
            // data file keeps the server's account and open session.
            using (new Session(platform: RuntimePlatform.WebGLPlayer, prefsFile: f.Prefs2, dataFile: f.Data))
            {
                SignIn.Start();
                Assert.True(SignIn.Until(() => SplashSceneManager.instance.ErrorMessage.text == "Login failed: error = Invalid token"));
            }
            // _webToken is static and outlives the session above, so it is emptied before the page
            // answers the valid token.
            WebAutoLogin._webToken = string.Empty;
            WebPage.token = token;
            using (new Session(platform: RuntimePlatform.WebGLPlayer, prefsFile: f.Prefs2, dataFile: f.Data))
            {
                SignIn.Start();
                Assert.True(SignIn.AtHome());
                Assert.Equal("alice", Player.instance.playerName);
                Assert.Equal(1000, Player.instance.gold);
            }
        }
    }

    [Fact]
    public void AFailedBundleDownloadOffersTryAgainAndRefresh()
    {
        using (var s = new Session())
        {
            s.Server.BundlesDown = true;
            Engine.Run(4f);
            SplashSceneManager.instance.SelectHighQuality();
            Assert.True(SignIn.Until(() => SignIn.Shown<ChoiceDialog>() != null));
            ChoiceDialog c = SignIn.Shown<ChoiceDialog>();
            Assert.Equal("Connection Failed", c.headerText.text);
            Assert.Equal("Try Again", c.choice1Button.buttonText.text);
            Assert.Equal("Refresh", c.choice3Button.buttonText.text);
            UnityEngine.EventSystems.EventTrigger tryAgain = c.choice1Button.GetComponent<UnityEngine.EventSystems.EventTrigger>();
            // The trigger is off while the retry runs; one second later the retry has failed and
            // the trigger is back on.
            c.Choice1();
            Assert.False(tryAgain.enabled);
            Engine.Run(1f);
            Assert.True(tryAgain.enabled);      // failed again: offered again
            Assert.True(c.gameObject.activeSelf);
            // With the bundles back, Refresh completes the download and the splash moves on to the
            // login panel.
            s.Server.BundlesDown = false;
            c.Choice3();
            Assert.True(SignIn.Until(() => SplashSceneManager.instance.LoginPanel.activeInHierarchy));
            Assert.True(BundleLoader.instance.finished);
        }
    }
}

/*
 * Drives the game through the Host test harness to check features reachable from any scene: the
 * options menu and its saved settings, choosing an army in its dialog or by number key, the card,
 * hero and equipment detail dialogs, the Return key on the login form, and the return to splash
 * after a long stay in the background. Each test opens a Files pair and runs a Session over its
 * prefs and data files. The options test opens a second Session over the same files, so it can
 * check that the settings survive a restart. Steps mix direct method calls with Engine.Run, so
 * coroutines, fades and scene loads finish before each assertion.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs every scene offers: options, armies and hotkeys, detail dialogs, the key button, coming back after an hour.
public class EverySceneTests
{
    /// <summary>
    /// Starts sign-in, takes the guest path and creates a general with choice index 0, so the
    /// calling test begins from a freshly made guest player.
    /// </summary>
    static void Guest()
    {
        SignIn.Start();
        LoginManager.instance.GuestButtonClicked();
        SignIn.CreateGeneral(0);
    }

    // The text of the newest army notice on the canvas.
    static string Notice()
    {
        // Transform enumerates its direct children, and Last picks the final one with the clone
        // name, so with several notices spawned only the newest is read. Last throws when no
        // notice exists, which fails the test instead of reading stale text.
        return GameCanvas.instance.transform.Cast<Transform>().Last(t => t.name == "ArmyLoaded(Clone)").GetComponentInChildren<TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Transform.Find looks up a direct child by name, and the first TextMeshProUGUI in it or below
    /// it holds the caption a button rewrites when it is clicked.
    /// </summary>
    static string Label(OptionsMenu menu, string child) { return menu.transform.Find(child).GetComponentInChildren<TextMeshProUGUI>().text; }

    [Fact]
    public void OptionsChangeTheSettingsAndTheNextStartReadsThemBack()
    {
        // The Files object outlives the first Session, so the second Session opened below reads
        // the prefs and data the first one wrote.
        using (var files = new Files())
        {
            using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                Guest();
                // Escape opens the options menu, and the NotNull check confirms that the key
                // reached it.
                session.Execute("key Escape");
                OptionsMenu options = SignIn.Shown<OptionsMenu>();
                Assert.NotNull(options);
                // A fresh prefs file gives full volume, so the 0.3 read back after the restart can
                // only come from the stored change.
                Assert.Equal(1f, options.SoundVolumeSlider.value);
                options.SoundVolumeSlider.value = 0.3f;
                options.AdjustSoundVolume();
                options.MusicVolumeSlider.value = 0.2f;
                options.AdjustMusicVolume();
                // The music button is pressed through its onClick event, as a tap would be, and
                // its caption then reflects the new state.
                options.transform.Find("MusicButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.Equal("Music: OFF", Label(options, "MusicButton"));
                options.transform.Find("Skulls").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.True(options.skullButton.currentState);
                // Slider position 0 picks the first resolution, shown as 1280x720.
                // Screen.fullScreen is true after a single toggle, which means the screen started
                // out windowed.
                options.ResolutionSlider.value = 0;
                options.AdjustResolution();
                Assert.Equal("Resolution:1280x720", options.ResSliderText.text);
                options.ApplyResolution();
                options.ToggleFullScreen();
                Assert.Equal(1280, Screen.width);
                Assert.True(Screen.fullScreen);
                options.CloseMenu();
                // Closing runs over time, so a second passes before the menu is expected to be
                // inactive.
                Engine.Run(1f);
                Assert.False(options.gameObject.activeSelf);

                // Quality: the scene reloads with the new level.
                options = SignIn.Options();
                // Slider value 1 selects quality level 1, shown as Fast. The closing step reloads
                // home, and the level is asserted only after that.
                options.GFXQualitySlider.value = 1;
                options.AdjustGFXQuality();
                Assert.Equal("Quality Level: <color=white>Fast</color>", options.graphicsText.text);
                options.CloseMenu();
                Engine.Run(1f);
                Assert.Equal("home", SceneManager.GetActiveScene().name);
                Assert.Equal(1, QualitySettings.GetQualityLevel());

                // Forums, support and credits.
                options = SignIn.Options();
                // Console.Out is swapped for a StringWriter to capture what the two show calls
                // print. The finally block restores the real writer even if a call throws, so
                // later output is not lost.
                TextWriter console = Console.Out;
                var output = new StringWriter();
                Console.SetOut(output);
                try { options.ShowForums(); options.ShowSupport(); }
                finally { Console.SetOut(console); }
                // Each of the two calls is expected to print one OpenURL line, so the count must
                // be exactly 2.
                Assert.Equal(2, output.ToString().Split('\n').Count(l => l.StartsWith("Application.OpenURL: http")));
                options.ShowGameCredits();
                Engine.Run(1f);
                Assert.True(GameObject.Find("Canvas/Credits(Clone)").activeInHierarchy);

                // Textures: confirmed, the bundles load again from the server at the other quality, back at splash.
                options = SignIn.Options();
                // The toggle asks for confirmation, and a navigation prompt follows it. Its Yes
                // leads to splash, where the test waits until the bundle loader reports finished
                // before it reads the stored TexQuality.
                options.ToggleTextureQuality();
                ConfirmationDialog confirm = SignIn.Shown<ConfirmationDialog>();
                Assert.Equal("Download high-performance textures now?", confirm.bodyText.text);
                confirm.ConfirmYes();
                Engine.Run(1f);
                SignIn.Shown<NavigationPrompt>().YesButton();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "splash" && BundleLoader.instance.finished));
                Assert.Equal(0, PlayerPrefs.GetInt("TexQuality"));
            }
            // No sign-in happens in this second Session, so every value checked here comes from
            // the prefs and data files at startup.
            using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                Engine.Run(1f);
                Assert.Equal(0.3f, AudioListener.volume);
                Assert.Equal(0.2f, MusicPlayer.instance.musicVolume);
                Assert.True(MusicPlayer.instance.musicOff);
                Assert.True(@global.skullDisabled);
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                Assert.Equal(0, @global.assetQuality);
            }
        }
    }

    [Fact]
    public void AnArmyIsChosenInTheDialogOrByItsKeyWhereTheSceneAllowsIt()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Guest();
            BottomMenu.instance.ShowArmy();
            // Item 1 is the second army in the list: selectedDeck stores the 0-based index 1,
            // while the notice counts from 1 and names Deck 2.
            SelectArmyDialog.instance.itemList.items[1].GetComponent<SelectDeckItem>().Select();
            SelectArmyDialog.instance.SelectArmyButton();
            Assert.Equal(1, Player.instance.selectedDeck);
            Assert.StartsWith("Deck <color=white>2</color> has been loaded", Notice());

            // A number key picks an army by its 1-based number, so key 1 gives index 0. Shift adds
            // ten, so key 2 with shift asks for deck 12, and locked decks get the refusal notice.
            session.Execute("key 1");
            Assert.Equal(0, Player.instance.selectedDeck);
            Assert.StartsWith("Deck <color=white>1</color> has been loaded (<color=white>Army</color> using", Notice());
            session.Execute("key 3");
            Assert.Equal("Unable to load deck 3 as it has not been unlocked!", Notice());
            session.Execute("key 2 shift");
            Assert.Equal("Unable to load deck 12 as it has not been unlocked!", Notice());

            // In the heroes scene the same key is refused with another message, and the selection
            // stays at index 0.
            BottomMenu.instance.LoadLevel("heroes");
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "heroes"));
            session.Execute("key 2");
            Assert.Equal("Unable to load deck 2 at this time.", Notice());
            Assert.Equal(0, Player.instance.selectedDeck);
        }
    }

    [Fact]
    public void CardHeroAndEquipmentDetailsOpenFromTheirButtons()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Guest();
            EquipmentManager.instance.GiveAllEquipment();
            BottomMenu.instance.LoadLevel("deck");
            // The wait needs more than one list item, because item 1 is clicked next.
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "deck" && DeckViewer.instance.listManager.items.Count > 1));
            Engine.Run(1f);

            // The call path goes from DeckViewer through list item 1 and its DeckItem to
            // cardDetail, and invokes OnPointerClick with Right, as a right click on that card
            // would.
            session.Execute("call DeckViewer.listManager.items.1.DeckItem.cardDetail.OnPointerClick Right");
            CardDetailDialog card = CardDetailDialog.instance;
            Assert.True(card.isActiveAndEnabled);
            Assert.Equal(DeckViewer.instance.listManager.items[1].GetComponent<DeckItem>().cardData.displayName, card.nameText.text);
            Assert.True(card.sacrificeButton.activeSelf);
            card.SacrificeButton();
            Engine.Run(1f);
            Assert.True(SignIn.Shown<SacrificeDialog>().isActiveAndEnabled);

            // The same call command can also start from a scene path, here the barracks hero
            // portrait.
            session.Execute("call Canvas/Barracks/Hero/Portrait.ShowHeroDetail.OnPointerClick Right");
            Assert.Equal(Player.instance.selectedHero.displayName, HeroDetail.instance.heroName.text);
            HeroDetail.instance.Close();

            // The dialog is found through Engine.AllObjects and shown for slot 1, and its static
            // instance is used only after that.
            Engine.AllObjects().Select(g => g.GetComponent<EquipmentDialog>()).First(d => d != null).Show(1);
            // Equipping item 0 fills eq1 of the player's deck. Because the equipment was all
            // handed out at the start, item 0 exists, and the eq1 button then opens its detail
            // dialog.
            EquipmentDialog.instance.itemList.items[0].GetComponent<EquipmentChooser>().OnClick();
            EquipmentDialog.instance.EquipButton();
            HeroView.instance.eq1.ButtonClicked();
            EquipmentDetailDialog detail = SignIn.Shown<EquipmentDetailDialog>();
            Assert.Contains(Player.instance.deck.eq1.displayName, detail.nameText.text);
            Assert.Equal(Player.instance.deck.eq1.description, detail.descriptionText.text);
        }
    }

    [Fact]
    public void EnterSignsInUnlessRegisteringAndAnHourAwayReturnsToSplash()
    {
        using (var files = new Files())
        using (var session = new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            // With the register form open, Return does not sign in, so the login message stays
            // empty after two seconds.
            SignIn.Start();
            LoginManager.instance.RegisterButtonClicked();
            LoginManager.instance.nameField.text = "quill";
            LoginManager.instance.passField.text = "wrong1";
            session.Execute("key Return");
            Engine.Run(2f);
            Assert.Equal("", LoginManager.instance.loginMessage.text);
            SignIn.Register("quill", "quillpw1", "quill@example.com");
            Engine.Run(1f);

            LoginManager.instance.passField.text = "wrong1";
            session.Execute("key Return");
            // Until polls because the server's answer arrives later.
            Assert.True(SignIn.Until(() => LoginManager.instance.loginMessage.text.Contains("Invalid user name or password")));
            LoginManager.instance.passField.text = "quillpw1";
            session.Execute("key Return");
            SignIn.CreateGeneral(0);

            // The test's name treats these arguments as seconds: 600 keeps the player at home,
            // while 3700, just over an hour, sends the game back to splash.
            session.Execute("background 600");
            Assert.Equal("home", SceneManager.GetActiveScene().name);
            session.Execute("background 3700");
            Engine.Run(1f);
            Assert.Equal("splash", SceneManager.GetActiveScene().name);
        }
    }
}

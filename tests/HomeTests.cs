/*
 * Drives the home scene through the game's own UI calls, inside one Files set per test whose data
 * file every Session in that test shares, so accounts and server state made in one session are
 * still there in the next. The second prefs file acts as a second installation, so two players can
 * act in turn against the same server. Again signs an existing player back in and lets a test edit
 * the server's record after the sign-in screen starts and before the log-in; that is how elapsed
 * time, streaks, penalties, mail and duels are staged. Waits use SignIn.Until and Engine.Run, and
 * Printed captures console output so opened pages can be matched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The home scene's jobs, from the sign-in through the home buttons, with two players where a job needs another.
public class HomeTests
{
    // A registered player signing in again in a new start of the game, the server's record edited first where time
    // has to have passed.
    static Session Again(Files f, string name, string prefs, Action<GameServer.Server> before = null, RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        // DailyBonusManager.firstStart is a static field and keeps its value from the previous
        // Session, so it is set here on every relaunch before Start runs.
        var s = new Session(platform: platform, prefsFile: prefs, dataFile: f.Data);
        DailyBonusManager.firstStart = false;
        SignIn.Start();
        // The hook runs after the sign-in screen is up and before the log-in, so what the log-in
        // loads already holds the edited times, streaks, mail or battle; a null hook skips this
        // step.
        before?.Invoke(s.Server);
        // The password is the name followed by pw1, the same form the crew test types for an
        // account made with NewPlayer.
        SignIn.LogIn(name, name + "pw1");
        Assert.True(SignIn.AtHome());
        return s;
    }

    /// <summary>
    /// Tests set fields on the JsonObject this returns from inside the Again hook, before the
    /// player logs in.
    /// </summary>
    static JsonObject SaveOf(GameServer.Server server, string name) { return (JsonObject)server.state.Accounts[name].Save; }

    /// <summary>
    /// Copying only the ticks gives a DateTime of unspecified kind, so the ToBinary long carries no
    /// UTC or local flag.
    /// </summary>
    static long HoursAgo(double hours) { return new DateTime(DateTime.UtcNow.AddHours(-hours).Ticks).ToBinary(); }

    /// <summary>
    /// An empty string stands for no popup, so asserts and Until conditions can compare the text
    /// without a null check.
    /// </summary>
    static string Popup() { PopupDialog p = SignIn.Shown<PopupDialog>(); return p ? p.bodyText.text : ""; }

    /// <summary>
    /// One second of engine time lets the close finish and any following popup come up before the
    /// caller reads it.
    /// </summary>
    static void ClosePopup() { SignIn.Shown<PopupDialog>().Close(); Engine.Run(1f); }

    [Fact]
    public void TheDailyBonusFollowsTheHoursSinceTheLastOneAfterTheMessageOfTheDayAndTheArenaPenalty()
    {
        using (var f = new Files())
        {
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
            {
                SignIn.NewPlayer("alice");
                Assert.False(DailyBonusManager.instance.bonusDialog.gameObject.activeSelf);   // a new player's bonus is 23 h away
            }
            // 10.5 hours since the last bonus, against the 23 h wait, leaves 12 h 30 min; a
            // fraction of a second lost to the clock can make it show 29 minutes.
            using (Again(f, "alice", f.Prefs, server => SaveOf(server, "alice")["lastDailyBonusTime"] = HoursAgo(10.5)))
                Assert.Matches("12 hours </color>and<color=white> (29|30) minutes", Popup());   // the server clock counts whole seconds

            // 30 h later, day 3 done: day 4 gives a rare card on Close; first the message of the day, then the penalty.
            int cards = 0;
            // Four things are staged at once so the order of what the log-in shows can be checked:
            // a message of the day, an unfinished arena battle with a -40 loss, a streak at day 3
            // and a last bonus 30 h back.
            using (var s = Again(f, "alice", f.Prefs, server =>
            {
                JsonObject save = SaveOf(server, "alice");
                save["lastDailyBonusTime"] = HoursAgo(30);
                save["dailyBonusDays"] = 3;
                save["eloScore"] = 600;
                server.state.Config.Motd = "Servers restart at noon";
                server.state.Accounts["alice"].Battle = new JsonObject { ["battleType"] = (int)GamePlayer.gameModes.ARENA, ["lossElo"] = -40 };
            }))
            {
                // The message of the day must be closed before the arena notice appears.
                Assert.Equal("Servers restart at noon", Popup());
                ClosePopup();
                Assert.Contains("You were disconnected from an arena match", Popup());
                // 600 plus the staged -40 loss gives 560, so the penalty is already applied to the
                // score at log-in.
                Assert.Equal(560, (int)Player.instance.eloScore);
                DailyBonusDialog bonus = DailyBonusManager.instance.bonusDialog;
                Assert.True(bonus.gameObject.activeSelf);
                Assert.Equal(4, (int)Player.instance.dailyBonusDays);
                Assert.Contains("random rare", bonus.rewardText.text);
                // The card total is read before Close so that after Close the difference is
                // exactly the one rare card.
                cards = Player.instance.collection.cards.Sum(c => (int)c.Value);
                Engine.Run(3f);
                bonus.Close();
                Engine.Run(1f);
                Assert.Equal(cards + 1, Player.instance.collection.cards.Sum(c => (int)c.Value));
                Assert.Equal(CardData.cardRarities.RARE, CardOpenDialog.instance.GetComponentInChildren<Card>().cardData.rarity);
                // The server copy is polled, because the client's save reaches it after a round
                // trip and an immediate read could still show day 3.
                Assert.True(SignIn.Until(() => SaveOf(s.Server, "alice")["dailyBonusDays"].GetValue<int>() == 4));
            }

            // Past 49 h the streak starts again at day 0: 100 gold, saved.
            using (var s = Again(f, "alice", f.Prefs, server =>
            {
                SaveOf(server, "alice")["lastDailyBonusTime"] = HoursAgo(60);
                server.state.Config.Motd = "Servers restart at noon\\";
            }))
            {
                // Gold is read before the popup is closed so the bonus paid afterwards shows as
                // the difference.
                int gold = Player.instance.gold;
                Assert.Equal("Servers restart at noon", Popup());   // a backslash at the end is dropped
                ClosePopup();
                Engine.Run(3f);
                Assert.Equal(0, (int)Player.instance.dailyBonusDays);
                Assert.Equal(gold + 100, (int)Player.instance.gold);
                HomeSceneManager.instance.LoadLevel("deck");   // a save held back within 5 s of the last goes at the next scene
                // The server's gold is polled after the scene change, since that is when the
                // held-back save is sent.
                Assert.True(SignIn.Until(() => SaveOf(s.Server, "alice")["gold"].GetValue<int>() == gold + 100));
            }
        }
    }

    [Fact]
    public void MailIsSentListedCreditedAndDeletedAndChatPostsReachTheOtherPlayer()
    {
        using (var f = new Files())
        {
            // The first player only needs to exist as a recipient; the second player, on the
            // second prefs file, does the sending.
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data)) SignIn.NewPlayer("alice");
            using (var s = new Session(prefsFile: f.Prefs2, dataFile: f.Data))
            {
                SignIn.NewPlayer("bob", 1);
                SignIn.Shown<TopRightMenu>().EventsButton();
                EventsPopup.instance.SendMail();
                SendMailDialog mail = SendMailDialog.instance;
                // Each empty field is tried in turn, and the message is checked before the
                // recipient.
                mail.SendButton();
                Assert.Equal("Please enter a message to send.", mail.errorText.text);
                mail.messageInput.text = "Meet \"me\" at the/arena";
                mail.titleInput.text = "Hello";
                Engine.Run(3f);   // the first message fades
                mail.SendButton();
                Assert.Equal("Please enter a player name to send the message to.", mail.errorText.text);
                Engine.Run(3f);
                mail.toInput.text = "nobody";
                mail.SendButton();
                // The unknown-name error only comes back after a round trip, so it is polled for
                // up to 2 s rather than read at once.
                Assert.True(SignIn.Until(() => mail.errorText.text == "Unknown player: nobody", 2f));
                Engine.Run(3f);
                mail.Close();
                EventsPopup.instance.SendMail();
                mail.messageInput.text = "Meet \"me\" at the/arena";
                mail.toInput.text = "alice";
                mail.SendButton();
                Assert.True(SignIn.Until(() => s.Server.state.Mail.Count == 1));
                // The stored text has its double quotes turned into single ones and the slash
                // removed.
                Assert.Equal("Meet 'me' at thearena", s.Server.state.Mail[0].Msg);

                MessagesPanel chat = OpenChat();
                // An empty post sends nothing, so after two posts the room holds one entry.
                Post(chat, "");
                Post(chat, "a darn game/ok");
                Assert.True(SignIn.Until(() => s.Server.state.Chat["room0"].Count == 1));
                // The swear word is stored wrapped in a red mask and the slash is stored as a
                // backtick; the other player later sees it as a slash again.
                Assert.Equal("a <color=red>****</color> game`ok", s.Server.state.Chat["room0"][0].Body["text"].GetValue<string>());
            }
            // The hook adds a gift with three item lines and a crew battle report next to the
            // player mail already sent, so three items are listed.
            using (var s = Again(f, "alice", f.Prefs, server =>
            {
                // Each item line is a count and a name, with an underscore where the card name has
                // a space.
                server.state.Mail.Add(new GameServer.Mail { Id = 900, To = "alice", From = "bob", Sent = "2026-01-01T00:00:00", Type = "gift", Title = "Gift", Msg = "For you", Items = "100 gold\n5 gems\n2 Tusk_Brawler" });
                server.state.Mail.Add(new GameServer.Mail { Id = 901, To = "alice", From = "bob", Sent = "2026-01-01T00:00:00", Type = "crew_battle", Title = "Battle", Msg = "Won", Items = "" });
            }))
            {
                // Totals are read before the events popup opens, because opening it credits the
                // gift.
                int gold = Player.instance.gold, gems = Player.instance.gems, brawlers = Player.instance.collection.cards["Tusk Brawler"];
                SignIn.Shown<TopRightMenu>().EventsButton();
                Engine.Run(2f);
                MailItem[] items = EventsPopup.instance.itemList.items.Select(i => i.GetComponent<MailItem>()).ToArray();
                Assert.Equal(3, items.Length);
                Assert.Contains("Meet 'me' at thearena", items.Select(i => i.messageText.text).First());
                // The gift is credited as soon as the list is shown, with no claim button, and
                // every mail is marked opened on the server.
                Assert.Equal(gold + 100, (int)Player.instance.gold);
                Assert.Equal(gems + 5, (int)Player.instance.gems);
                Assert.Equal(brawlers + 2, (int)Player.instance.collection.cards["Tusk Brawler"]);
                Assert.True(s.Server.state.Mail.All(m => m.Opened != null));

                // Mail goes one kind at a time: the gift by its own button, the crew report by the
                // crew clear, which leaves only the player mail for the clear-all.
                items.First(i => i.mail.type == "gift").DeleteButton();
                EventsPopup.instance.ClearCrewMail();
                Assert.True(SignIn.Until(() => s.Server.state.Mail.Count == 1));
                Assert.Equal("player_mail", s.Server.state.Mail[0].Type);
                EventsPopup.instance.ClearAllMail();
                Assert.True(SignIn.Until(() => s.Server.state.Mail.Count == 0));
                // With nothing left, the empty-list mask shows.
                Assert.True(EventsPopup.instance.noEventsMask.activeSelf);
                EventsPopup.instance.Close();

                MessagesPanel chat = OpenChat();
                // The chat post made earlier by the other player is fetched when the chat panel
                // opens.
                Assert.True(SignIn.Until(() => chat.itemList.items.Count == 1));
                Assert.Contains("bob:</link> </color>a <color=red>****</color> game/ok", chat.itemList.items[0].GetComponent<MessageItem>().messageText.text);
            }
        }
    }

    // H9: alice, captain of a crew the server keeps, invites bob from the crew options; bob accepts it from his mail.
    [Fact]
    public void ACrewInviteFromMailIsAccepted()
    {
        // The invited player is created first so that an account exists to invite; all three
        // sessions share one data file.
        using (var files = new Files())
        {
            using (new Session(prefsFile: files.Prefs2, dataFile: files.Data)) SignIn.NewPlayer("bob");
            GameServer.Crew crew;
            using (var s = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.NewPlayer("alice");
                // The crew is made and filled through the Crews helper, and the invite is then
                // sent from the crew options panel.
                crew = Crews.Make(s, "Alpha Pack");
                Crews.Join(s, crew, 2);
                Crews.Enter();
                Crews.Click("CrewPanel/MyCrew/Options");
                Engine.Run(1f);
                Crews.Click("CrewOptions/Invite");
                InvitePlayersDialog.instance.nameInputs[0].text = "bob";
                InvitePlayersDialog.instance.OkButton();
                Assert.True(SignIn.Until(() => s.Server.state.Mail.Any(m => m.To == "bob" && m.Type == "crew_invite")));
            }
            using (var s = new Session(prefsFile: files.Prefs2, dataFile: files.Data))
            {
                SignIn.Start();
                SignIn.LogIn("bob", "bobpw1");
                Assert.True(SignIn.AtHome());
                SignIn.Shown<TopRightMenu>().EventsButton();
                Engine.Run(2f);
                // Single fails the test if the invite is missing or appears twice.
                EventsPopup.instance.itemList.items.Select(i => i.GetComponent<MailItem>()).Single(m => m.mail.type == "crew_invite").ActionButton();
                Engine.Run(1f);
                // After the action button, a yes confirms the join; the player is moved to the
                // crew scene and the server stores the crew id on the account.
                Crews.Yes();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "crew"));
                Assert.Equal(crew.Id, s.Server.state.Accounts["bob"].CrewId);
            }
        }
    }

    /// <summary>
    /// One second lets the chat panel come up before its popup instance is read.
    /// </summary>
    static MessagesPanel OpenChat()
    {
        SignIn.Shown<TopRightMenu>().ChatButton();
        Engine.Run(1f);
        return MessagesPanel.popupInstance;
    }

    // Typing in the chat field and pressing Return.
    static void Post(MessagesPanel chat, string text)
    {
        // The text is set before Return is pressed, and half a second lets the post go out before
        // the next call.
        chat.input.text = text;
        Input.Press(KeyCode.Return, false);
        Engine.Run(0.5f);
    }

    [Fact]
    public void ADuelFromAnotherPlayersArenaBattleIsReplayedAvengedAndDeleted()
    {
        using (var f = new Files())
        {
            using (new Session(prefsFile: f.Prefs, dataFile: f.Data)) SignIn.NewPlayer("alice");
            using (var s = new Session(prefsFile: f.Prefs2, dataFile: f.Data))
            {
                SignIn.NewPlayer("bob", 1);
                // What the arena writes when bob beats alice's defence army (QuickbattleManager.NotifyWin).
                ServerManager.instance.AddDuel("alice", 4242, Player.instance.selectedHero, Player.instance.deck, Player.instance.selectedHero, Player.instance.deck, 537, 560, true);
                Assert.True(SignIn.Until(() => s.Server.state.Duels.Count == 1));
            }
            using (var s = Again(f, "alice", f.Prefs))
            {
                // Gold and deck size are kept to show that a replay neither costs nor awards
                // anything.
                int gold = Player.instance.gold, decksize = Player.instance.deck.cards.Count;
                SignIn.Shown<TopRightMenu>().EventsButton();
                Assert.True(SignIn.Until(() => SignIn.Shown<DuelItem>() != null));
                Assert.Equal("bob (137<sprite=9>) <color=red>defeated you </color>in a battle.", SignIn.Shown<DuelItem>().descriptionText.text);

                SignIn.Shown<DuelItem>().ReplayButton();
                Assert.True(SignIn.Until(() => GamePlayer.instance != null && GamePlayer.instance.gameMode == GamePlayer.gameModes.REPLAY));
                Engine.Run(1f);
                GamePlayer.instance.IWin();
                Assert.True(SignIn.Until(() => SignIn.Shown<ReplayVictoryDialog>() != null));
                SignIn.Shown<ReplayVictoryDialog>().DialogClosed();
                Assert.True(SignIn.AtHome());
                Assert.Equal(gold, (int)Player.instance.gold);
                Assert.Equal(decksize, Player.instance.deck.cards.Count);

                SignIn.Shown<TopRightMenu>().EventsButton();
                Assert.True(SignIn.Until(() => SignIn.Shown<DuelItem>() != null));
                SignIn.Shown<DuelItem>().RevengeButton();
                Assert.True(SignIn.Until(() => GamePlayer.instance != null && GamePlayer.instance.gameMode == GamePlayer.gameModes.REVENGE));
                Engine.Run(1f);
                GamePlayer.instance.IWin();
                // The revenge win marks the old duel deleted and adds a new one with the other
                // player as defender, and gold rises by 150.
                Assert.True(SignIn.Until(() => s.Server.state.Duels.Count == 2 && s.Server.state.Duels[0].Deleted));
                Assert.Equal(gold + 150, (int)Player.instance.gold);
                Assert.Equal("bob", s.Server.state.Duels[1].Defender);
            }
            // The player who lost the revenge now sees that duel in the events popup and deletes
            // it, which empties the local duel list.
            using (var s = Again(f, "bob", f.Prefs2))
            {
                SignIn.Shown<TopRightMenu>().EventsButton();
                Assert.True(SignIn.Until(() => SignIn.Shown<DuelItem>() != null));
                SignIn.Shown<DuelItem>().DeleteButton();
                Assert.True(SignIn.Until(() => s.Server.state.Duels[1].Deleted));
                Assert.Empty(DuelsManager.instance.duels);
            }
        }
    }

    // What the game prints (opened pages, platform boxes, logs) while the action runs.
    internal static string Printed(Action action)
    {
        // Console.Out is swapped for a StringWriter and restored in finally, so an action that
        // throws does not leave the console redirected for later tests.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// The mission map is left through its own home button; other scenes use the bottom menu's.
    /// </summary>
    static void GoHome()
    {
        if (MissionSceneManager.instance) MissionSceneManager.instance.HomeButtonPressed();
        else SignIn.Shown<BottomMenu>().HomeButton();
        Assert.True(SignIn.AtHome());
    }

    [Fact]
    public void TheHomeButtonsReachTheirScenesChallengesRatingsRemindersDealsPagesAndBugReports()
    {
        using (var f = new Files())
        using (new Session(prefsFile: f.Prefs, dataFile: f.Data))
        {
            // The static log flag is switched back in finally so later tests start without it.
            @global.logsEnabled = true;
            try { HomeButtons(); }
            finally { @global.logsEnabled = false; }
        }
    }

    static void HomeButtons()
    {
        SignIn.NewPlayer("alice");
        // Each scene is loaded from home and left again, so every button starts from the same home
        // state.
        foreach (string scene in new[] { "mission", "deck", "heroes", "shop", "treasures", "arena", "crew" })
        {
            HomeSceneManager.instance.LoadLevel(scene);
            // After a tenth of a second a loading panel must be partly visible, which shows the
            // fade began before the scene switch.
            Engine.Run(0.1f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<LoadingPanel>(), panel => panel.GetComponent<CanvasGroup>().alpha > 0f);   // fading in
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == scene));
            Engine.Run(1f);
            GoHome();
        }

        // Rate us: later keeps the prompt, rate ends it.
        TopRightMenu menu = SignIn.Shown<TopRightMenu>();
        menu.RateUsButton();
        SignIn.Shown<RateUsDialog>().LaterButton();
        Assert.False(Player.instance.rateAppShown);
        menu.RateUsButton();
        SignIn.Shown<RateUsDialog>().RateButton();
        Assert.True(Player.instance.rateAppShown);

        // The challenge list; the ratings challenge is done from it and claimed where the checker runs (arena).
        menu.ChallengesButton();
        Engine.Run(1f);
        QuestItem[] quests = QuestUI.instance.listManager.items.Select(i => i.GetComponent<QuestItem>()).ToArray();
        Assert.Contains(quests, q => q.descriptionText.text == "Win  <color=white>5</color>  battles");
        // Single picks the one quest whose special button group is visible.
        quests.Single(q => q.specialGroup.activeSelf).SpecialButtonPressed();
        Engine.Run(1f);
        RatingsAboutDialog ratings = SignIn.Shown<RatingsAboutDialog>();
        ratings.NextButton();
        ratings.RateButton();
        Assert.StartsWith("Since you are playing ", ratings.instructText.text);
        // Opening a page is checked by the line it prints, so ShowForums runs inside Printed.
        Assert.Contains("Application.OpenURL: http://www.kongregate.com/forums/32949-", Printed(ratings.ShowForums));
        ratings.Close();
        // The challenge is marked complete at once, but its 10 gems are only paid when the arena's
        // checker runs.
        Assert.True(ChallengeManager.instance.allChallenges.Single(c => c.challengeName == "readratings").challengeComplete);
        int gems = Player.instance.gems;
        HomeSceneManager.instance.LoadLevel("arena");
        Assert.True(SignIn.Until(() => ChallengeChecker.instance != null));
        ChallengeChecker.instance.CheckChallenges();
        Engine.Run(2f);
        Assert.Equal(gems + 10, (int)Player.instance.gems);
        Assert.Equal("Learn how to rate the game", ChallengeChecker.instance.challengeComplete.description);
        GoHome();

        // Reminders: a prompt the first time, then straight to the scene.
        Player.instance.gold = 2500;
        // With gold set to 2500, 1.5 s lets the menu refresh so the pack reminder shows.
        Engine.Run(1.5f);
        menu = SignIn.Shown<TopRightMenu>();
        Assert.True(menu.packGroup.activeSelf);
        menu.PackButtonPressed();
        Assert.Equal("Pack Available!", SignIn.Shown<NavigationPrompt>().headerText.text);
        SignIn.Shown<NavigationPrompt>().NoButton();
        menu.PackButtonPressed();
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "shop"));
        Assert.Equal(ShopGuider.shopModes.CARDS, ShopGuider.instance.shopMode);
        GoHome();

        // A one-time deal in its last day: the reminder opens it, and its button opens the shop on it.
        Player.instance.gameStartTime = SystemTime.Now.AddHours(-60);
        // A start time 60 h back puts the one-time deal in its final hours; the dialog then
        // reports 11 hours left.
        Engine.Run(1.5f);
        menu = SignIn.Shown<TopRightMenu>();
        Assert.True(menu.dealGroup.activeSelf);
        menu.DealButtonPressed();
        Assert.Equal("Warlord, the Starter Bundle deal is expiring in <color=white>11</color> hours.", DealExpiringDialog.instance.expiringText.text);
        DealExpiringDialog.instance.ViewDealButton();
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "shop"));
        Engine.Run(1f);
        Assert.Contains("Purchase the <color=white>Starter Bundle</color>", Session.Screen());
        GoHome();

        // Pages and the bug report (its button shows with logs enabled).
        string pages = Printed(() =>
        {
            HomeSceneManager.instance.ViewFAQButton();
            HomeSceneManager.instance.ViewGPButton();
            SignIn.Shown<BugButton>().OnClick();
            SignIn.Shown<ConfirmationDialog>().ConfirmYes();
        });
        // All four calls run inside one capture, and each of the three opened pages is then
        // matched by its printed line.
        Assert.Matches("Application.OpenURL: http://www.kongregate.com/forums/32949-[^ ]*/topics/640060-", pages);
        Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=YOUR_APP_ID", pages);
        Assert.Contains("Application.OpenURL: http://www.game.example/#support", pages);
    }

    [Fact]
    public void OnTheWebACardPaymentIsDeclined()
    {
        using (var f = new Files())
        {
            // A web session with the paywall switched on in both the global flag and the check
            // object sends the purchase through card payment, which is expected to be declined.
            using (var s = new Session(platform: RuntimePlatform.WebGLPlayer, prefsFile: f.Prefs2, dataFile: f.Data))
            {
                Engine.Run(1f);
                // The static flag is cleared in finally so it does not carry into other tests.
                @global.paywallEnabled = true;
                try
                {
                    PaymentWallCheck.instance.paywallEnabled = true;
                    SignIn.NewPlayer("bob");
                    int gems = Player.instance.gems;
                    SignIn.Shown<BottomMenu>().ShowStore();
                    Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "shop"));
                    Engine.Run(1f);
                    SignIn.Shown<ProductConfigurator>().BuyButtonClicked();
                    // The decline is polled for up to 10 s, and the gem count must stay unchanged.
                    Assert.True(SignIn.Until(() => Popup() == "Your credit card transaction was declined.", 10f));
                    Assert.Equal(gems, (int)Player.instance.gems);
                }
                finally { @global.paywallEnabled = false; }
            }
        }
    }
}

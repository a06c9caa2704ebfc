/*
 * Drives the crew scene end to end against an in-process server. Each test opens a Session, signs
 * a player in, writes crews and accounts straight into the server's state and enters the crew
 * scene from home. It then works the UI objects and checks both the server state and the widgets.
 * The Crews helpers reach that state through the Session passed in and through Player.instance.
 * Rows added after Enter show up only after a RefreshCrew, and each UI action is followed by an
 * Engine.Run before anything is asserted.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The crew steps the tests repeat: the crew scene entered from home's Crew button, and crews and members the
// server already keeps (other players, made in its state).
static class Crews
{
    /// <summary>
    /// Needs a signed-in player on the home scene, because it loads through the first
    /// HomeSceneManager found. It waits until "crew" is the active scene and
    /// CrewSceneManager.instance is set, then runs three more seconds before returning.
    /// </summary>
    public static void Enter()
    {
        UnityEngine.Object.FindObjectsOfType<HomeSceneManager>().First().LoadLevel("crew");
        Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "crew" && CrewSceneManager.instance));
        Engine.Run(3f);
    }

    /// <summary>
    /// Paths are relative to Canvas/Crew, so "Tabs/Rewards" resolves to Canvas/Crew/Tabs/Rewards.
    /// GameObject.Find only sees active objects, so clicking a hidden button fails with a null
    /// reference. onClick is invoked directly rather than through pointer input.
    /// </summary>
    public static void Click(string path) { GameObject.Find("Canvas/Crew/" + path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }

    /// <summary>
    /// Confirms whichever ConfirmationDialog is showing, then runs three seconds so the confirmed
    /// request can settle.
    /// </summary>
    public static void Yes() { SignIn.Shown<ConfirmationDialog>().ConfirmYes(); Engine.Run(3f); }

    /// <summary>
    /// Reads the body of the cloned Popup instance; it fails if no popup is open.
    /// </summary>
    public static string Popup() { return GameObject.Find("Canvas/Popup(Clone)/Body").GetComponent<TMPro.TextMeshProUGUI>().text; }

    /// <summary>
    /// A card missing from the collection counts as 0, so before-and-after comparisons also work
    /// for cards never owned.
    /// </summary>
    public static int Owned(string card) { CodeStage.AntiCheat.ObscuredTypes.ObscuredInt n; return Player.instance.collection.cards.TryGetValue(card, out n) ? (int)n : 0; }

    /// <summary>
    /// Takes its id from NextId and increments it, so every crew made in one session gets a
    /// distinct id. The default Elo of 400 is the baseline the battle test compares against, and
    /// MaxSize 20 matches the "/20" the kick test expects.
    /// </summary>
    public static Crew Make(Session s, string name, int elo = 400)
    {
        var c = new Crew { Id = (int)s.Server.state.NextId++, Name = name, MaxSize = 20, Elo = elo, Creator = "x", Created = DateTime.UtcNow.ToString("s") };
        s.Server.state.Crews.Add(c);
        return c;
    }

    // Another player in a crew, with a defence army of 20 cards.
    public static Account Member(Session s, string name, Crew c, int priv = 0, double daysAway = 0)
    {
        // Twenty entries, matching the 20 items the captain test expects when viewing a member's
        // army.
        var cards = new JsonArray();
        for (int i = 0; i < 20; i++) cards.Add(new JsonObject { ["name"] = "Tusk Brawler" });
        // LastSeen is set daysAway days before now; the join test uses 10 days to make a captain
        // count as away.
        var a = new Account { Name = name, CrewId = c.Id, CrewPriv = priv, LastSeen = DateTime.UtcNow.AddDays(-daysAway),
            Defense = new JsonObject { ["hero"] = new JsonObject { ["name"] = "Grull", ["level"] = 1 }, ["cards"] = cards } };
        // Accounts are keyed by name, so a second Member call with the same name replaces the
        // earlier account.
        s.Server.state.Accounts[name] = a;
        return a;
    }

    // The local player in a crew the server keeps, before the crew scene is entered.
    public static void Join(Session s, Crew c, int priv) { Account me = s.Server.state.Accounts[Player.instance.playerName]; me.CrewId = c.Id; me.CrewPriv = priv; }

    /// <summary>
    /// Adds Tusk Brawler cards until the deck holds 20, then saves it; the duel and crew battle
    /// tests call this before entering the scene.
    /// </summary>
    public static void FullArmy()
    {
        while (Player.instance.deck.cards.Count < 20) Player.instance.deck.Add(Factory.GetCardData("Tusk Brawler"));
        Player.instance.SaveDeck();
    }
}

public class CrewTests
{
    /// <summary>
    /// The local lambda types a name, presses OK, runs two seconds and returns the dialog's error
    /// text. "taken crew" is refused although the stored name is "Taken Crew", so the in-use check
    /// ignores case.
    /// </summary>
    [Fact]
    public void FoundingACrewRefusesShortBadAndTakenNamesChargesTheCostThenSetsOptionsAndInvites()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice");
            Crews.Make(s, "Taken Crew");
            // new Crew() has Id 0, the same CrewId the leave test expects after abandoning, so bob
            // exists only as a crewless player to invite.
            Crews.Member(s, "bob", new Crew());
            Player.instance.gold += 10000;
            Crews.Enter();
            CrewPanel.instance.NewCrewButton();
            Engine.Run(1f);
            NewCrewDialog d = NewCrewDialog.instance;
            // Each call reuses the same dialog instance; a rejected name leaves it open for the
            // next try.
            Func<string, string> found = name => { d.crewName.text = name; d.OkButton(); Engine.Run(2f); return d.errorText.text; };
            Assert.Contains("Crew name must be 5 letters", found("Abc"));
            Assert.Contains("cannot contain the word 'scum'", found("Scumbags"));
            Assert.Contains("Crew name is in use", found("taken crew"));
            found("Alpha Pack");
            Crew mine = s.Server.state.Crews.Single(c => c.Name == "Alpha Pack");
            Assert.Equal(mine.Id, s.Server.state.Accounts["alice"].CrewId);
            // The founder gets rank 2, the rank the other tests give captains through Join and
            // Member.
            Assert.Equal(2, s.Server.state.Accounts["alice"].CrewPriv);
            // The expected 1000 rests on the new player's starting gold plus the 10000 added
            // above, less the founding cost.
            Assert.Equal(1000, (int)Player.instance.gold);
            Assert.Equal("Alpha Pack", ShowCrewPanel.instance.crewName.text);

            Crews.Click("CrewPanel/MyCrew/Options");
            Engine.Run(1f);
            CrewOptions.instance.tagInput.text = "we sail at dawn";
            // Toggling the private button marks the crew private, as the Private assert below
            // shows.
            CrewOptions.instance.privateButton.Toggle();
            Crews.Click("CrewOptions/Ok");
            Engine.Run(2f);
            Assert.Equal("we sail at dawn", mine.Tagline);
            Assert.True(mine.Private);

            Crews.Click("CrewPanel/MyCrew/Options");
            Engine.Run(1f);
            Crews.Click("CrewOptions/Invite");
            InvitePlayersDialog invite = InvitePlayersDialog.instance;
            // Rows 0 and 2 are filled and row 1 is left empty; each row's placeholder then reports
            // that row's own result.
            invite.nameInputs[0].text = "nobody";
            invite.nameInputs[2].text = "bob";
            invite.OkButton();
            Engine.Run(3f);
            Assert.Equal("nobody not found!", invite.placeholders[0].text);
            Assert.Equal("Invite sent!", invite.placeholders[2].text);
            GameServer.Mail m = s.Server.state.Mail.Single(x => x.To == "bob");
            Assert.Equal("crew_invite", m.Type);
            // The invite mail carries the crew id as text in Items.
            Assert.Equal(mine.Id.ToString(), m.Items);
        }
    }

    [Fact]
    public void APlayerJoinsAPublicCrewTakesTheCaptaincyWhenTheLeadersAreAwayAndLeaves()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice");
            Crew c = Crews.Make(s, "Open Crew");
            // A rank-2 member last seen ten days ago; with this captain away, the mutiny button is
            // offered to alice after she joins.
            Crews.Member(s, "cap", c, 2, daysAway: 10);
            Crews.Enter();
            FindCrewPanel find = UnityEngine.Object.FindObjectsOfType<FindCrewPanel>().First();
            Assert.Equal("Open Crew", find.myCrews.Single().crew_name);
            find.itemList.items[0].GetComponent<CrewItem>().JoinButton();
            Engine.Run(3f);
            Assert.Equal(c.Id, s.Server.state.Accounts["alice"].CrewId);
            Assert.True(CrewSceneManager.instance.inCrew);

            Assert.True(ShowCrewPanel.instance.mutinyButton.gameObject.activeSelf);
            // MunityButton is the method's own spelling. After confirming, alice is raised to rank
            // 2.
            ShowCrewPanel.instance.MunityButton();
            Crews.Yes();
            Assert.Equal(2, s.Server.state.Accounts["alice"].CrewPriv);

            CrewSceneManager.instance.SelectMessages();
            // Selecting the Messages tab stores tab index 1 under the "crewtabs" pref.
            Assert.Equal(1, PlayerPrefs.GetInt("crewtabs"));
            CrewSceneManager.instance.SelectCrew();
            Crews.Click("CrewPanel/MyCrew/Options");
            Engine.Run(1f);
            Crews.Click("CrewOptions/Abandon");
            Crews.Yes();
            // Abandoning resets CrewId to 0 and brings back the find panel captured before
            // joining.
            Assert.Equal(0, s.Server.state.Accounts["alice"].CrewId);
            Assert.False(CrewSceneManager.instance.inCrew);
            Assert.True(find.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void TheCrewBoardPostsCleanedTextDeletesByRankAndCrewMailReachesEveryOtherMember()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice");
            Crew c = Crews.Make(s, "Alpha Pack");
            Crews.Member(s, "bob", c);
            Crews.Join(s, c, 0);
            Account bob = s.Server.state.Accounts["bob"];
            // Board posts are stored under "crew" plus the crew id. Post 900 by bob is the one
            // deleted later.
            s.Server.state.Chat["crew" + c.Id] = new System.Collections.Generic.List<Post> { new Post { Id = 900, Name = "bob", Alias = "bob", Time = DateTime.UtcNow.ToString("s"), Body = new JsonObject { ["text"] = "ahoy", ["type"] = 0 } } };
            Crews.Enter();
            Crews.Click("Tabs/Messages");
            Engine.Run(3f);
            MessagesPanel board = MessagesPanel.crewInstance;
            // At rank 0, alice gets no delete button on another member's post.
            Assert.False(board.itemList.items.Single().GetComponent<MessageItem>().deleteButton.activeSelf);
            board.input.text = "hello darn crew";
            // Return sends the input. The stored text has the filtered word replaced by a red row
            // of asterisks.
            Input.Press(KeyCode.Return, false);
            Engine.Run(3f);
            Assert.Equal("hello <color=red>****</color> crew", s.Server.state.Chat["crew" + c.Id].Last().Body["text"].ToString());

            // Swapping ranks on the server changes nothing in the scene until RefreshCrew reloads
            // myMember.
            bob.CrewPriv = 0;
            s.Server.state.Accounts["alice"].CrewPriv = 2;
            CrewSceneManager.instance.RefreshCrew();
            Engine.Run(2f);
            Assert.True(CrewSceneManager.instance.myMember.CanDeletePost(board.itemList.items[0].GetComponent<MessageItem>().myData));
            board.DeleteMessage(board.itemList.items[0].GetComponent<MessageItem>());
            Engine.Run(2f);
            Assert.DoesNotContain(s.Server.state.Chat["crew" + c.Id], p => p.Id == 900);

            CrewSceneManager.instance.SelectCrew();
            Crews.Click("CrewPanel/MyCrew/Mail");
            Engine.Run(1f);
            SendMailDialog mail = SignIn.Shown<SendMailDialog>();
            mail.titleInput.text = "Muster";
            mail.SendButton();
            // Checked with no Engine.Run in between, so the empty-message error is set right away
            // by SendButton.
            Assert.Equal("Please enter a message to send.", mail.errorText.text);
            mail.messageInput.text = "All hands tonight";
            mail.SendButton();
            Engine.Run(2f);
            // Alice and bob are the only members, so the single mail shows that crew mail goes to
            // bob but not back to the sender.
            GameServer.Mail m = s.Server.state.Mail.Single();
            Assert.Equal(("bob", "crew_mail", "All hands tonight"), (m.To, m.Type, m.Msg));
        }
    }

    [Fact]
    public void ACaptainViewsPromotesAndKicksMembersDuelsOneAndSeesTheRankings()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice");
            // Alpha Pack gets Elo 900 and Beta Band 500; the rankings list them in that order.
            Crew c = Crews.Make(s, "Alpha Pack", 900);
            Crews.Make(s, "Beta Band", 500);
            Crews.Member(s, "bob", c);
            // Emptying carol's defence cards lets the duel button be checked only on bob, who
            // keeps his 20 cards.
            Crews.Member(s, "carol", c).Defense["cards"] = new JsonArray();    // carol has no army to duel
            Crews.Join(s, c, 2);
            Crews.FullArmy();
            Crews.Enter();
            // Finds a member row by name in the crew list, so it depends on that list being built
            // when called.
            Func<string, CrewMemberItem> row = name => ShowCrewPanel.instance.itemList.items.Select(i => i.GetComponent<CrewMemberItem>()).Single(i => i.myMember.member_name == name);
            row("carol").ViewMemberButton();
            Engine.Run(2f);
            ViewPlayerDialog.instance.Close();
            row("bob").ViewMemberButton();
            Engine.Run(2f);
            Assert.Equal("bob", ViewPlayerDialog.instance.nameText.text);
            Assert.Equal(20, ViewPlayerDialog.instance.itemList.items.Count);
            Crews.Click("ViewPlayer/Promote");
            // Toggling mate and then quarter and confirming leaves bob at rank 1.
            PromoteDialog.instance.mateButton.Toggle();
            PromoteDialog.instance.quarterButton.Toggle();
            PromoteDialog.instance.OkButton();
            Engine.Run(3f);
            Assert.Equal(1, s.Server.state.Accounts["bob"].CrewPriv);

            row("carol").ViewMemberButton();
            Engine.Run(2f);
            Crews.Click("ViewPlayer/Kick");
            Crews.Yes();
            Assert.Equal(0, s.Server.state.Accounts["carol"].CrewId);
            // After the kick, alice and bob remain, which gives "2/20".
            Assert.Equal("2/20", CrewSceneManager.instance.crewShields.text);

            Crews.Click("Tabs/Rankings");
            Engine.Run(3f);
            LeaderboardDialog ranks = UnityEngine.Object.FindObjectsOfType<LeaderboardDialog>().First();
            Assert.Equal(new[] { "Alpha Pack", "Beta Band" }, ranks.itemList.items.Select(i => i.GetComponent<LeaderboardItem>().nameText.text));
            Assert.Equal("500", ranks.itemList.items[0].GetComponent<LeaderboardItem>().scoreText.text);

            Crews.Click("Tabs/Crew");
            row("bob").ViewMemberButton();
            Engine.Run(2f);
            // The duel button's EventTrigger is enabled for bob; clicking it opens a battle in
            // DIRECT mode.
            Assert.True(ViewPlayerDialog.instance.duelButton.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled);
            Crews.Click("ViewPlayer/Duel");
            Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
            Assert.Equal(GamePlayer.gameModes.DIRECT, GamePlayer.instance.gameMode);
        }
    }

    [Fact]
    public void ACrewBattleNeedsAnOfficerAndFiveMembersThenIsFoughtAndEndsWithResultsAndAChest()
    {
        // Both sessions use the same prefs and data files, so the second one sees what the first
        // saved.
        using (var files = new Files())
        {
            int gold;
            using (var s = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                SignIn.NewPlayer("alice");
                Crew mine = Crews.Make(s, "Alpha Pack"), them = Crews.Make(s, "Beta Band");
                foreach (string n in new[] { "bob", "carol", "dave" }) Crews.Member(s, n, mine);
                Crews.Member(s, "frank", them, 2);
                Crews.Member(s, "gina", them);
                Crews.Join(s, mine, 0);
                Crews.FullArmy();
                Crews.Enter();
                Crews.Click("Tabs/Battles");
                Engine.Run(1f);
                // At rank 0, alice sees this notice and no attack button; she is raised to rank 2
                // and the crew refreshed before attacking.
                Assert.Equal("Your captain or quartermaster can start a crew battle at any time.", CrewBattles.instance.noAttackText.text);
                Assert.False(CrewBattles.instance.attackButton.gameObject.activeSelf);

                s.Server.state.Accounts["alice"].CrewPriv = 2;
                CrewSceneManager.instance.RefreshCrew();
                Engine.Run(2f);
                CrewBattles.instance.Refresh();
                CrewBattles.instance.AttackButton();
                Engine.Run(1f);
                // Alice, bob, carol and dave make four members; erin is added below to reach five.
                Assert.Equal("You must have at least 5 crew members to start a crew battle.", Crews.Popup());
                Crews.Member(s, "erin", mine);
                CrewSceneManager.instance.RefreshCrew();
                Engine.Run(2f);
                CrewBattles.instance.AttackButton();
                Engine.Run(2f);
                // Beta Band is the only crew offered. Confirming it sets each crew's Off and Def
                // opponent and sends crew_battle mail to frank and gina.
                CrewBattles.instance.crewList.items.Single().GetComponent<CrewItem>().JoinButton();
                Crews.Yes();
                Assert.Equal("Beta Band", mine.Off.Crew);
                Assert.Equal("Alpha Pack", them.Def.Crew);
                Assert.Equal(2, s.Server.state.Mail.Count(m => m.Type == "crew_battle" && (m.To == "frank" || m.To == "gina")));

                // A second AttackButton opens ChooseCrewOpponent for the crew already picked;
                // BattleButton starts a CREWOFFENSE battle.
                CrewBattles.instance.AttackButton();
                Engine.Run(2f);
                ChooseCrewOpponent.instance.BattleButton();
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "battle" && GamePlayer.instance));
                Engine.Run(2f);
                Assert.Equal(GamePlayer.gameModes.CREWOFFENSE, GamePlayer.instance.gameMode);
                GamePlayer.instance.IWin();
                Assert.True(SignIn.Until(() => mine.Off.Wins == 1));

                // Moves the server's clock 12.5 hours ahead so its time-based battle handling sees
                // a later time than the battle.
                s.Server.Clock = () => DateTime.UtcNow.AddHours(12.5);
                gold = Player.instance.gold;
                // Up to ten rounds of three seconds, closing any level-up popup or reward window
                // that blocks the way out of the battle scene.
                for (int i = 0; i < 10 && SceneManager.GetActiveScene().name == "battle"; i++)
                {
                    Engine.Run(3f);
                    if (SignIn.Shown<LevelUpPopup>() && SignIn.Shown<LevelUpPopup>().gameObject.activeInHierarchy) SignIn.Shown<LevelUpPopup>().CloseDialog();
                    else if (SignIn.Shown<RewardWindow>() && SignIn.Shown<RewardWindow>().gameObject.activeInHierarchy) SignIn.Shown<RewardWindow>().CloseDialog();
                }
                Assert.True(SignIn.Until(() => SceneManager.GetActiveScene().name == "crew" && CrewSceneManager.instance));
                Assert.True(SignIn.Until(() => CrewRewardsChecker.instance.battleResults.gameObject.activeInHierarchy));
                Assert.Contains("was <color=green>victorious</color>", CrewRewardsChecker.instance.battleResults.resultText.text);
                // A win gives PrevOff a Result of 1 and raises the crew's Elo above the 400 set by
                // Make.
                Assert.Equal(1, mine.PrevOff.Result);
                Assert.True(mine.Elo > 400);
                // Gold is read again just before the chest, so the check below isolates the
                // chest's reward.
                gold = Player.instance.gold;
                Crews.Click("BattleResults/Ok");
                Assert.True(SignIn.Until(() => CrewRewardsChecker.instance.chestDialog.gameObject.activeInHierarchy));
                Crews.Click("ChestPopup/Ok");
                Engine.Run(2f);
                Assert.True(Player.instance.gold > gold);
                // The gold after the chest is kept to compare against the next session.
                gold = Player.instance.gold;
            }
            using (var s = new Session(prefsFile: files.Prefs, dataFile: files.Data))
            {
                // Same clock shift as before. With results and chest already given, entering the
                // crew scene again shows no results and leaves gold unchanged.
                s.Server.Clock = () => DateTime.UtcNow.AddHours(12.5);
                Arena.LogIn("alice");           // the next entry: the result and its chest were given once
                Crews.Enter();
                Engine.Run(2f);
                Assert.False(CrewRewardsChecker.instance.battleResults.gameObject.activeInHierarchy);
                Assert.Equal(gold, (int)Player.instance.gold);
            }
        }
    }

    [Fact]
    public void CrewRewardCardsAreLockedAfterJoiningAndCostGemsAndHonor()
    {
        using (var s = new Session())
        {
            SignIn.NewPlayer("alice");
            Crews.Join(s, Crews.Make(s, "Alpha Pack"), 0);
            // A join time of now keeps the rewards locked; a join time two days back unlocks them
            // once the tab is opened again.
            Player.instance.crewJoinedTimestamp = SystemTime.Now;
            Crews.Enter();
            Crews.Click("Tabs/Rewards");
            Engine.Run(1f);
            CrewRewardsPanel panel = CrewRewardsPanel.instance;
            Assert.True(panel.joinedLock.activeSelf);
            Func<string, CrewRewardItem> item = name => panel.itemList.items.Select(i => i.GetComponent<CrewRewardItem>()).Single(i => i.rewardCard.cardName == name);

            Player.instance.crewJoinedTimestamp = SystemTime.Now.AddDays(-2);
            Crews.Click("Tabs/Crew");
            // Switching away and back makes the Rewards panel re-check the lock.
            Crews.Click("Tabs/Rewards");
            Engine.Run(1f);
            Assert.False(panel.joinedLock.activeSelf);
            item("Night Rider").BuyButton();
            Engine.Run(1f);
            // Night Rider is refused for lack of gems, and the Navigate header says so.
            Assert.Equal("Need more gems!", GameObject.Find("Canvas/Navigate(Clone)/Header").GetComponent<TMPro.TextMeshProUGUI>().text);
            item("Mending Light").BuyButton();
            Engine.Run(1f);
            // Mending Light is refused next for lack of honor, shown in the popup.
            Assert.StartsWith("You do not have enough <sprite=1>", Crews.Popup());

            // With 6 honor, buying Mending Light costs 20 gems and 5 honor, leaving 1 honor, and
            // adds one copy to the collection.
            Player.instance.crewHonor = 6;
            int gems = Player.instance.gems, count = Crews.Owned("Mending Light");
            item("Mending Light").BuyButton();
            Engine.Run(1f);
            Crews.Yes();
            Assert.Equal(gems - 20, (int)Player.instance.gems);
            Assert.Equal(1, (int)Player.instance.crewHonor);
            Assert.Equal("1", CrewSceneManager.instance.playerHonor.text);
            Assert.Equal(count + 1, Crews.Owned("Mending Light"));
        }
    }
}

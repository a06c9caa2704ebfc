/*
 * Builds JSON requests, posts them to the server address and turns each answer into calls on the
 * game's managers and dialogs. Requests made here start from NewRequest, which stamps the current
 * session and player name, and go out through Send, which takes and clears the one-shot target
 * armed by SetResultMessage and runs WaitForRequest as a coroutine on this object. WaitForRequest
 * counts an answer as success only when its error field prints as null, then calls the success
 * callback and target, or else the failure ones with the error text. Sign-in runs get_session or
 * new_user through ApplySession, then get_player through ApplySave; StorePlayerData sends
 * MakeSave's output back, so those two must stay in step field by field.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Client of the game server: sign-in session, save, mail, chat, leaderboards, arena, gauntlet,
/// duels, payments and analytics. Requests go through WWW as JSON with a "cmd"; answers are
/// {"error": null or a message, "result": ...}. Results are handed to the singletons that asked,
/// or to the target armed with SetResultMessage.
/// </summary>
public class ServerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the ServerManager woken most recently is the one reached through it.
    /// </summary>
    public static ServerManager instance;
    /// <summary>
    /// Every request posts to this one address; the cmd field selects what the server does.
    /// </summary>
    public string serverURL;            // the game server's base address; a setting (the host points it at its server)

    /// <summary>
    /// Written by ApplySession from each session answer, cleared at logout, and sent with each
    /// request NewRequest builds.
    /// </summary>
    public string session;
    /// <summary>
    /// Sent as the request's "name" field; NewUser overwrites that field with the name it is given.
    /// </summary>
    public string player_name;
    /// <summary>
    /// Set by ApplySession and cleared at logout; StorePlayerData and BattleEnd send nothing while
    /// it is false.
    /// </summary>
    public bool playerLoggedIn;
    /// <summary>
    /// While it is set, StorePlayerData sends no save.
    /// </summary>
    public bool suspendSavePlayer;      // true while a replay has swapped the player's hero and deck
    /// <summary>
    /// The server's motd text, empty when the session answer carries none.
    /// </summary>
    public string msgofday = string.Empty;
    public bool msgShown;

    // The target armed by SetResultMessage for the next request's outcome.
    GameObject resultTarget;
    /// <summary>
    /// Names of the methods SendMessage calls on the armed target; empty when nothing is armed.
    /// </summary>
    string resultSuccess = string.Empty;
    string resultFail = string.Empty;

    // The whole text of the answer being handled, for the callers that cache it.
    string answerText = string.Empty;

    /// <summary>
    /// Set by SaveAndQuit and consumed by QuitIfAsked once the store has been answered or skipped.
    /// </summary>
    bool quitAfterStore;

    void Awake()
    {
        instance = this;
    }

    //-----------------------------------------------
    //  request helpers
    //-----------------------------------------------

    /// <summary>
    /// A request with its cmd and, as every request after sign-in, the session and player name.
    /// </summary>
    JSONObject NewRequest(string cmd)
    {
        // An OBJECT node, so fields are added by name.
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", cmd);
        // Whatever session the client holds at that moment is sent, also on the requests that open
        // a session.
        json.AddField("session", session);
        json.AddField("name", player_name);
        return json;
    }

    /// <summary>
    /// Sends the request; its answer goes to onSuccess with the result, or to onFailure with the
    /// error text (either may be null). A target armed with SetResultMessage gets this outcome too.
    /// </summary>
    void Send(JSONObject json, Action<JSONObject> onSuccess, Action<string> onFailure)
    {
        // The armed target is copied and then cleared before the request goes out, so it belongs
        // to this request alone; SetResultMessage has to come directly before the call that sends.
        GameObject target = resultTarget;
        string successName = resultSuccess;
        string failName = resultFail;
        resultTarget = null;
        resultSuccess = string.Empty;
        resultFail = string.Empty;

        // The command is read back only to label the log and error lines of the answer.
        string cmd = json.GetField("cmd").str;
        // Each request runs in its own coroutine, so several can be in flight and their answers
        // may arrive in another order than they were sent.
        StartCoroutine(WaitForRequest(cmd, DoJSONRequestOverHTTP(json), onSuccess, onFailure, target, successName, failName));
    }

    /// <summary>
    /// A request whose answer goes only to the given callbacks, for the sign-in client; run it with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator Request(JSONObject json, Action<JSONObject> onSuccess, Action<string> onFailure)
    {
        // A null target is passed, so a target armed with SetResultMessage is left for the next
        // Send.
        return WaitForRequest(json.GetField("cmd").str, DoJSONRequestOverHTTP(json), onSuccess, onFailure, null, null, null);
    }

    IEnumerator WaitForRequest(string cmd, WWW www, Action<JSONObject> onSuccess, Action<string> onFailure, GameObject target, string successName, string failName)
    {
        // Wait until the request returns.
        yield return www;

        string errorMsg;
        JSONObject result = null;
        // A null error means the transfer worked; otherwise the transfer error becomes the failure
        // text and result stays null.
        if (www.error == null)
        {
            MyUtils.Log(cmd + " got request answered: " + www.text, true);

            JSONObject json = new JSONObject(www.text);
            // As in the other managers: a JSON null error prints as the text null, which is the
            // only value that means success; an error string loses its quotes.
            JSONObject error = json.GetField("error");
            // Without an error field the answer counts as unreadable; a string error such as
            // "busy" prints with its quotes, which the trim removes.
            errorMsg = error ? error.ToString().Trim(new char[] { '"' }) : "Unreadable server answer";
            result = json.GetField("result");
        }
        else
        {
            errorMsg = www.error;
        }

        // Anything but the text null, transfer errors included, is a failure.
        if (errorMsg == "null")
        {
            // Stored before the callback runs, so a success callback that reads answerText sees
            // this answer's text; the next success overwrites it.
            answerText = www.text;
            if (onSuccess != null)
            {
                // result is null when the answer has no result field; the GetString and GetInt
                // helpers treat a null object as missing.
                onSuccess(result);
            }
            if (target)
            {
                // SendMessage gets no argument on success and the error text on failure.
                target.SendMessage(successName);
            }
        }
        else
        {
            MyUtils.LogError(cmd + " error: " + errorMsg, false);
            if (onFailure != null)
            {
                onFailure(errorMsg);
            }
            if (target)
            {
                target.SendMessage(failName, errorMsg);
            }
        }
    }

    /// <summary>
    /// A null object, missing field or JSON null give an empty string; a string gives its text,
    /// anything else its printed form without quotes, so the number 42 gives "42".
    /// </summary>
    static string GetString(JSONObject json, string field)
    {
        JSONObject value = json ? json.GetField(field) : null;
        if (value == null || value.IsNull)
        {
            return string.Empty;
        }
        return value.str != null ? value.str : value.ToString().Trim(new char[] { '"' });
    }

    /// <summary>
    /// Numbers sent as strings are parsed, so "12" gives 12 and "abc" the fallback; plain numbers
    /// are read through i and cast to int.
    /// </summary>
    static int GetInt(JSONObject json, string field, int fallback)
    {
        JSONObject value = json ? json.GetField(field) : null;
        if (value == null || value.IsNull)
        {
            return fallback;
        }
        if (value.str != null)
        {
            int parsed;
            return int.TryParse(value.str, out parsed) ? parsed : fallback;
        }
        return (int)value.i;
    }

    static DateTime ParseTime(string text)
    {
        DateTime time;
        // When parsing fails, TryParse leaves the default DateTime, so empty or bad text gives
        // DateTime.MinValue.
        DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
        return time;
    }

    //-----------------------------------------------
    //  sign-in, session, save
    //-----------------------------------------------

    public void GetUserSession()
    {
        MyUtils.Log("opening session for " + player_name);
        // Failures go straight to LoginManager with the error text.
        Send(NewRequest("get_session"), SessionOpened, LoginManager.instance.UserLoadFailed);
    }

    void SessionOpened(JSONObject result)
    {
        // A client too old for the server stops here, before the battle check and
        // UserLoadSucceeded.
        if (!ApplySession(result, true))
        {
            return;
        }
        JSONObject battle = result.GetField("battle_state");
        // The field must be present and not a JSON null for a battle to count as open.
        if (battle && !battle.IsNull)
        {
            // A battle that started and never ended: LoginManager flags the penalty for home.
            LoginManager.instance.FailedBattle(battle);
        }
        LoginManager.instance.UserLoadSucceeded();
    }

    /// <summary>
    /// Takes what the session answer carries: session, server time, message of the day, alias,
    /// seasons and the oldest client allowed. False when this client is too old.
    /// </summary>
    bool ApplySession(JSONObject result, bool setAlias)
    {
        // A missing session field leaves the session empty.
        session = GetString(result, "session");
        playerLoggedIn = true;
        msgofday = GetString(result, "motd");

        // A missing or bad server time gives DateTime.MinValue, which still goes to SystemTime.
        DateTime serverNow = ParseTime(GetString(result, "server_time"));
        SystemTime.Set(serverNow);

        // An account without an alias gets "", which makes LoginManager ask for one.
        string alias = GetString(result, "alias");
        // With setAlias true, from get_session, the alias is always written, even empty; with
        // false, from new_user, only a non-empty alias replaces the one already held.
        if (setAlias || alias != string.Empty)
        {
            Player.instance.displayName = alias;
        }

        string arenaEnd = GetString(result, "arena_season_end");
        if (QuickbattleManager.instance)
        {
            // A season is active only when the answer names its end time.
            QuickbattleManager.instance.seasonActive = arenaEnd != string.Empty;
            QuickbattleManager.instance.seasonEndsTime = ParseTime(arenaEnd);
            QuickbattleManager.instance.serverTime = serverNow;
            // Read right after SystemTime.Set, so serverTime and this stamp mark the same moment.
            QuickbattleManager.instance.timeWhenServerTimeFetched = SystemTime.Now;
        }
        if (CrewManager.instance)
        {
            CrewManager.instance.crewSeasonEnd = ParseTime(GetString(result, "crew_season_end"));
        }

        string minVersion = GetString(result, "min_version");
        float minVer;
        float gameVer;
        // Versions compare as invariant-culture floats, so a game at 1.42 with a minimum of 1.5 is
        // too old; if either fails to parse, the client is let through.
        if (minVersion != string.Empty && float.TryParse(minVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out minVer)
            && float.TryParse(@global.gameVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out gameVer) && gameVer < minVer)
        {
            LoginManager.instance.ClientUpgradeNeeded();
            return false;
        }
        return true;
    }

    public void NewUser(string playerName)
    {
        MyUtils.Log("creating player record for " + playerName);
        JSONObject json = NewRequest("new_user");
        // SetField replaces the name NewRequest put in, so the new record is made under
        // playerName.
        json.SetField("name", playerName);
        Send(json, NewUserMade, LoginManager.instance.NewUserFailed);
    }

    /// <summary>
    /// A new account has no save yet; a fresh draft deck is made only after the session is applied.
    /// </summary>
    void NewUserMade(JSONObject result)
    {
        if (!ApplySession(result, false))
        {
            return;
        }
        LoginManager.instance.NewUserSucceeded();
        Player.instance.InitDraftDeck();
    }

    public void RetrievePlayerData()
    {
        // Failures go to LoginManager before any save is applied.
        Send(NewRequest("get_player"), PlayerDataRetrieved, LoginManager.instance.RetrievePlayerDataFailed);
    }

    void PlayerDataRetrieved(JSONObject result)
    {
        try
        {
            // A missing save field gives null, which ApplySave takes as an empty record.
            ApplySave(result.GetField("save"));
        }
        catch (Exception e)
        {
            // Any exception while applying becomes a retrieve failure with a fixed message, and
            // RetrievedPlayerData is not called.
            MyUtils.LogError("player data could not be applied: " + e);
            LoginManager.instance.RetrievePlayerDataFailed("the saved game could not be read");
            return;
        }
        LoginManager.instance.RetrievedPlayerData();
    }

    public void StorePlayerData()
    {
        // The skipped store still calls QuitIfAsked, so SaveAndQuit quits even when nothing is
        // sent.
        if (suspendSavePlayer || !playerLoggedIn)
        {
            MyUtils.Log("player store skipped - replay running or not signed in");
            QuitIfAsked();
            return;
        }
        // Set before MakeSave runs, so the save records this store's own time.
        Player.instance.lastSaveTime = SystemTime.Now;
        JSONObject json = NewRequest("store_player");
        json.AddField("save", MakeSave());
        // Alias and elo are sent next to the save, outside it; elo is also stored inside it.
        json.AddField("alias", Player.instance.displayName);
        json.AddField("elo", (int)Player.instance.eloScore);
        Send(json, StoreSucceeded, StoreFailedAnswer);
    }

    void StoreSucceeded(JSONObject result)
    {
        // The quit check follows the save manager's own handling on both success and failure.
        PlayerSaveManager.instance.StoreCompleted();
        QuitIfAsked();
    }

    void StoreFailedAnswer(string errorMsg)
    {
        PlayerSaveManager.instance.StoreFailed(errorMsg);
        QuitIfAsked();
    }

    void QuitIfAsked()
    {
        if (quitAfterStore)
        {
            // Cleared before quitting, so one SaveAndQuit quits once.
            quitAfterStore = false;
            Application.Quit();
        }
    }

    public void SaveAndQuit()
    {
        // Set before the store, so the quit follows the store's answer, whether it succeeds or
        // fails, or comes at once when the store is skipped.
        quitAfterStore = true;
        StorePlayerData();
    }

    /// <summary>
    /// Ends the session and the pollers; the caller then goes back to the splash scene to sign in
    /// again.
    /// </summary>
    public void LogoutThenQuit()
    {
        // NewRequest has already read the session, so logout carries the old one even though it is
        // cleared below.
        Send(NewRequest("logout"), null, null);
        MailManager.instance.Stop();
        PlayerSaveManager.instance.Stop();
        QuickbattleManager.instance.Stop();
        playerLoggedIn = false;
        session = string.Empty;
    }

    public void CheckAlias(string alias)
    {
        JSONObject json = NewRequest("check_alias");
        json.AddField("alias", alias);
        // Any failure, whatever its text, is reported as the alias being taken.
        Send(json, result => AliasDialog.instance.AliasOk(), error => AliasDialog.instance.AliasUsed());
    }

    public void KongAuthCheck(string userId, string authToken)
    {
        JSONObject json = NewRequest("kong_auth");
        json.AddField("user_id", userId);
        json.AddField("auth_token", authToken);
        // Only success or failure is passed on; the answer's content is not read.
        Send(json, result => SplashSceneManager.instance.KongAuthSucceeded(), error => SplashSceneManager.instance.KongAuthFailed());
    }

    public void WebLoginCheck(string webToken)
    {
        JSONObject json = NewRequest("web_login");
        json.AddField("token", webToken);
        // User id and alias come from the result, each empty when absent.
        Send(json, result => SplashSceneManager.instance.WebLoginSucceeded(GetString(result, "user_id"), GetString(result, "alias")),
            SplashSceneManager.instance.WebLoginFailed);
    }

    public void GetAccountLinkCode()
    {
        // The link code is read from the result's code field, empty when absent.
        Send(NewRequest("get_link_code"), result => LinkAccountDialog.instance.CodeRetrieved(GetString(result, "code")),
            error => LinkAccountDialog.instance.RetrieveFailed(error));
    }

    public void LinkToAnotherAccount(string linkCode)
    {
        JSONObject json = NewRequest("link_account");
        json.AddField("code", linkCode);
        Send(json, result => LinkEnterCodeDialog.instance.LinkAccountSuccess(), error => LinkEnterCodeDialog.instance.LinkAccountFailed(error));
    }

    //-----------------------------------------------
    //  the save
    //-----------------------------------------------

    static void AddTime(JSONObject json, string field, DateTime time)
    {
        // ToBinary packs ticks and Kind into one long, which GetTime turns back with FromBinary.
        json.AddField(field, time.ToBinary());
    }

    static DateTime GetTime(JSONObject json, string field, DateTime fallback)
    {
        JSONObject value = json.GetField(field);
        // A missing or null field keeps the fallback, which ApplySave passes as the player's
        // current value.
        return value == null || value.IsNull ? fallback : DateTime.FromBinary(value.i);
    }

    static JSONObject IntList(IList<int> values)
    {
        JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
        // A null list gives an empty array.
        for (int i = 0; values != null && i < values.Count; i++)
        {
            // Each number is built from invariant text, so no culture's digit grouping gets in.
            list.Add(new JSONObject(values[i].ToString(CultureInfo.InvariantCulture)));
        }
        return list;
    }

    static List<int> GetIntList(JSONObject json, string field)
    {
        List<int> values = new List<int>();
        // A missing field gives an empty list.
        JSONObject list = json.GetField(field);
        if (list)
        {
            foreach (JSONObject value in list.list)
            {
                values.Add((int)value.i);
            }
        }
        return values;
    }

    /// <summary>
    /// NameCount("X", "num", 3) gives {"name":"X","num":3}; the save and its readers use it with
    /// different count field names.
    /// </summary>
    static JSONObject NameCount(string name, string countField, int count)
    {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("name", name);
        entry.AddField(countField, count);
        return entry;
    }

    static JSONObject CardList(Deck deck)
    {
        JSONObject cards = new JSONObject(JSONObject.Type.ARRAY);
        // Only card names are kept; null entries are skipped and a null deck gives an empty array.
        for (int i = 0; deck != null && deck.cards != null && i < deck.cards.Count; i++)
        {
            if (deck.cards[i] != null)
            {
                JSONObject card = new JSONObject(JSONObject.Type.OBJECT);
                card.AddField("name", deck.cards[i].cardName);
                cards.Add(card);
            }
        }
        return cards;
    }

    // Fills a deck from a deck JSON (cards, eq1, eq2, and name and back when saved).
    static void FillDeck(Deck deck, JSONObject json)
    {
        // The deck is emptied first; names GetCardData does not know are dropped.
        deck.Clear();
        JSONObject cards = json.GetField("cards");
        if (cards)
        {
            foreach (JSONObject card in cards.list)
            {
                CardData data = Factory.GetCardData(GetString(card, "name"));
                if (data != null)
                {
                    deck.Add(data);
                }
            }
        }
        deck.deckName = GetString(json, "deckName");
        // The card back is stored as its enum index, 0 when absent.
        deck.cardBack = (Deck.cardBacks)GetInt(json, "back", 0);
        string eq1 = GetString(json, "eq1");
        string eq2 = GetString(json, "eq2");
        // An empty equipment name leaves the slot null.
        deck.eq1 = eq1 != string.Empty ? EquipmentManager.instance.GetData(eq1) : null;
        deck.eq2 = eq2 != string.Empty ? EquipmentManager.instance.GetData(eq2) : null;
    }

    static HeroData KnownHero(string heroName)
    {
        // Empty or unknown names give null, so callers can fall back to another hero.
        if (heroName != string.Empty && HeroManager.instance.heroes.ContainsKey(heroName))
        {
            return HeroManager.instance.heroes[heroName];
        }
        return null;
    }

    /// <summary>
    /// The player's whole state, the inverse of ApplySave. The server keeps it as sent.
    /// </summary>
    JSONObject MakeSave()
    {
        Player p = Player.instance;
        JSONObject save = new JSONObject(JSONObject.Type.OBJECT);
        // The version is what ApplySave checks to tell a stored save from an empty record, and to
        // spot a save from an older client.
        save.AddField("version", @global.gameVersion);

        save.AddField("gold", p.gold);
        save.AddField("gems", p.gems);
        save.AddField("eloScore", (int)p.eloScore);
        save.AddField("eloBest", p.eloBest);
        save.AddField("bountyXP", (int)p.bountyXP);
        save.AddField("starsCollected", (int)p.starsCollected);
        // Booleans are stored as 1 or 0 and read back as equal to 1.
        save.AddField("fixedDefense", p.fixedDefense ? 1 : 0);
        save.AddField("energy", p.energy);
        // Unlike AddTime, the tick is stored as text; ApplySave reads it with GetString and hands
        // it to CalcEnergyGain.
        save.AddField("energyTick", p.energyTickDateTime.ToBinary().ToString());

        // tourney, coliseum
        save.AddField("tourneyElo", (int)p.tourneyElo);
        save.AddField("tourneyBattlesLeft", (int)p.tourneyBattlesLeft);
        save.AddField("inTourneyID", (int)p.inTourneyID);
        save.AddField("tourneyCacheMisses", (int)p.tourneyCacheMisses);
        save.AddField("coliseumScore", (int)p.coliseumScore);
        save.AddField("coliseumBattlesLeft", (int)p.coliseumBattlesLeft);
        save.AddField("coliseumWins", (int)p.coliseumWins);
        save.AddField("coliseumRank", (int)p.coliseumRank);
        save.AddField("coliseumInProgress", p.coliseumInProgress ? 1 : 0);
        AddTime(save, "coliseumStartTime", p.coliseumStartTime);
        save.AddField("nextColiMission", (int)p.nextColiMission);
        save.AddField("forfeitCount", (int)p.forfeitCount);

        // daily bonus, store, packs, chests
        save.AddField("dailyBonusDays", (int)p.dailyBonusDays);
        AddTime(save, "lastDailyBonusTime", p.lastDailyBonusTime);
        AddTime(save, "storeTickDateTime", p.storeTickDateTime);
        save.AddField("storePackSeed", (int)p.storePackSeed);
        save.AddField("nextStorePackSeed", (int)p.nextStorePackSeed);
        List<int> purchased = new List<int>();
        // Bool arrays are flattened to 0 and 1 lists; ApplySave rebuilds them by testing each
        // entry for 1.
        for (int i = 0; p.storeCardsPurchased != null && i < p.storeCardsPurchased.Length; i++)
        {
            purchased.Add(p.storeCardsPurchased[i] ? 1 : 0);
        }
        save.AddField("storeCardsPurchased", IntList(purchased));
        List<int> packSeeds = new List<int>();
        for (int i = 0; p.nextPackSeed != null && i < p.nextPackSeed.Length; i++)
        {
            packSeeds.Add(p.nextPackSeed[i]);
        }
        save.AddField("nextPackSeed", IntList(packSeeds));
        List<int> chestSeeds = new List<int>();
        for (int i = 0; p.nextChestSeeds != null && i < p.nextChestSeeds.Length; i++)
        {
            chestSeeds.Add(p.nextChestSeeds[i]);
        }
        save.AddField("nextChestSeeds", IntList(chestSeeds));
        save.AddField("timeToEpic", (int)p.timeToEpic);
        save.AddField("timeToLegendary", (int)p.timeToLegendary);
        save.AddField("basicPacksPurchased", (int)p.basicPacksPurchased);
        save.AddField("gemPacksPurchased", (int)p.gemPacksPurchased);
        save.AddField("chestSpotsUnlocked", (int)p.chestSpotsUnlocked);
        save.AddField("arenaChestWins", (int)p.arenaChestWins);
        save.AddField("arenaChestSeed", (int)p.arenaChestSeed);
        AddTime(save, "nextArenaChest", p.nextArenaChest);
        JSONObject chests = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; p.currentChests != null && i < p.currentChests.Length; i++)
        {
            JSONObject chest = new JSONObject(JSONObject.Type.OBJECT);
            // An empty chest slot is stored with an empty name, and a missing unlock time as year
            // 1.
            chest.AddField("name", p.currentChests[i] ? p.currentChests[i].chestName : string.Empty);
            AddTime(chest, "time", p.chestUnlockTimes != null && i < p.chestUnlockTimes.Length ? p.chestUnlockTimes[i] : new DateTime(1, 1, 1));
            chests.Add(chest);
        }
        save.AddField("chests", chests);

        // totals and metrics
        save.AddField("totalGoldGained", (int)p.totalGoldGained);
        save.AddField("totalGemsGained", (int)p.totalGemsGained);
        save.AddField("totalGemsEarned", (int)p.totalGemsEarned);
        save.AddField("totalGoldSpent", (int)p.totalGoldSpent);
        save.AddField("totalGemsSpent", (int)p.totalGemsSpent);
        save.AddField("cardsGained", (int)p.cardsGained);
        save.AddField("cheatCatches", (int)p.cheatCatches);
        save.AddField("cheatMemCatches", (int)p.cheatMemCatches);
        save.AddField("cheatSpeedCatches", (int)p.cheatSpeedCatches);
        save.AddField("botCatches", (int)p.botCatches);
        save.AddField("gemsFromItems", (int)p.gemsFromItems);
        save.AddField("gemsFromPurchases", (int)p.gemsFromPurchases);
        save.AddField("gemsFromLevels", (int)p.gemsFromLevels);
        save.AddField("gemsFromGauntlet", (int)p.gemsFromGauntlet);
        save.AddField("gemsFromMails", (int)p.gemsFromMails);
        save.AddField("gemsFromOther", (int)p.gemsFromOther);
        save.AddField("gemsFromRefunds", (int)p.gemsFromRefunds);
        save.AddField("goldFromMissions", (int)p.goldFromMissions);
        save.AddField("goldFromChests", (int)p.goldFromChests);
        save.AddField("goldFromItems", (int)p.goldFromItems);
        save.AddField("goldFromRevenge", (int)p.goldFromRevenge);
        save.AddField("goldFromArena", (int)p.goldFromArena);
        save.AddField("goldFromCrews", (int)p.goldFromCrews);
        save.AddField("goldFromGauntlet", (int)p.goldFromGauntlet);
        save.AddField("goldFromMails", (int)p.goldFromMails);
        save.AddField("goldFromOther", (int)p.goldFromOther);
        save.AddField("goldFromSacs", (int)p.goldFromSacs);
        save.AddField("xpFromSacs", (int)p.xpFromSacs);
        save.AddField("sessionCount", (int)p.sessionCount);
        save.AddField("spentKreds", (int)p.spentKreds);
        save.AddField("spentCash", (int)p.spentCash);
        save.AddField("battleCount", (int)p.battleCount);

        // crew
        AddTime(save, "prevDefTimestamp", p.prevDefTimestamp);
        AddTime(save, "prevOffTimestamp", p.prevOffTimestamp);
        AddTime(save, "defTimestamp", p.defTimestamp);
        AddTime(save, "offTimestamp", p.offTimestamp);
        AddTime(save, "crewJoinedTimestamp", p.crewJoinedTimestamp);
        save.AddField("defBattlesRemaining", (int)p.defBattlesRemaining);
        save.AddField("defCrewSortSeed", (int)p.defCrewSortSeed);
        save.AddField("nextDefCrewIndex", (int)p.nextDefCrewIndex);
        save.AddField("offBattlesRemaining", (int)p.offBattlesRemaining);
        save.AddField("offCrewSortSeed", (int)p.offCrewSortSeed);
        save.AddField("nextOffCrewIndex", (int)p.nextOffCrewIndex);
        // The "R" format writes a float that parses back to the same value, read with the
        // invariant culture in ApplySave.
        save.AddField("crewGoldBonus", ((float)p.crewGoldBonus).ToString("R", CultureInfo.InvariantCulture));
        save.AddField("awardOffChest", (int)p.awardOffChest);
        save.AddField("awardDefChest", (int)p.awardDefChest);
        save.AddField("crewHonor", (int)p.crewHonor);
        save.AddField("defGlowsRemaining", (int)p.defGlowsRemaining);
        save.AddField("offGlowsRemaining", (int)p.offGlowsRemaining);

        // the rest
        save.AddField("freePremiumHero", (int)p.freePremiumHero);
        AddTime(save, "videoGoldBonusTime", p.videoGoldBonusTime);
        AddTime(save, "videoXPBonusTime", p.videoXPBonusTime);
        List<int> backs = new List<int>();
        for (int i = 0; p.cardBackUnlocked != null && i < p.cardBackUnlocked.Length; i++)
        {
            backs.Add(p.cardBackUnlocked[i] ? 1 : 0);
        }
        save.AddField("cardBackUnlocked", IntList(backs));
        save.AddField("introHelpShown", IntList(p.introHelpShown));
        save.AddField("triggeredHelpShown", IntList(p.triggeredHelpShown));
        save.AddField("rateAppShown", p.rateAppShown ? 1 : 0);
        AddTime(save, "gameStartTime", p.gameStartTime);
        AddTime(save, "lastSaveTime", p.lastSaveTime);
        save.AddField("packReminderThreshhold", p.packReminderThreshhold);

        // collection
        JSONObject collection = new JSONObject(JSONObject.Type.ARRAY);
        foreach (KeyValuePair<ObscuredString, ObscuredInt> card in p.collection.cards)
        {
            // The obscured key and count are converted implicitly to the string and int NameCount
            // takes.
            collection.Add(NameCount(card.Key, "num", card.Value));
        }
        save.AddField("collection", collection);

        // decks and hero slots
        JSONObject decks = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; p.deckSlots != null && i < p.deckSlots.Count; i++)
        {
            Deck slot = p.deckSlots[i];
            JSONObject deck = new JSONObject(JSONObject.Type.OBJECT);
            // Heroes are paired with deck slots by index; a slot beyond the hero list is stored
            // with an empty hero.
            deck.AddField("hero", i < p.heroSlots.Count && p.heroSlots[i] ? p.heroSlots[i].heroName : string.Empty);
            deck.AddField("deckName", slot ? slot.deckName : string.Empty);
            deck.AddField("back", slot ? (int)slot.cardBack : 0);
            deck.AddField("eq1", slot && slot.eq1 ? slot.eq1.equipmentName : string.Empty);
            deck.AddField("eq2", slot && slot.eq2 ? slot.eq2.equipmentName : string.Empty);
            deck.AddField("cards", CardList(slot));
            decks.Add(deck);
        }
        save.AddField("decks", decks);
        save.AddField("selectedDeck", p.selectedDeck);
        save.AddField("selectedHero", p.selectedHero ? p.selectedHero.heroName : string.Empty);
        // The draft is written only when a draft deck exists, and ApplySave reads it only when
        // present.
        if (p.draftDeck)
        {
            JSONObject draft = new JSONObject(JSONObject.Type.OBJECT);
            draft.AddField("hero", p.draftHero ? p.draftHero.heroName : string.Empty);
            draft.AddField("level", p.draftHero ? p.draftHero.level : 0);
            draft.AddField("cards", CardList(p.draftDeck));
            save.AddField("draft", draft);
        }

        // heroes
        JSONObject heroes = new JSONObject(JSONObject.Type.ARRAY);
        // Only unlocked heroes are written; each one's refunded flag goes along as 1 or 0.
        foreach (HeroData hero in HeroManager.instance.GetUnlockedHeroes())
        {
            JSONObject entry = NameCount(hero.heroName, "xp", hero.xp);
            entry.AddField("refunded", hero.refunded ? 1 : 0);
            heroes.Add(entry);
        }
        save.AddField("heroes", heroes);

        // mission groups
        JSONObject missions = new JSONObject(JSONObject.Type.ARRAY);
        for (int g = 0; MissionManager.instance.missionGroups != null && g < MissionManager.instance.missionGroups.Count; g++)
        {
            MissionGroup group = MissionManager.instance.missionGroups[g];
            // The index field carries the group's last completed mission.
            JSONObject entry = NameCount(group.groupName, "index", group.lastCompletedMission);
            entry.AddField("rank", group.completeRank);
            entry.AddField("reduced", group.reducedDifficulty);
            missions.Add(entry);
        }
        save.AddField("missions", missions);

        // challenges
        JSONObject challenges = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; ChallengeManager.instance.allChallenges != null && i < ChallengeManager.instance.allChallenges.Count; i++)
        {
            Challenge challenge = ChallengeManager.instance.allChallenges[i];
            JSONObject entry = NameCount(challenge.challengeName, "steps", challenge.stepsCompleted);
            entry.AddField("complete", challenge.challengeComplete ? 1 : 0);
            entry.AddField("awarded", challenge.challengeAwarded ? 1 : 0);
            challenges.Add(entry);
        }
        save.AddField("challenges", challenges);

        // treasures and equipment
        JSONObject treasures = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; TreasureManager.instance.items != null && i < TreasureManager.instance.items.Count; i++)
        {
            InventoryItem item = TreasureManager.instance.items[i];
            JSONObject entry = NameCount(item.itemName, "num", item.itemCount);
            entry.AddField("seed", (int)item.nextOpenSeed);
            treasures.Add(entry);
        }
        save.AddField("treasures", treasures);
        // Equipment is stored as EquipmentManager's own JSON and handed back to its LoadFromJSON.
        save.AddField("equipment", EquipmentManager.instance.GetSaveData());

        return save;
    }

    /// <summary>
    /// Restores what MakeSave wrote. An empty save (a record made by NewUser and never stored)
    /// leaves the player empty, which sends LoginManager to general creation.
    /// </summary>
    void ApplySave(JSONObject save)
    {
        Player p = Player.instance;
        // Only a draft deck parented under the player is destroyed before a fresh one is made, so
        // repeated sign-ins don't stack them.
        if (p.draftDeck && p.draftDeck.transform.parent == p.transform)
        {
            Destroy(p.draftDeck.gameObject);
        }
        p.InitDraftDeck();
        // A record without a version stops here, after the fresh draft deck, and the rest of the
        // player is left as it was.
        if (save == null || save.IsNull || !save.HasField("version"))
        {
            return;
        }

        p.SetGold(GetInt(save, "gold", 0));
        p.SetGems(GetInt(save, "gems", 0));
        // Without a saved score, elo starts at the player's startingElo.
        p.eloScore = GetInt(save, "eloScore", p.startingElo);
        p.eloBest = GetInt(save, "eloBest", p.startingElo);
        p.bountyXP = GetInt(save, "bountyXP", 0);
        p.starsCollected = GetInt(save, "starsCollected", 0);
        p.fixedDefense = GetInt(save, "fixedDefense", 0) == 1;

        p.tourneyElo = GetInt(save, "tourneyElo", 0);
        p.tourneyBattlesLeft = GetInt(save, "tourneyBattlesLeft", 0);
        p.inTourneyID = GetInt(save, "inTourneyID", 0);
        p.tourneyCacheMisses = GetInt(save, "tourneyCacheMisses", 0);
        p.coliseumScore = GetInt(save, "coliseumScore", 0);
        p.coliseumBattlesLeft = GetInt(save, "coliseumBattlesLeft", 0);
        p.coliseumWins = GetInt(save, "coliseumWins", 0);
        p.coliseumRank = GetInt(save, "coliseumRank", 0);
        p.coliseumInProgress = GetInt(save, "coliseumInProgress", 0) == 1;
        // Each time field falls back to the value the player already holds.
        p.coliseumStartTime = GetTime(save, "coliseumStartTime", p.coliseumStartTime);
        p.nextColiMission = GetInt(save, "nextColiMission", 0);
        p.forfeitCount = GetInt(save, "forfeitCount", 0);

        p.dailyBonusDays = GetInt(save, "dailyBonusDays", 0);
        p.lastDailyBonusTime = GetTime(save, "lastDailyBonusTime", p.lastDailyBonusTime);
        p.storeTickDateTime = GetTime(save, "storeTickDateTime", p.storeTickDateTime);
        p.storePackSeed = GetInt(save, "storePackSeed", 0);
        p.nextStorePackSeed = GetInt(save, "nextStorePackSeed", 0);
        List<int> purchased = GetIntList(save, "storeCardsPurchased");
        p.storeCardsPurchased = new bool[purchased.Count];
        for (int i = 0; i < purchased.Count; i++)
        {
            p.storeCardsPurchased[i] = purchased[i] == 1;
        }
        List<int> packSeeds = GetIntList(save, "nextPackSeed");
        // Seed arrays are at least maxPackIDs long; slots past the saved ones get new seeds, so 3
        // saved with a maximum of 5 gives 3 restored and 2 fresh.
        p.nextPackSeed = new ObscuredInt[Math.Max(packSeeds.Count, @global.maxPackIDs)];
        for (int i = 0; i < p.nextPackSeed.Length; i++)
        {
            p.nextPackSeed[i] = i < packSeeds.Count ? packSeeds[i] : MyUtils.GetSeed();
        }
        // Read before the chest seeds because it sizes that array; 4 when absent.
        p.chestSpotsUnlocked = GetInt(save, "chestSpotsUnlocked", 4);
        List<int> chestSeeds = GetIntList(save, "nextChestSeeds");
        p.nextChestSeeds = new ObscuredInt[Math.Max(chestSeeds.Count, (int)p.chestSpotsUnlocked)];
        for (int i = 0; i < p.nextChestSeeds.Length; i++)
        {
            p.nextChestSeeds[i] = i < chestSeeds.Count ? chestSeeds[i] : MyUtils.GetSeed();
        }
        p.timeToEpic = GetInt(save, "timeToEpic", 0);
        p.timeToLegendary = GetInt(save, "timeToLegendary", 0);
        p.basicPacksPurchased = GetInt(save, "basicPacksPurchased", 0);
        p.gemPacksPurchased = GetInt(save, "gemPacksPurchased", 0);
        p.arenaChestWins = GetInt(save, "arenaChestWins", 0);
        p.arenaChestSeed = GetInt(save, "arenaChestSeed", 0);
        p.nextArenaChest = GetTime(save, "nextArenaChest", p.nextArenaChest);
        // Chests are cleared, then restored up to the shorter of the saved list and the player's
        // chest array.
        p.ClearChests();
        JSONObject chests = save.GetField("chests");
        for (int i = 0; chests && i < chests.list.Count && i < p.currentChests.Length; i++)
        {
            string chestName = GetString(chests.list[i], "name");
            p.currentChests[i] = chestName != string.Empty ? Factory.GetChest(chestName) : null;
            p.chestUnlockTimes[i] = GetTime(chests.list[i], "time", new DateTime(1, 1, 1));
        }

        p.totalGoldGained = GetInt(save, "totalGoldGained", 0);
        p.totalGemsGained = GetInt(save, "totalGemsGained", 0);
        p.totalGemsEarned = GetInt(save, "totalGemsEarned", 0);
        p.totalGoldSpent = GetInt(save, "totalGoldSpent", 0);
        p.totalGemsSpent = GetInt(save, "totalGemsSpent", 0);
        p.cardsGained = GetInt(save, "cardsGained", 0);
        p.cheatCatches = GetInt(save, "cheatCatches", 0);
        p.cheatMemCatches = GetInt(save, "cheatMemCatches", 0);
        p.cheatSpeedCatches = GetInt(save, "cheatSpeedCatches", 0);
        p.botCatches = GetInt(save, "botCatches", 0);
        p.gemsFromItems = GetInt(save, "gemsFromItems", 0);
        p.gemsFromPurchases = GetInt(save, "gemsFromPurchases", 0);
        p.gemsFromLevels = GetInt(save, "gemsFromLevels", 0);
        p.gemsFromGauntlet = GetInt(save, "gemsFromGauntlet", 0);
        p.gemsFromMails = GetInt(save, "gemsFromMails", 0);
        p.gemsFromOther = GetInt(save, "gemsFromOther", 0);
        p.gemsFromRefunds = GetInt(save, "gemsFromRefunds", 0);
        p.goldFromMissions = GetInt(save, "goldFromMissions", 0);
        p.goldFromChests = GetInt(save, "goldFromChests", 0);
        p.goldFromItems = GetInt(save, "goldFromItems", 0);
        p.goldFromRevenge = GetInt(save, "goldFromRevenge", 0);
        p.goldFromArena = GetInt(save, "goldFromArena", 0);
        p.goldFromCrews = GetInt(save, "goldFromCrews", 0);
        p.goldFromGauntlet = GetInt(save, "goldFromGauntlet", 0);
        p.goldFromMails = GetInt(save, "goldFromMails", 0);
        p.goldFromOther = GetInt(save, "goldFromOther", 0);
        p.goldFromSacs = GetInt(save, "goldFromSacs", 0);
        p.xpFromSacs = GetInt(save, "xpFromSacs", 0);
        p.sessionCount = GetInt(save, "sessionCount", 0);
        p.spentKreds = GetInt(save, "spentKreds", 0);
        p.spentCash = GetInt(save, "spentCash", 0);
        p.battleCount = GetInt(save, "battleCount", 0);

        p.prevDefTimestamp = GetTime(save, "prevDefTimestamp", p.prevDefTimestamp);
        p.prevOffTimestamp = GetTime(save, "prevOffTimestamp", p.prevOffTimestamp);
        p.defTimestamp = GetTime(save, "defTimestamp", p.defTimestamp);
        p.offTimestamp = GetTime(save, "offTimestamp", p.offTimestamp);
        p.crewJoinedTimestamp = GetTime(save, "crewJoinedTimestamp", p.crewJoinedTimestamp);
        p.defBattlesRemaining = GetInt(save, "defBattlesRemaining", 0);
        p.defCrewSortSeed = GetInt(save, "defCrewSortSeed", 0);
        p.nextDefCrewIndex = GetInt(save, "nextDefCrewIndex", 0);
        p.offBattlesRemaining = GetInt(save, "offBattlesRemaining", 0);
        p.offCrewSortSeed = GetInt(save, "offCrewSortSeed", 0);
        p.nextOffCrewIndex = GetInt(save, "nextOffCrewIndex", 0);
        float crewGoldBonus;
        // A missing or bad value leaves the bonus at 0.
        float.TryParse(GetString(save, "crewGoldBonus"), NumberStyles.Float, CultureInfo.InvariantCulture, out crewGoldBonus);
        p.crewGoldBonus = crewGoldBonus;
        p.awardOffChest = GetInt(save, "awardOffChest", 0);
        p.awardDefChest = GetInt(save, "awardDefChest", 0);
        p.crewHonor = GetInt(save, "crewHonor", 0);
        p.defGlowsRemaining = GetInt(save, "defGlowsRemaining", 0);
        p.offGlowsRemaining = GetInt(save, "offGlowsRemaining", 0);

        p.freePremiumHero = GetInt(save, "freePremiumHero", 0);
        p.videoGoldBonusTime = GetTime(save, "videoGoldBonusTime", p.videoGoldBonusTime);
        p.videoXPBonusTime = GetTime(save, "videoXPBonusTime", p.videoXPBonusTime);
        List<int> backs = GetIntList(save, "cardBackUnlocked");
        // The array holds at least one entry with index 0 set true first; the saved values then
        // overwrite from index 0, so that true is kept only when no list was saved.
        p.cardBackUnlocked = new bool[Math.Max(backs.Count, 1)];
        p.cardBackUnlocked[0] = true;
        for (int i = 0; i < backs.Count; i++)
        {
            p.cardBackUnlocked[i] = backs[i] == 1;
        }
        p.introHelpShown = GetIntList(save, "introHelpShown");
        p.triggeredHelpShown = GetIntList(save, "triggeredHelpShown");
        p.rateAppShown = GetInt(save, "rateAppShown", 0) == 1;
        p.gameStartTime = GetTime(save, "gameStartTime", p.gameStartTime);
        p.lastSaveTime = GetTime(save, "lastSaveTime", p.lastSaveTime);
        p.packReminderThreshhold = GetInt(save, "packReminderThreshhold", p.packReminderThreshhold);

        // collection
        p.collection.cards.Clear();
        // The collection and its type count are rebuilt from the saved entries alone.
        p.collection.cardTypeCount = 0;
        JSONObject collection = save.GetField("collection");
        for (int i = 0; collection && i < collection.list.Count; i++)
        {
            p.collection.Add(GetString(collection.list[i], "name"), GetInt(collection.list[i], "num", 0), false);
        }

        // heroes, before the hero slots that point at them
        JSONObject heroes = save.GetField("heroes");
        for (int i = 0; heroes && i < heroes.list.Count; i++)
        {
            HeroManager.instance.HeroLoaded(GetString(heroes.list[i], "name"), GetInt(heroes.list[i], "xp", 0), GetInt(heroes.list[i], "refunded", 0) == 1);
        }

        // decks and hero slots
        JSONObject decks = save.GetField("decks");
        // An empty or unknown selected hero falls back to the default hero.
        HeroData selected = KnownHero(GetString(save, "selectedHero"));
        if (selected == null)
        {
            selected = HeroManager.instance.GetDefaultHero();
        }
        p.selectedHero = selected;
        // Decks an earlier sign-in made are dropped; the content's own deck assets are left alone.
        for (int i = 0; p.deckSlots != null && i < p.deckSlots.Count; i++)
        {
            if (p.deckSlots[i] && p.deckSlots[i].transform.parent == p.transform)
            {
                Destroy(p.deckSlots[i].gameObject);
            }
        }
        // One slot per saved deck, at least 1, or 2 when the save has no decks field; a save with
        // 3 decks gives 3 slots.
        p.maxDeckSlots = decks ? Math.Max(decks.list.Count, 1) : 2;
        p.InitDecks();
        for (int i = 0; decks && i < decks.list.Count; i++)
        {
            FillDeck(p.deckSlots[i], decks.list[i]);
            HeroData slotHero = KnownHero(GetString(decks.list[i], "hero"));
            // A slot whose hero is unknown takes the selected hero.
            p.heroSlots[i] = slotHero ? slotHero : selected;
        }
        // The selected deck is clamped into the slot range, so 5 with 3 slots loads slot 2 and -1
        // loads slot 0.
        p.LoadDeck(Math.Min(Math.Max(GetInt(save, "selectedDeck", 0), 0), p.deckSlots.Count - 1));

        // the draft deck and hero
        JSONObject draft = save.GetField("draft");
        if (draft)
        {
            FillDeck(p.draftDeck, draft);
            p.draftDeck.name = "Draft Deck";
            HeroData draftPrefab = KnownHero(GetString(draft, "hero"));
            // The draft hero is replaced only when the saved name is known; the old one under the
            // player is destroyed first.
            if (draftPrefab)
            {
                if (p.draftHero && p.draftHero.transform.parent == p.transform)
                {
                    Destroy(p.draftHero.gameObject);
                }
                p.draftHero = HeroManager.instance.MakeHero(draftPrefab.heroName);
                p.draftHero.transform.SetParent(p.transform);
                // The draft hero's level defaults to 1 when absent.
                p.draftHero.level = GetInt(draft, "level", 1);
                p.draftHero.ConfigureSpecials();
            }
        }

        // mission groups
        JSONObject missions = save.GetField("missions");
        for (int i = 0; missions && i < missions.list.Count; i++)
        {
            JSONObject group = missions.list[i];
            // A missing index or reduced value is passed as -1, a missing rank as 0.
            MissionManager.instance.SetMissionIndex(GetString(group, "name"), GetInt(group, "index", -1), GetInt(group, "rank", 0), GetInt(group, "reduced", -1));
        }

        // challenges
        JSONObject challenges = save.GetField("challenges");
        for (int i = 0; challenges && i < challenges.list.Count; i++)
        {
            string challengeName = GetString(challenges.list[i], "name");
            ChallengeManager.instance.SetSteps(challengeName, GetInt(challenges.list[i], "steps", 0));
            // Completion and award flags are set on every challenge with that name.
            foreach (Challenge challenge in ChallengeManager.instance.allChallenges)
            {
                if (challenge.challengeName == challengeName)
                {
                    challenge.challengeComplete = GetInt(challenges.list[i], "complete", 0) == 1;
                    challenge.challengeAwarded = GetInt(challenges.list[i], "awarded", 0) == 1;
                }
            }
        }

        // treasures and equipment
        TreasureManager.instance.Clear();
        JSONObject treasures = save.GetField("treasures");
        for (int i = 0; treasures && i < treasures.list.Count; i++)
        {
            TreasureManager.instance.AddNewItem(GetString(treasures.list[i], "name"), GetInt(treasures.list[i], "num", 0), GetInt(treasures.list[i], "seed", 0));
        }
        JSONObject equipment = save.GetField("equipment");
        if (equipment)
        {
            EquipmentManager.instance.LoadFromJSON(equipment);
        }

        // energy, counted on from the last tick with the server's clock
        p.energy = GetInt(save, "energy", p.maxEnergy);
        string energyTick = GetString(save, "energyTick");
        if (energyTick != string.Empty)
        {
            p.CalcEnergyGain(energyTick);
        }

        // data from older clients
        float savedVersion;
        float gameVersion;
        float.TryParse(GetString(save, "version"), NumberStyles.Float, CultureInfo.InvariantCulture, out savedVersion);
        float.TryParse(@global.gameVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out gameVersion);
        // An unparseable saved version counts as 0, so a game version that parses above it sends
        // the patcher from 0.
        if (savedVersion < gameVersion)
        {
            ClientPatcher.Patch(savedVersion);
        }
    }

    //-----------------------------------------------
    //  pollers, mail, chat, leaderboards, payments
    //-----------------------------------------------

    /// <summary>
    /// Arms the outcome of the next request: target gets successMethod, or failMethod with the
    /// error text.
    /// </summary>
    public void SetResultMessage(GameObject target, string successMethod, string failMethod)
    {
        // The arming holds until the next Send, which consumes and clears it.
        resultTarget = target;
        resultSuccess = successMethod;
        resultFail = failMethod;
    }

    public void CheckMail()
    {
        // There is no failure handler, so a failed count only reaches the log.
        Send(NewRequest("mail_count"), MailCounted, null);
    }

    void MailCounted(JSONObject result)
    {
        // Each successful count marks the mail service as started before the counts are handed
        // over.
        MailManager.instance.serviceStarted = true;
        MailManager.instance.HasMail(GetInt(result, "num_mail", 0), GetInt(result, "num_unopened", 0));
    }

    public void GetMail()
    {
        // The mail list in the result goes to MailManager as received.
        Send(NewRequest("get_mail"), result => MailManager.instance.MailRecieved(result.GetField("mail")), null);
    }

    public void MarkMailOpened(string mailId)
    {
        JSONObject json = NewRequest("open_mail");
        // The id is sent under the field name "id"; deletion below uses the same field.
        json.AddField("id", mailId);
        // The opened mail's attachments are credited once the server has marked it.
        Send(json, result => MailManager.instance.CreditStuff(), null);
    }

    public void DeleteMail(string mailId)
    {
        JSONObject json = NewRequest("delete_mail");
        json.AddField("id", mailId);
        Send(json, null, null);
    }

    public void SendMail(string userTo, string title, string message, string mailType)
    {
        JSONObject json = NewRequest("send_mail");
        json.AddField("user_to", userTo);
        json.AddField("title", title);
        json.AddField("msg", message);
        json.AddField("type", mailType);
        // The dialog gets only success or the error text.
        Send(json, result => SendMailDialog.instance.SendMailSuccess(), error => SendMailDialog.instance.SendMailFailure(error));
    }

    public void GetMessages(int all, int room)
    {
        JSONObject json = NewRequest("get_msgs");
        json.AddField("all", all);
        json.AddField("room", room);
        Send(json, MessagesRetrieved, error =>
        {
            if (MessagesPanel.popupInstance)
            {
                MessagesPanel.popupInstance.MessagesFailed(error);
            }
        });
    }

    void MessagesRetrieved(JSONObject result)
    {
        // The panel open when the answer arrives gets it; with none open it is dropped.
        MessagesPanel panel = MessagesPanel.popupInstance;
        // A missing result or posts field means nothing is shown.
        JSONObject posts = result ? result.GetField("posts") : null;
        if (!panel || !posts)
        {
            return;
        }
        List<MessageData> messages = new List<MessageData>();
        foreach (JSONObject post in posts.list)
        {
            MessageData message = Instantiate(panel.messageDataPrefab) as MessageData;
            // The id may come as a number or a string; its printed form is stripped of quotes and
            // parsed, so "17" in quotes gives 17.
            message.id = long.Parse(post.GetField("id").ToString().Trim(new char[] { '"' }));
            message.sender_name = post.GetField("name").str;
            message.sender_alias = post.GetField("alias").str;
            // The timestamp is parsed with the current culture; a failure leaves the default time.
            DateTime.TryParse(post.GetField("timestamp").str, out message.timeStamp);
            message.postObj = post.GetField("post");
            messages.Add(message);
        }
        panel.MessagesRecieved(messages);
    }

    public void PostMessage(JSONObject post, int room)
    {
        JSONObject json = NewRequest("post_msg");
        json.AddField("room", room);
        json.AddField("post", post);
        Send(json, result =>
        {
            // The panel is told only when it is still open and the answer carries an id.
            if (MessagesPanel.popupInstance && result && result.HasField("id"))
            {
                MessagesPanel.popupInstance.MessagePostSucceeded(long.Parse(result.GetField("id").ToString().Trim(new char[] { '"' })));
            }
        }, error =>
        {
            if (MessagesPanel.popupInstance)
            {
                MessagesPanel.popupInstance.MessagePostFailed(error);
            }
        });
    }

    public void GetLeaderboard(int num, int top)
    {
        JSONObject json = NewRequest("get_leader");
        json.AddField("num", num);
        json.AddField("top", top);
        // Both lists are asked for at once; the answer says which one it is.
        Send(json, result => LeaderboardManager.instance.GetLeaderboardSuccess(GetInt(result, "top", 0) == 1, result.GetField("ranking")),
            LeaderboardManager.instance.GetLeaderboardFailed);
    }

    public void GetDuels(int maxDuels)
    {
        JSONObject json = NewRequest("get_duels");
        json.AddField("num", maxDuels);
        Send(json, result =>
        {
            // Each answer adds duels to what DuelsManager holds; nothing is cleared here.
            foreach (JSONObject duel in result.GetField("duels").list)
            {
                DuelsManager.instance.AddDuel(MakeDuel(duel));
            }
        }, null);
    }

    public void TopBattles(int maxBattles)
    {
        JSONObject json = NewRequest("top_battles");
        json.AddField("num", maxBattles);
        Send(json, result =>
        {
            foreach (JSONObject duel in result.GetField("duels").list)
            {
                TopBattlesManager.instance.AddDuel(MakeDuel(duel));
            }
        }, null);
    }

    /// <summary>
    /// A DuelData with its own hero and deck copies, parented under the duel object.
    /// </summary>
    DuelData MakeDuel(JSONObject json)
    {
        // Each duel gets its own GameObject; heroes and decks are parented under it, so destroying
        // that object takes them with it.
        DuelData duel = new GameObject("Duel").AddComponent<DuelData>();
        duel.duelID = GetInt(json, "id", 0);
        duel.attackerName = GetString(json, "attacker");
        duel.attackerNameAlias = GetString(json, "attacker_alias");
        duel.defenderName = GetString(json, "defender");
        duel.defenderNameAlias = GetString(json, "defender_alias");
        duel.attackerElo = GetInt(json, "attacker_elo", 0);
        duel.defenderElo = GetInt(json, "defender_elo", 0);
        duel.battleSeed = GetInt(json, "seed", 0);
        duel.winResult = GetInt(json, "win", 0) == 1;
        duel.attackerHero = MakeDeckHero(json.GetField("attacker_deck"), duel.transform);
        duel.defenderHero = MakeDeckHero(json.GetField("defender_deck"), duel.transform);
        duel.attackerDeck = MakeDeck(json.GetField("attacker_deck"), duel.transform);
        duel.defenderDeck = MakeDeck(json.GetField("defender_deck"), duel.transform);
        return duel;
    }

    static HeroData MakeDeckHero(JSONObject deck, Transform parent)
    {
        JSONObject heroObject = deck ? deck.GetField("hero") : null;
        // A deck without a hero, or with one HeroManager doesn't know, gives no hero.
        if (!heroObject || KnownHero(GetString(heroObject, "name")) == null)
        {
            return null;
        }
        HeroData hero = HeroManager.instance.MakeHero(GetString(heroObject, "name"));
        hero.transform.SetParent(parent);
        hero.level = GetInt(heroObject, "level", 1);
        hero.ConfigureSpecials();
        return hero;
    }

    static Deck MakeDeck(JSONObject json, Transform parent)
    {
        // A deck is made from the prefab even when the JSON is null, and is then left empty.
        Deck deck = Instantiate(Player.instance.newDeckPrefab);
        deck.transform.SetParent(parent);
        if (json && !json.IsNull)
        {
            FillDeck(deck, json);
        }
        return deck;
    }

    public void PaywallGetState()
    {
        // A missing state reads as 999; a failed request is reported as state -1 with the error
        // text.
        Send(NewRequest("paywall_state"), result => PaymentWallCheck.instance.PaywallStatus(GetInt(result, "state", 999), GetInt(result, "amount", 0),
            GetString(result, "product"), GetString(result, "error")), error => PaymentWallCheck.instance.PaywallStatus(-1, 0, string.Empty, error));
    }

    public void PaywallCharge(int amount, string productName, string price)
    {
        JSONObject json = NewRequest("paywall_charge");
        json.AddField("amount", amount);
        json.AddField("product", productName);
        json.AddField("price", price);
        // The charge is sent without callbacks; only the log sees its answer.
        Send(json, null, null);
    }

    public void ValidateReceipt(string store, string base64Receipt)
    {
        JSONObject json = NewRequest("validate_receipt");
        json.AddField("store", store);
        json.AddField("receipt", base64Receipt);
        // The store scene learns of success or the error text.
        Send(json, result => StoreSceneManager.instance.MobilePurchaseComplete(), error => StoreSceneManager.instance.MobilePurchaseFailed(error));
    }

    /// <summary>
    /// Bookkeeping the server only records: purchases, combinations, battle results, platform
    /// items and referrals.
    /// </summary>
    void LogEvent(string eventName, string details)
    {
        JSONObject json = NewRequest("log");
        json.AddField("event", eventName);
        json.AddField("details", details);
        // No callbacks: the outcome shows only in the log.
        Send(json, null, null);
    }

    public void KongConsume(int itemInstanceId)
    {
        LogEvent("kong_consume", itemInstanceId.ToString());
    }

    public void RedeemReferral()
    {
        LogEvent("referral", Player.instance.playerName);
    }

    public void LogPurchase(string itemName, int amount, string details = "")
    {
        // LogPurchase("Gems", 3) records "Gems x3 " with a trailing space when no details are
        // given.
        LogEvent("purchase", itemName + " x" + amount + " " + details);
    }

    public void LogCombinator(string card1, string card2, string card3, string card4, string result, int gemPrice, int goldPrice)
    {
        LogEvent("combinator", card1 + ", " + card2 + ", " + card3 + ", " + card4 + " -> " + result + " (" + gemPrice + " gems, " + goldPrice + " gold)");
    }

    public void TrackWinnerLoser(string winnerName, string loserName, string battleType)
    {
        LogEvent("battle", battleType + ": " + winnerName + " beat " + loserName);
    }

    //-----------------------------------------------
    //  arena, gauntlet, tourney, battle
    //-----------------------------------------------

    public void GetMissionsMinMax(int minElo, int maxElo, int numOpponents)
    {
        JSONObject json = NewRequest("get_opps");
        json.AddField("min_elo", minElo);
        json.AddField("max_elo", maxElo);
        json.AddField("num", numOpponents);
        Send(json, result =>
        {
            // The whole answer is cached; QuickbattleManager reads it back for 15 minutes.
            PlayerPrefs.SetString(Player.instance.playerName + "_ArenaData", answerText);
            // The time is written with the current culture's default DateTime format.
            PlayerPrefs.SetString(Player.instance.playerName + "_ArenaTime", SystemTime.Now.ToString());
            // The opponents are parsed from the same text that was just cached, so a read from the
            // cache gives the same list.
            QuickbattleManager.instance.AddMissions(ParseMissionString(answerText), string.Empty, true);
        }, error => QuickbattleManager.instance.AddMissions(new List<MissionData>(), error, true));
    }

    /// <summary>
    /// Opponents from a whole answer text, as TourneyManager.ParseTourneyOpponentsText reads them.
    /// Bad text gives an empty list.
    /// </summary>
    public List<MissionData> ParseMissionString(string responseText)
    {
        List<MissionData> results = new List<MissionData>();
        JSONObject json = new JSONObject(responseText);
        JSONObject error = json.GetField("error");
        JSONObject result = json.GetField("result");
        // The error must print as the text null, and the result must hold a missions field;
        // anything else gives the empty list.
        if (!error || error.ToString() != "null" || !result || !result.HasField("missions"))
        {
            return results;
        }
        foreach (JSONObject jsonMission in result.GetField("missions").list)
        {
            MissionData mission = Instantiate(QuickbattleManager.instance.missionDataPrefab);
            mission.opponentName = GetString(jsonMission, "name");
            // Without an alias the opponent's name is shown.
            mission.opponentDisplayName = jsonMission.HasField("alias") ? GetString(jsonMission, "alias") : mission.opponentName;
            mission.eloScore = GetInt(jsonMission, "elo", 0);
            mission.isBot = false;
            JSONObject deck = jsonMission.GetField("deck");
            if (deck)
            {
                string eq1 = GetString(deck, "eq1");
                string eq2 = GetString(deck, "eq2");
                if (eq1 != string.Empty)
                {
                    mission.eq1 = EquipmentManager.instance.GetData(eq1);
                }
                if (eq2 != string.Empty)
                {
                    mission.eq2 = EquipmentManager.instance.GetData(eq2);
                }
                JSONObject hero = deck.GetField("hero");
                if (hero)
                {
                    // An unknown hero leaves the opponent hero null.
                    mission.opponentHero = KnownHero(GetString(hero, "name"));
                    mission.opponentLevel = GetInt(hero, "level", 1);
                }
                mission.cards = new List<CardData>();
                JSONObject cards = deck.GetField("cards");
                for (int i = 0; cards && i < cards.list.Count; i++)
                {
                    // Unknown cards are skipped.
                    CardData card = Factory.GetCardData(GetString(cards.list[i], "name"));
                    if (card != null)
                    {
                        mission.cards.Add(card);
                    }
                }
            }
            results.Add(mission);
        }
        return results;
    }

    public void StartGauntlet(string gauntletType, int numOpponents, int elo, HeroData hero, Deck deck)
    {
        JSONObject json = NewRequest("start_gauntlet");
        json.AddField("type", gauntletType);
        json.AddField("num", numOpponents);
        json.AddField("elo", elo);
        json.AddField("deck", DeckToJSON(hero, deck));
        Send(json, result =>
        {
            // Cached under a single fixed key, not one keyed by player as the arena cache is.
            PlayerPrefs.SetString("_ColiseumData", answerText);
            ColiseumManager.instance.AddMissions(ParseGauntletString(answerText), string.Empty);
        }, error => ColiseumManager.instance.AddMissions(new List<MissionData>(), error));
    }

    public List<MissionData> ParseGauntletString(string responseText)
    {
        // Gauntlet answers use the same missions format.
        return ParseMissionString(responseText);
    }

    public void PushDeckToServer(string playerName, HeroData hero, Deck deck, int elo)
    {
        JSONObject json = NewRequest("push_deck");
        json.AddField("elo", elo);
        json.AddField("deck", DeckToJSON(hero, deck));
        Send(json, null, null);
    }

    public void SetElo(int elo)
    {
        JSONObject json = NewRequest("set_elo");
        json.AddField("elo", elo);
        Send(json, null, null);
    }

    public void SetTourneyElo(int tourneyElo)
    {
        JSONObject json = NewRequest("set_tourney_elo");
        json.AddField("elo", tourneyElo);
        Send(json, null, null);
    }

    public void GetTourneyBuild()
    {
        Send(NewRequest("get_tourney_build"), result =>
        {
            JSONObject deck = result ? result.GetField("deck") : null;
            // A restored deck is parented under the player; an absent or null deck is passed on as
            // null.
            Deck restored = deck && !deck.IsNull ? MakeDeck(deck, Player.instance.transform) : null;
            DraftPickerDialog.instance.DraftBuildRetrieved(restored);
        }, error => DraftPickerDialog.instance.DraftBuildRetrieveFailed(error));
    }

    public void SetTourneyBuild(Deck draftDeck)
    {
        JSONObject json = NewRequest("set_tourney_build");
        if (draftDeck)
        {
            JSONObject deck = new JSONObject(JSONObject.Type.OBJECT);
            deck.AddField("cards", CardList(draftDeck));
            json.AddField("deck", deck);
        }
        else
        {
            // With no draft deck the deck field is sent as a JSON null.
            json.AddField("deck", (JSONObject)null);
        }
        Send(json, null, error =>
        {
            if (DraftPickerDialog.instance)
            {
                DraftPickerDialog.instance.StoreTourneyDeckFailed(error);
            }
        });
    }

    public JSONObject DeckToJSON(HeroData hero, Deck deck)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        // The hero is written only when given, and each piece of equipment only when set; FillDeck
        // reads missing equipment as empty.
        if (hero)
        {
            JSONObject heroObject = new JSONObject(JSONObject.Type.OBJECT);
            heroObject.AddField("name", hero.heroName);
            heroObject.AddField("level", hero.level);
            json.AddField("hero", heroObject);
        }
        json.AddField("cards", CardList(deck));
        if (deck && deck.eq1)
        {
            json.AddField("eq1", deck.eq1.equipmentName);
        }
        if (deck && deck.eq2)
        {
            json.AddField("eq2", deck.eq2.equipmentName);
        }
        return json;
    }

    public void BattleStart(JSONObject battleData)
    {
        JSONObject json = NewRequest("battle_start");
        json.AddField("battle", battleData);
        Send(json, result => GamePlayer.instance.BattleStartSuccess(), error => GamePlayer.instance.BattleStartFailed(error));
    }

    public void BattleEnd()
    {
        // Nothing is sent when not signed in.
        if (playerLoggedIn)
        {
            Send(NewRequest("battle_end"), null, null);
        }
    }

    public void AddDuel(string defenderName, int battleSeed, HeroData attackerHero, Deck attackerDeck, HeroData defenderHero, Deck defenderDeck, int attackerElo, int defenderElo, bool winResult)
    {
        JSONObject json = NewRequest("add_duel");
        json.AddField("defender", defenderName);
        json.AddField("seed", battleSeed);
        json.AddField("attacker_deck", DeckToJSON(attackerHero, attackerDeck));
        json.AddField("defender_deck", DeckToJSON(defenderHero, defenderDeck));
        json.AddField("attacker_elo", attackerElo);
        json.AddField("defender_elo", defenderElo);
        // The win is stored as 1 or 0, the same way MakeDuel reads it back.
        json.AddField("win", winResult ? 1 : 0);
        Send(json, null, null);
    }

    public void DeleteDuel(int duelID)
    {
        JSONObject json = NewRequest("delete_duel");
        json.AddField("id", duelID);
        Send(json, null, null);
    }

    /// <summary>
    /// POSTs the request to the server and returns the WWW still in flight; the caller yields on
    /// it and reads error, then the envelope in text.
    /// </summary>
    public WWW DoJSONRequestOverHTTP(JSONObject request)
    {
        // Only the command is logged: sign-in requests carry passwords.
        MyUtils.Log("Submitted to server: " + request.GetField("cmd"), true);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(request.ToString());
        // A WWW created with a body sends a POST; the answer is read from it once it is done.
        return new WWW(serverURL, body, headers);
    }
}

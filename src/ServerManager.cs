using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Client of the game server: sign-in session, save, mail, chat, leaderboards, arena, gauntlet,
/// duels, payments and analytics. Requests go through WWW as JSON with a "cmd"; answers are
/// {"error": null or a message, "result": ...}. Results are handed to the singletons that asked,
/// or to the target armed with SetResultMessage.
/// </summary>
public class ServerManager : MonoBehaviour
{
    public static ServerManager instance;
    public string serverURL;            // the game server's base address; a setting (the host points it at its server)

    public string session;
    public string player_name;
    public bool playerLoggedIn;
    public bool suspendSavePlayer;      // true while a replay has swapped the player's hero and deck
    public string msgofday = string.Empty;
    public bool msgShown;

    void Awake()
    {
        instance = this;
    }

    // --- sign-in, session, save ---

    public void GetUserSession()
    {
        throw new NotImplementedException();
    }

    public void NewUser(string playerName)
    {
        throw new NotImplementedException();
    }

    public void RetrievePlayerData()
    {
        throw new NotImplementedException();
    }

    public void StorePlayerData()
    {
        throw new NotImplementedException();
    }

    public void SaveAndQuit()
    {
        throw new NotImplementedException();
    }

    public void LogoutThenQuit()
    {
        throw new NotImplementedException();
    }

    public void CheckAlias(string alias)
    {
        throw new NotImplementedException();
    }

    public void KongAuthCheck(string userId, string authToken)
    {
        throw new NotImplementedException();
    }

    public void WebLoginCheck(string webToken)
    {
        throw new NotImplementedException();
    }

    public void GetAccountLinkCode()
    {
        throw new NotImplementedException();
    }

    public void LinkToAnotherAccount(string linkCode)
    {
        throw new NotImplementedException();
    }

    // --- pollers, mail, chat, leaderboards, payments, analytics ---

    /// <summary>
    /// Arms the outcome of the next request: target gets successMethod, or failMethod with the
    /// error text.
    /// </summary>
    public void SetResultMessage(GameObject target, string successMethod, string failMethod)
    {
        throw new NotImplementedException();
    }

    public void CheckMail()
    {
        throw new NotImplementedException();
    }

    public void GetMail()
    {
        throw new NotImplementedException();
    }

    public void MarkMailOpened(string mailId)
    {
        throw new NotImplementedException();
    }

    public void DeleteMail(string mailId)
    {
        throw new NotImplementedException();
    }

    public void SendMail(string userTo, string title, string message, string mailType)
    {
        throw new NotImplementedException();
    }

    public void GetMessages(int all, int room)
    {
        throw new NotImplementedException();
    }

    public void PostMessage(JSONObject post, int room)
    {
        throw new NotImplementedException();
    }

    public void GetLeaderboard(int num, int top)
    {
        throw new NotImplementedException();
    }

    public void GetDuels(int maxDuels)
    {
        throw new NotImplementedException();
    }

    public void TopBattles(int maxBattles)
    {
        throw new NotImplementedException();
    }

    public void PaywallGetState()
    {
        throw new NotImplementedException();
    }

    public void PaywallCharge(int amount, string productName, string price)
    {
        throw new NotImplementedException();
    }

    public void ValidateReceipt(string store, string base64Receipt)
    {
        throw new NotImplementedException();
    }

    public void KongConsume(int itemInstanceId)
    {
        throw new NotImplementedException();
    }

    public void RedeemReferral()
    {
        throw new NotImplementedException();
    }

    public void LogPurchase(string itemName, int amount, string details = "")
    {
        throw new NotImplementedException();
    }

    public void LogCombinator(string card1, string card2, string card3, string card4, string result, int gemPrice, int goldPrice)
    {
        throw new NotImplementedException();
    }

    public void TrackWinnerLoser(string winnerName, string loserName, string battleType)
    {
        throw new NotImplementedException();
    }

    // --- arena, gauntlet, tourney, battle ---

    public void GetMissionsMinMax(int minElo, int maxElo, int numOpponents)
    {
        throw new NotImplementedException();
    }

    public List<MissionData> ParseMissionString(string responseText)
    {
        throw new NotImplementedException();
    }

    public void StartGauntlet(string gauntletType, int numOpponents, int elo, HeroData hero, Deck deck)
    {
        throw new NotImplementedException();
    }

    public List<MissionData> ParseGauntletString(string responseText)
    {
        throw new NotImplementedException();
    }

    public void PushDeckToServer(string playerName, HeroData hero, Deck deck, int elo)
    {
        throw new NotImplementedException();
    }

    public void SetElo(int elo)
    {
        throw new NotImplementedException();
    }

    public void SetTourneyElo(int tourneyElo)
    {
        throw new NotImplementedException();
    }

    public void GetTourneyBuild()
    {
        throw new NotImplementedException();
    }

    public void SetTourneyBuild(Deck draftDeck)
    {
        throw new NotImplementedException();
    }

    public JSONObject DeckToJSON(HeroData hero, Deck deck)
    {
        throw new NotImplementedException();
    }

    public void BattleStart(JSONObject battleData)
    {
        throw new NotImplementedException();
    }

    public void BattleEnd()
    {
        throw new NotImplementedException();
    }

    public void AddDuel(string defenderName, int battleSeed, HeroData attackerHero, Deck attackerDeck, HeroData defenderHero, Deck defenderDeck, int attackerElo, int defenderElo, bool winResult)
    {
        throw new NotImplementedException();
    }

    public void DeleteDuel(int duelID)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// POSTs the request to the server and returns the WWW still in flight; the caller yields on
    /// it and reads error, then the envelope in text.
    /// </summary>
    public WWW DoJSONRequestOverHTTP(JSONObject request)
    {
        throw new NotImplementedException();
    }
}

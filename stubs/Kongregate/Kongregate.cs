// Stand-in for the Kongregate web API (platform service, not here): nobody is signed in unless the host sets the
// user fields; what the site would show is printed; a purchase is never paid; the inventory is `items`.
using UnityEngine;

public static class Kongregate
{
    // Host settings: the signed-in user and the inventory, as flat triples [id, identifier, uses, ...].
    public static bool isConnected;
    public static bool isGuest;
    public static string userId = "0";
    public static string username = "";
    public static string authToken = "";
    public static string[] items = new string[0];

    // The inventory answers asynchronously, as the site does.
    public static void CheckItems()
    {
        Debug.Log("Kongregate: checking the user's items");
        Engine.NextFrame(() => Engine.Notify("KongInventoryCheck", "KongItemsReady"));
    }

    public static void PurchaseItem(string itemId) { Debug.Log("Kongregate: purchase of " + itemId + " not paid"); }

    public static void ShowInviteBox() { Debug.Log("Kongregate: would show the invite-friends box"); }

    public static void ShowRegisterBox() { Debug.Log("Kongregate: would show the register box"); }

    public static void SubmitStat(string statName, int value) { Debug.Log("Kongregate: stat " + statName + " = " + value); }
}

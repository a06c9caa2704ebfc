/*
 * Upgrades a loaded player's saved state to the current data rules by comparing the saved version
 * against a series of thresholds. Each check is independent, so an old save passes through every
 * later block in turn. The blocks read and write the shared Player, MissionManager, HeroManager
 * and XPTable singletons directly.
 */
using UnityEngine;

public class ClientPatcher : MonoBehaviour
{

    /// <summary>
    /// Upgrades saved data from an older player version: every patch newer than the save runs, oldest
    /// first, but the 2.30 patch stays chained to the 2.29 one and runs only when that one does not.
    /// </summary>
    public static void Patch(float playerVersion)
    {
        MyUtils.Log("Patching data for player version " + playerVersion);
        // Saves below 0.87 also have their mission stars reset before the card cap below.
        if (playerVersion < 0.87f)
        {
            MyUtils.Log("Executing 0.87 patch");
            MissionManager.instance.ResetMissionStars();

            // Only allow 1 of Kongon, also in decks
            if (Player.instance.collection.CardCount("Kongon Betar") > 1)
            {
                Player.instance.collection.Set("Kongon Betar", 1);
            }

            for (int i = 0; i < Player.instance.deckSlots.Count; i++)
            {
                // Empty deck slots are skipped.
                if (Player.instance.deckSlots[i] != null)
                {
                    Player.instance.deckSlots[i].Limit("Kongon Betar", 1);
                }
            }
        }

        MyUtils.Log("player version = [" + playerVersion +"]");

        if (playerVersion < 1.29f)
        {
            MyUtils.Log("Executing 1.29 patch");
            // Replaces the chest unlock array with eight new entries, all set to the same fixed
            // past time.
            Player.instance.chestUnlockTimes = new System.DateTime[8];
            for (int i = 0; i < 8; i++)
            {
                Player.instance.chestUnlockTimes[i] = new System.DateTime(2016, 6, 25);
            }
            // One shared value, two days before now, back-dates the arena chest, coliseum start
            // and store tick timers.
            System.DateTime late = SystemTime.Now.AddDays(-2);
            Player.instance.nextArenaChest = late;
            Player.instance.coliseumStartTime = late;
            Player.instance.storeTickDateTime = late;
        }
        // A save at 1.60 passes this check and the two after it, so all three refundable blocks
        // run in order.
        if (playerVersion < 1.66)
        {
            MyUtils.Log("Executing 1.65 patch");
            HeroManager.instance.SetRefundable("Luther");
        }
        if (playerVersion < 1.67)
        {
            MyUtils.Log("Executing 1.65 patch");
            HeroManager.instance.SetRefundable("Luther");
            HeroManager.instance.SetRefundable("Zuu");
        }
        if (playerVersion < 1.71)
        {
            MyUtils.Log("Executing 1.71 patch");
            HeroManager.instance.SetRefundable("Zuu");
        }
        if (playerVersion < 1.82)
        {
            MyUtils.Log("Exdecuting 1.82 patch");
            int count = Player.instance.collection.CardCount("Ballistic Mek Legendary");

            if (count > 0)
            {
                Player.instance.collection.Remove("Ballistic Mek Legendary", count);
            }
        }
        if (playerVersion < 1.98)
        {
            MyUtils.Log("Executing 1.98 patch");
            Player.instance.cheatCatches = 0;
            Player.instance.botCatches = 0;
        }
        if (playerVersion < 2.00)
        {
            MyUtils.Log("Executing 1.98 patch");
            Player.instance.cheatCatches = 0;
            Player.instance.botCatches = 0;
        }
        if (playerVersion < 2.15)
        {
            MyUtils.Log("Executing 2.15 patch");

            // cap XP's if over max
            int maxXP = XPTable.instance.GetXP(20);

            for (int i = 0; i < HeroManager.instance.heroList.Count; i++)
            {
                HeroData h = HeroManager.instance.heroList[i];
                // The Unity truth test skips null or destroyed hero entries.
                if (h && h.xp > maxXP)
                {
                    h.xp = maxXP;
                }
            }
        }
        // A save at 2.25 resets the four catch counters here and skips the 2.30 branch. A save at
        // 2.295 only gets its game start time set to now.
        if (playerVersion < 2.29)
        {
            MyUtils.Log("Executing 2.29 patch");
            Player.instance.cheatCatches = 0;
            Player.instance.botCatches = 0;
            Player.instance.cheatMemCatches = 0;
            Player.instance.cheatSpeedCatches = 0;
        }
        else if (playerVersion < 2.30)
        {
            MyUtils.Log("Executing 2.30 patch");
            Player.instance.gameStartTime = SystemTime.Now;
        }
        if (playerVersion < 2.47)
        {
            MyUtils.Log("Executing 2.47 patch");
            HeroManager.instance.SetRefundable("Hylock");
        }
    }
}

using UnityEngine;
using System;

/// <summary>
/// Holds every special offer and remembers when each was bought. Purchase records are kept in
/// PlayerPrefs per player and offer, so they outlast the session; they are not part of the save.
/// </summary>
public class SpecialPurchaseManager : MonoBehaviour
{
    public static SpecialPurchaseManager instance;
    public SpecialPurchaseData[] purchaseDatas;
    public int expiringWarningSeconds = 86400;  // a one-time offer closer than this to its end is "expiring"

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Only the bonus: every REPEATING offer whose bonus is running adds its xpBonus share of
    /// baseXP, truncated, so 7 XP with a 0.5 bonus gives 3.
    /// </summary>
    public static int CalcBonusXP(int baseXP)
    {
        float bonus = 0f;
        if (instance != null)
        {
            for (int i = 0; i < instance.purchaseDatas.Length; i++)
            {
                if (instance.purchaseDatas[i].offerType == SpecialPurchaseData.offerTypes.REPEATING && instance.purchaseDatas[i].bonusActive)
                {
                    bonus += instance.purchaseDatas[i].xpBonus;
                }
            }
        }
        return (int)(baseXP * bonus);
    }

    /// <summary>
    /// As CalcBonusXP, with goldBonus.
    /// </summary>
    public static int CalcBonusGold(int baseGold)
    {
        float bonus = 0f;
        if (instance != null)
        {
            for (int i = 0; i < instance.purchaseDatas.Length; i++)
            {
                if (instance.purchaseDatas[i].offerType == SpecialPurchaseData.offerTypes.REPEATING && instance.purchaseDatas[i].bonusActive)
                {
                    bonus += instance.purchaseDatas[i].goldBonus;
                }
            }
        }
        return (int)(baseGold * bonus);
    }

    /// <summary>
    /// Records the purchase time and the bought-once flag. The goods themselves are given by
    /// SpecialPurchaseComplete.
    /// </summary>
    public void ItemPurchased(SpecialPurchaseData pData)
    {
        string key = Key(pData);
        PlayerPrefs.SetString(key + "_time", SystemTime.Now.ToBinary().ToString());
        PlayerPrefs.SetInt(key + "_once", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Never bought gives DateTime.MinValue, so a SINGLETON is available and a REPEATING bonus is
    /// not running.
    /// </summary>
    public DateTime GetPurchaseTime(SpecialPurchaseData pData)
    {
        string key = Key(pData) + "_time";
        long binary;
        if (PlayerPrefs.HasKey(key) && long.TryParse(PlayerPrefs.GetString(key), out binary))
        {
            return DateTime.FromBinary(binary);
        }
        return DateTime.MinValue;
    }

    public bool CheckPurchasedOnce(SpecialPurchaseData pData)
    {
        return PlayerPrefs.GetInt(Key(pData) + "_once") == 1;
    }

    public bool CheckActive(SpecialPurchaseData pData)
    {
        return pData.bonusActive;
    }

    /// <summary>
    /// The first ONE_TIME_OFFER still for sale whose window closes within expiringWarningSeconds,
    /// or null.
    /// </summary>
    public SpecialPurchaseData DealExpiring()
    {
        for (int i = 0; i < purchaseDatas.Length; i++)
        {
            SpecialPurchaseData pData = purchaseDatas[i];
            if (pData.offerType == SpecialPurchaseData.offerTypes.ONE_TIME_OFFER && pData.isAvailableForPurchase())
            {
                int secs = pData.secsRemaining;
                if (secs > 0 && secs <= expiringWarningSeconds)
                {
                    return pData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Today's login gems: the dailyGemBonus of every bought offer whose offerSeconds have not run
    /// out, paid once per day. daysRemaining is the longest number of days (rounded up) left on
    /// those offers. 0 means nothing is due today.
    /// </summary>
    public int GetGemBonus(out int daysRemaining)
    {
        daysRemaining = 0;
        int gems = 0;
        DateTime now = SystemTime.Now;
        for (int i = 0; i < purchaseDatas.Length; i++)
        {
            SpecialPurchaseData pData = purchaseDatas[i];
            if (pData.dailyGemBonus <= 0)
            {
                continue;
            }
            DateTime purchaseTime = GetPurchaseTime(pData);
            if (purchaseTime == DateTime.MinValue)
            {
                continue;
            }
            double secsLeft = pData.offerSeconds - now.Subtract(purchaseTime).TotalSeconds;
            if (secsLeft <= 0)
            {
                continue;
            }
            string dayKey = Key(pData) + "_gemDay";
            string today = now.Date.ToBinary().ToString();
            if (PlayerPrefs.GetString(dayKey, string.Empty) == today)
            {
                continue;
            }
            PlayerPrefs.SetString(dayKey, today);
            gems += pData.dailyGemBonus;
            daysRemaining = Math.Max(daysRemaining, (int)Math.Ceiling(secsLeft / 86400.0));
        }
        if (gems > 0)
        {
            PlayerPrefs.Save();
        }
        return gems;
    }

    public void DebugClearItemPurchases()
    {
        for (int i = 0; i < purchaseDatas.Length; i++)
        {
            string key = Key(purchaseDatas[i]);
            PlayerPrefs.DeleteKey(key + "_time");
            PlayerPrefs.DeleteKey(key + "_once");
            PlayerPrefs.DeleteKey(key + "_gemDay");
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Records are kept per player and offer. Offers are matched by productName, as the platform
    /// items are; an offer without one falls back to its object name.
    /// </summary>
    static string Key(SpecialPurchaseData pData)
    {
        string offer = pData.productName;
        if (string.IsNullOrEmpty(offer))
        {
            offer = pData.name.Replace("(Clone)", string.Empty);
        }
        return Player.instance.playerName + "_SpecialPurchase_" + offer;
    }
}

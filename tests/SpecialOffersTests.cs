/*
 * Checks that a repeating offer's XP and gold bonus follow its purchase and lapse with the game
 * clock, while a singleton offer bought first adds no XP bonus.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SpecialOffersTests
{
    /// <summary>
    /// Builds an offer as a component on a new object named after the product; the manager only
    /// sees it once purchaseDatas is set.
    /// </summary>
    static SpecialPurchaseData Offer(SpecialPurchaseData.offerTypes type, int seconds, float xpBonus, float goldBonus, string product)
    {
        var offer = new GameObject(product).AddComponent<SpecialPurchaseData>();
        offer.offerType = type;
        offer.offerSeconds = seconds;
        offer.xpBonus = xpBonus;
        offer.goldBonus = goldBonus;
        offer.productName = product;
        return offer;
    }

    [Fact]
    public void ARepeatingOfferAddsItsBonusWhileItRuns()
    {
        using (new Session())
        {
            // The clock is pinned so the offer's 60 seconds start from a known time and can be run
            // out with Engine.Run.
            SystemTime.Set(new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc));
            SpecialPurchaseData repeating = Offer(SpecialPurchaseData.offerTypes.REPEATING, 60, 0.5f, 0.25f, "xp_boost");
            SpecialPurchaseData singleton = Offer(SpecialPurchaseData.offerTypes.SINGLETON, 60, 1f, 1f, "gem_pack");
            SpecialPurchaseManager.instance.purchaseDatas = new[] { repeating, singleton };

            SpecialPurchaseManager.instance.ItemPurchased(singleton);
            Assert.Equal(0, SpecialPurchaseManager.CalcBonusXP(100));

            SpecialPurchaseManager.instance.ItemPurchased(repeating);
            // Half of 107 is 53.5 and a quarter is 26.75; the bonuses are expected cut to 53 and
            // 26.
            Assert.Equal(53, SpecialPurchaseManager.CalcBonusXP(107));
            Assert.Equal(26, SpecialPurchaseManager.CalcBonusGold(107));
            Assert.False(repeating.isAvailableForPurchase());

            // 61 seconds passes the 60 the offer lasts, so its bonus stops and it can be bought
            // again.
            Engine.Run(61f);
            Assert.Equal(0, SpecialPurchaseManager.CalcBonusXP(100));
            Assert.True(repeating.isAvailableForPurchase());
        }
    }
}

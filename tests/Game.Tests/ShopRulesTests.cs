/*
 * Runs GameData's shop and timer methods on a fresh object from NewData. Buying a pack offer by id
 * takes its price from the pocket, and a FIRSTBUY offer doubles the tokens ApplyGameOffersToTokens
 * reports. RefreshTimers turns server seconds on offers, garden slots and the chest into
 * countdowns. The InRange bounds allow up to two seconds between setting a timer and reading it.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the shop, garden and chest jobs rest on: the prices taken, the offers' bonus and the countdowns from server seconds.</summary>
    public class ShopRulesTests
    {
        /// <summary>
        /// The pocket holds 30 tokens, 20 seeds in each of the first three slots and 7 keys; S1 is
        /// priced in seeds, M1 in tokens and CHEST in keys.
        /// </summary>
        static GameData NewData()
        {
            GameData data = new GameData();
            data.pocket.tokens = 30;
            data.pocket.seeds = new[] { 20, 20, 20, 0, 0 };
            data.pocket.keys = 7;
            data.prices.packOffers = new[]
            {
                new PackOffer { id = "S1", seeds = new[] { 10, 10, 10, 0, 0 } },
                new PackOffer { id = "M1", tokens = 25, seeds = new int[5] },
                new PackOffer { id = "CHEST", keys = 5, seeds = new int[5] },
            };
            return data;
        }

        [Fact]
        public void APurchasedOfferTakesItsPriceInSeedsTokensOrKeysAndNothingForAnUnknownOne()
        {
            GameData data = NewData();
            data.PackOfferPurchased("S1");
            Assert.Equal(new[] { 10, 10, 10, 0, 0 }, data.pocket.seeds);
            Assert.Equal(30, data.pocket.tokens);
            data.PackOfferPurchased("M1");
            Assert.Equal(5, data.pocket.tokens);
            data.PackOfferPurchased("CHEST");
            Assert.Equal(2, data.pocket.keys);
            data.PackOfferPurchased("XL9");
            // Traced: S1 leaves 20-10=10 seeds per slot, M1 leaves 30-25=5 tokens, CHEST leaves
            // 7-5=2 keys, and the unknown XL9 changes nothing.
            Assert.Equal(new[] { 10, 10, 10, 0, 0 }, data.pocket.seeds);
            Assert.Equal(5, data.pocket.tokens);
        }

        [Fact]
        public void TheFirstPurchaseOfferDoublesTheTokensUntilItsTimerRunsOut()
        {
            GameData data = NewData();
            TokensOffer offer = new TokensOffer { id = "tokens1", tokens = 100 };
            // With no offers, the amount comes back unchanged.
            Assert.Equal(100, data.ApplyGameOffersToTokens(offer));
            data.offers = new List<GameOffer> { new GameOffer { code = "FIRSTBUY", timer = 3600 } };
            data.RefreshTimers();
            Assert.InRange(data.FindOffer("FIRSTBUY").GetRemainingSeconds(), 3598, 3600);
            Assert.Null(data.FindOffer("FIRSTBUY", 4000));
            // The live FIRSTBUY offer doubles 100 to 200, while the offer object itself keeps its
            // 100.
            Assert.Equal(200, data.ApplyGameOffersToTokens(offer));
            Assert.Equal(100, offer.tokens);
            data.offers[0].timer = -5;
            data.RefreshTimers();
            // A negative timer reads as 0 remaining, not below it.
            Assert.Equal(0, data.offers[0].GetRemainingSeconds());
        }

        [Fact]
        public void GardenAndChestCountDownFromTheServersSecondsToReady()
        {
            GameData data = NewData();
            data.garden.readyOn = new[] { 7200, 1 };
            data.garden.seedsCount = new[] { 20, 15 };
            data.chest.readyOn = 8 * 3600;
            data.RefreshTimers();
            Assert.InRange(data.garden.GetRemainingSeconds(0), 7198, 7200);
            Assert.InRange(data.garden.GetRemainingSeconds(1), 0, 1);
            Assert.InRange(data.chest.GetRemainingSeconds(), 8 * 3600 - 2, 8 * 3600);
            // After 1.1 s, slot 1 (1 s) has reached 0, while slot 0 (7200 s) still counts down.
            Thread.Sleep(1100);
            Assert.Equal(0, data.garden.GetRemainingSeconds(1));
            Assert.True(data.garden.GetRemainingSeconds(0) > 0);
            data.chest.readyOn = 0;
            // The chest's own RefreshTimers turns readyOn 0 into 0 remaining.
            data.chest.RefreshTimers();
            Assert.Equal(0, data.chest.GetRemainingSeconds());
        }
    }
}

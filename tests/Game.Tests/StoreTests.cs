/*
 * Checks paid content through the billing test hooks. The bundle modal and oil screen grant items
 * or cash only when the next purchase result is set to PURCHASED. Restoring twice on a fresh boot
 * records the bundle once. The coin lottery's wins, halving and session counters survive reboots
 * that share one prefs file. Billing.TestReset at both ends keeps a queued result from leaking
 * into other tests.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        [Fact]
        public void BundleIsOfferedAndGrantedOnlyWhenPaidAndOilLikewise()
        {
            Billing.TestReset();
            Boot.ToPreStart();
            var items = ItemManager.Instance;
            // With one run counted, going to the Reload screen is expected to raise the bundle
            // modal within 5 s.
            GameManager.runsSinceGameOpened = 1;
            ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
            Assert.True(Example.GameScenes.RunUntil(() => ScreenManager.Instance.currentModal is ModalBundle, 5f));
            var modal = ModalBundle.Instance;
            Assert.Equal("0.00", modal.bundlePriceTxt.text);

            // No purchase result is queued yet, so this press must leave BundlesOwned empty and
            // car 2 locked.
            modal.bundleBuyBtn.onClick.Invoke();
            EngineLoop.Run(0.2f);
            Assert.Equal("", PlayerPrefs.GetString("BundlesOwned"));
            Assert.False(items.IsCarAvailable(2));

            // Each paid press needs its own queued result: one is set here and another before the
            // oil press.
            Billing.TestSetNextPurchaseResult(eBillingTransactionState.PURCHASED);
            modal.bundleBuyBtn.onClick.Invoke();
            EngineLoop.Run(0.2f);
            Assert.Equal("0", PlayerPrefs.GetString("BundlesOwned"));
            // A single bundle unlocks cars 2 and 3 and gear 6 and 7, sets the barrel coin reward
            // to 3 and closes the modal.
            Assert.True(items.IsCarAvailable(2) && items.IsCarAvailable(3) && items.IsGearAvailable(6) && items.IsGearAvailable(7));
            Assert.Equal(3, GameParams.coinsEarnedForBarrel);
            Assert.Null(ScreenManager.Instance.currentModal);

            // Oil: the screen shows the store's prices; cash grows only once paid.
            ScreenManager.Instance.ChangeScreen(GameScreens.OilSelection);
            var oil = Object.FindObjectOfType<OilScreen>();
            Assert.Equal("0.00", oil.OilElements[0].PriceField.text);
            var buy = oil.transform.Find("Buy0").GetComponent<Button>();
            int cash = GameManager.Instance.playerCash;
            buy.onClick.Invoke();
            EngineLoop.Run(0.2f);
            Assert.Equal(cash, GameManager.Instance.playerCash);
            Billing.TestSetNextPurchaseResult(eBillingTransactionState.PURCHASED);
            buy.onClick.Invoke();
            EngineLoop.Run(0.2f);
            // Cash rises by exactly the Oil amount mapped to the first element's BundleId.
            Assert.Equal(cash + OilScreen.IdToData[oil.OilElements[0].BundleId].Oil, GameManager.Instance.playerCash);

            // A new device restores the bundle once.
            Boot.ToPreStart();
            NativeOSManager.Instance.RestoreCompletedTransactions();
            EngineLoop.Run(0.2f);
            // A second restore must not append a duplicate, so BundlesOwned stays "0".
            NativeOSManager.Instance.RestoreCompletedTransactions();
            EngineLoop.Run(0.2f);
            Assert.Equal("0", PlayerPrefs.GetString("BundlesOwned"));
            Assert.True(ItemManager.Instance.IsCarAvailable(2));
            Billing.TestReset();
        }

        [Fact]
        public void CoinLotteryWinsBelowItsPercentageHalvesOddsAndKeepsItsCounters()
        {
            // One prefs path is used by every boot below, so the session count and halving counter
            // carry across boots.
            var path = Boot.NewPrefsPath();
            Boot.ToPreStart(path);
            var gifts = GiftManager.Instance;
            // A draw at 101 wins and queues 5 coins. A draw at 1 loses, leaving the queue at 5.
            Assert.True(gifts.AddCoins(101, 5));
            Assert.False(gifts.AddCoins(1, 5));
            Assert.Equal(5, gifts.coinsQueue);

            gifts.HalvePercentuals();
            int wins = 0;
            // Adding 0 coins keeps the queue at 5. After halving, 100 draws at 101 must include at
            // least one win and one loss.
            for (int i = 0; i < 100; i++) if (gifts.AddCoins(101, 0)) wins++;
            Assert.InRange(wins, 1, 99);

            // Each opening is a session, counted on from the kept prefs: sessions 3 and 5 each try for
            // 20 coins; the halving lasts five sessions.
            for (int s = 2; s <= 5; s++) Boot.ToPreStart(path);
            gifts = GiftManager.Instance;
            Assert.Equal(5, gifts.playerSessions);
            Assert.Equal(1, gifts.halvePercentualsCounter);
            // Sessions 3 and 5 each add 0 or 20 coins, giving 5, 25 or 45.
            Assert.Contains(gifts.coinsQueue, new[] { 5, 25, 45 });
        }
    }
}

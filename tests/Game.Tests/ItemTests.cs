/*
 * Drives the item economy through the game's own screens and managers, with each fact booting
 * fresh to the pre-start state through Boot.ToPreStart, giving a path when saved prefs must be
 * read back. The facts cover the gift draw, the free gift queue, owned and unlocked lists kept in
 * PlayerPrefs strings, the shop's buy and choose flow, and an unlockable counter. Screens are
 * reached either by ScreenManager.ChangeScreen or by named input lines through Program, and time
 * is advanced with EngineLoop.Run so delayed UI changes can settle before the asserts.
 */
using Example;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using A = ItemManager.ItemAvailability;

namespace Game.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Counts owned items as the number of comma-separated entries in both lists, using the
        /// same defaults the reads fall back to: "0" and "0,5" give 1 + 2 = 3, so one won item
        /// makes 4.
        /// </summary>
        static int Owned() => PlayerPrefs.GetString("CarsOwned", "0").Split(',').Length + PlayerPrefs.GetString("GearsOwned", "0,5").Split(',').Length;

        [Fact]
        public void GiftScreenDrawsAnUnownedItemAndFreeGiftCreditsTheQueue()
        {
            Boot.ToPreStart();
            var game = GameManager.Instance;
            game.playerCash = 150;
            ScreenManager.Instance.ChangeScreen(GameScreens.Gift);
            var gift = Object.FindObjectOfType<GiftScreen>();
            Assert.True(gift.buyButtonObj.activeSelf);

            // A draw costs the 100 cash that separates 150 from the expected 50, and the back
            // button stays disabled until the draw's animation has had time to finish.
            gift.buyButton.onClick.Invoke();
            Assert.Equal(4, Owned());
            Assert.Equal(50, game.playerCash);
            Assert.False(gift.backButton.interactable);
            EngineLoop.Run(10f);
            Assert.True(gift.backButton.interactable);
            Assert.False(gift.buyButtonObj.activeSelf);

            // Everything owned: the screen says so and offers no draw.
            gift.backButton.onClick.Invoke();
            var items = ItemManager.Instance;
            // Owning every car and gear leaves the pot empty, which is what makes the screen show
            // the message instead of a buy button.
            for (int i = 0; i < MainScene.CarCount; i++) items.AddCar(i);
            for (int i = 0; i < MainScene.GearCount; i++) items.AddGear(i);
            game.playerCash = 100;
            ScreenManager.Instance.ChangeScreen(GameScreens.Gift);
            Assert.Equal("MORE VEHICLES COMING SOON!", Object.FindObjectOfType<ModalManager>().messageTxt.text);
            Assert.False(gift.buyButtonObj.activeSelf);

            // Queued coins are credited when the free gift screen opens, so cash goes from 100 to
            // 120 and the queue drops to 0 before any time passes.
            GiftManager.Instance.coinsQueue = 20;
            ScreenManager.Instance.ChangeScreen(GameScreens.FreeGift);
            var free = Object.FindObjectOfType<FreeGiftScreen>();
            Assert.Equal(120, game.playerCash);
            Assert.Equal(0, GiftManager.Instance.coinsQueue);
            EngineLoop.Run(3f);
            Assert.Equal("120", free.cashTxt.text);
            free.returnButton.onClick.Invoke();
            Assert.Equal(GameScreens.Result, ScreenManager.Instance.currentScreen.screenType);
        }

        [Fact]
        public void GiftScreenOffersNoDrawUnder100AndDrawsByThePotsEntries()
        {
            Boot.ToPreStart();
            var game = GameManager.Instance;
            game.playerCash = 150;
            ScreenManager.Instance.ChangeScreen(GameScreens.Gift);
            var gift = Object.FindObjectOfType<GiftScreen>();
            // Leaving and reopening the screen with 50 cash shows that the draw is only offered at
            // 100 or more.
            gift.backButton.onClick.Invoke();
            game.playerCash = 50;
            ScreenManager.Instance.ChangeScreen(GameScreens.Gift);
            Assert.False(gift.buyButtonObj.activeSelf);

            // Car 59 (mysterious, one entry) against gear 0 (common, eight entries).
            var items = ItemManager.Instance;
            int car = 0;
            // Each pass resets availability so only car 59 and gear 0 are unowned, refills the pot
            // and draws twice, counting only the first draw. With one entry against eight, car 59
            // is expected in about 270 / 9 = 30 passes, and the range 15 to 45 leaves room for
            // chance.
            for (int n = 0; n < 270; n++)
            {
                for (int i = 0; i < MainScene.CarCount; i++) items.carAvailability[i] = i == 59 ? A.NotAvailable : A.Available;
                for (int i = 0; i < MainScene.GearCount; i++) items.gearAvailability[i] = i == 0 ? A.NotAvailable : A.Available;
                gift.AddItemsToPot();
                gift.GetItemFromPot();
                if (gift.wonItemNameTxt.text == "CAR 59") car++;
                gift.GetItemFromPot();
            }
            Assert.InRange(car, 15, 45);
        }

        [Fact]
        public void ItemManagerReadsAndWritesOwnedAndUnlockedItems()
        {
            var path = Boot.NewPrefsPath();
            PlayerPrefs.FilePath = path;
            // Prefs are written to the new file before booting, so ItemManager reads them at
            // start: owned items are Available, an item on no list is NotAvailable, and car 58 is
            // Locked.
            PlayerPrefs.SetString("CarsOwned", "0,59");
            PlayerPrefs.SetString("GearsUnlocked", "0,38");
            Boot.ToPreStart(path);
            var items = ItemManager.Instance;
            Assert.Equal(new[] { A.Available, A.NotAvailable, A.Locked, A.Available },
                new[] { items.carAvailability[0], items.carAvailability[4], items.carAvailability[58], items.carAvailability[59] });
            Assert.Equal(A.NotAvailable, items.gearAvailability[38]);

            // Adding or unlocking the same item twice stores it once, and unlocking moves car 58
            // from Locked to NotAvailable, not to owned.
            items.AddCar(4); items.AddCar(4);
            items.UnlockCar(58); items.UnlockCar(58);
            Assert.Equal("0,59,4", PlayerPrefs.GetString("CarsOwned"));
            Assert.Equal("0,58", PlayerPrefs.GetString("CarsUnlocked"));
            Assert.Equal(A.NotAvailable, items.carAvailability[58]);

            // Ordered by rarity; a space closes each rarity group.
            for (int i = 1; i < items.carIndexOrdered.Count; i++)
                Assert.True(items.carRarity[items.carIndexOrdered[i - 1]] <= items.carRarity[items.carIndexOrdered[i]]);
            // Each of the three recorded indexes is the last position of a rarity group, so the
            // items at s and s + 1 must differ in rarity.
            Assert.Equal(3, items.carSpacesId.Count);
            foreach (int s in items.carSpacesId)
                Assert.NotEqual(items.carRarity[items.carIndexOrdered[s]], items.carRarity[items.carIndexOrdered[s + 1]]);

            // Restoring "gear7" appends 7 to the default "0,5" list and makes gear 7 available.
            items.RestoreItem("gear7");
            Assert.Equal("0,5,7", PlayerPrefs.GetString("GearsOwned"));
            Assert.True(items.IsGearAvailable(7));
        }

        /// <summary>
        /// Feeds each named input line to Program.RunSecond in turn.
        /// </summary>
        static void Taps(params string[] lines) { foreach (var line in lines) Program.RunSecond(line); }

        [Fact]
        public void ShopShowsTheChosenCarAndChoosingAnOwnedOneSpawnsItForTheNextRun()
        {
            var path = Boot.NewPrefsPath();
            PlayerPrefs.FilePath = path;
            PlayerPrefs.SetString("CarsOwned", "0,3");
            Boot.ToPreStart(path);
            Taps("CarsButton");
            var shop = ShopScreen.Instance;
            Assert.Equal(GameScreens.Shop, ScreenManager.Instance.currentScreen.screenType);
            Assert.Equal(("Car 0", "Available", true), (shop.nameTxt.text, shop.stateTxt.text, shop.chosenMark.activeSelf));

            Taps("NextButton");
            // The entry after the first in the rarity order is the car stored as ActiveCar 3
            // below, and it can be chosen because the prefs mark it owned.
            Assert.Equal((ItemManager.Instance.carIndexOrdered[1], "Available", true), (shop.itemIndex, shop.stateTxt.text, shop.chooseButton.activeSelf));
            Taps("ChooseButton", "ShopBackButton", "StartButton");
            // After Start, the chosen car is saved and its prefab clone becomes both the active
            // car and CarScript's instance.
            Assert.Equal(3, PlayerPrefs.GetInt("ActiveCar"));
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            Assert.Same(GameManager.Instance.activeCar, CarScript.Instance.gameObject);
            Assert.Equal("Car3(Clone)", CarScript.Instance.name);
        }

        [Fact]
        public void ShopBuysOnlyWhenPaidAndOffersNothingForALockedItem()
        {
            // Billing is reset before and after, so a queued purchase result cannot carry over
            // into or out of this fact.
            Billing.TestReset();
            Boot.ToPreStart();
            Taps("WeaponsButton", "NextButton");
            var shop = ShopScreen.Instance;
            int gear = shop.itemIndex;
            Assert.Equal(("NotAvailable", true, false), (shop.stateTxt.text, shop.buyButton.activeSelf, shop.chooseButton.activeSelf));
            // ApplyInput is used instead of a tap so the hidden buttons can be seen before time
            // passes; with no purchase result set, they return after 0.2 s and the gear stays
            // unowned.
            Program.ApplyInput("ShopBuyButton");
            Assert.False(shop.buttons.activeSelf);
            EngineLoop.Run(0.2f);
            Assert.True(shop.buttons.activeSelf);
            Assert.False(ItemManager.Instance.IsGearAvailable(gear));

            // Only a PURCHASED result grants the gear, after which buy is replaced by choose.
            Billing.TestSetNextPurchaseResult(eBillingTransactionState.PURCHASED);
            Taps("ShopBuyButton");
            Assert.True(ItemManager.Instance.IsGearAvailable(gear));
            Assert.Equal((false, true), (shop.buyButton.activeSelf, shop.chooseButton.activeSelf));

            // A locked item offers neither buy nor choose.
            Taps("CarsGearsButton", "PreviousButton");
            Assert.Equal(("Locked", false, false), (shop.stateTxt.text, shop.buyButton.activeSelf, shop.chooseButton.activeSelf));
            Taps("ShopBackButton");
            Assert.Equal(GameScreens.InGame, ScreenManager.Instance.currentScreen.screenType);
            Billing.TestReset();
        }

        [Fact]
        public void UnlockableCounterReachingItsTargetUnlocksItsItemForGood()
        {
            var path = Boot.NewPrefsPath();
            Boot.ToPreStart(path);
            // The PlayForEverGear perk starts locked, and five busts followed by a Reload unlock
            // it once play resumes.
            int gear = (int)GearScript.Perks.PlayForEverGear;
            Assert.True(ItemManager.Instance.IsGearLocked(gear));
            UnlockableManager.Instance.bustedTimes = 5;
            ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 5f));
            EngineLoop.Run(0.2f);
            Assert.Equal(A.NotAvailable, ItemManager.Instance.gearAvailability[gear]);

            // Booting again from the same prefs file shows that both the bust count and the unlock
            // were saved.
            Boot.ToPreStart(path);
            Assert.Equal(5, UnlockableManager.Instance.bustedTimes);
            Assert.Equal(A.NotAvailable, ItemManager.Instance.gearAvailability[gear]);
        }
    }
}

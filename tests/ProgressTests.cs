/*
 * Drives the running game through the host's scene to check the progress screens end to end:
 * missions, upgrades, experience levels, skins, the shop, the roulette, the daily gift and saved
 * progress. Each test starts a fresh save through the TestWorld helpers, often editing its state
 * in a lambda first. It then clicks UI paths, lets game time pass and asserts on State, the
 * manager singletons and on-screen text. BotRun is the shared way to play a flight and reach the
 * scores screen. Tests that edit State by hand and then call Restart call StoreDataPool.Dump
 * first, so the restarted game reads the edited values.
 */
using System;
using System.Linq;
using GameFramework;
using Host;
using UnityEngine;
using Xunit;
using static Tests.TestWorld;

namespace Tests
{
    /// <summary>The progress screens, from the start, through the host's scene.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// Path prefix of the mission cards grid; tests append a card name such as "#1" and a child
        /// such as "btn_play" or "container_lock".
        /// </summary>
        const string Cards = "MenuManager/MissionMenu/Panel/cards_scroll/Viewport/cards_grid/";

        /// <summary>A run flown by the cheat panel's bot for some seconds, then a death and the scores.</summary>
        static void BotRun(float seconds)
        {
            // Two taps at the same point, with waits between them, take the game from the menu
            // into a flight; the rest of BotRun assumes a flight is under way once they are done.
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            // God mode keeps the bot alive for the whole timed phase, so the run lasts the full
            // number of seconds; both flags are cleared afterwards so the loop below can end the
            // run.
            PlayerController.Instance.IsGodMode = true;
            Find<CheatsManager>("Debug").IsBotEnabled = true;
            GameHost.Wait(seconds);
            Find<CheatsManager>("Debug").IsBotEnabled = false;
            PlayerController.Instance.IsGodMode = false;
            // Every half second the player is moved to x 10.5, one unit above the laser's height,
            // until the revive screen shows; after at most 20 tries (about 10 seconds) the loop
            // gives up and the Scores assertion below fails instead.
            for (int i = 0; i < 20 && CurrentScreen != MenuManager.Screens.Revive; i++)
            {
                PlayerController.Instance.transform.position = new Vector3(10.5f, Laser.Instance.transform.position.y + 1, 0);
                GameHost.Wait(0.5f);
            }
            // Closing the revive offer declines it; the 5 second wait lets the end screen come up
            // before the caller's checks.
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnClose");
            GameHost.Wait(5);
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
        }

        [Fact]
        public void AMissionDoneInARunIsClaimedOnceAndTheNextOneUnlocks()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnMissions");
            // The mission is taken by ID before the run, so its state and its Info rewards can be
            // checked after the run and the claim.
            var fly = MissionManager.Instance.GetMission("MissionFlyNMeters2");
            Assert.Equal("Fly 50 m in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Assert.Equal("0 / 50", Text("MenuManager/MissionMenu/Panel/progressBar/text"));
            // Before any run, card #1 offers play and card #2 is behind a lock.
            Assert.True(GameHost.FindPath(Cards + "#1/btn_play").activeSelf);
            Assert.True(GameHost.FindPath(Cards + "#2/container_lock").activeSelf);
            // Clicking a locked card only swaps the disclaimer text to the unlock hint and leaves
            // the menu open.
            Click(Cards + "#2");
            Assert.Equal("Complete the previous missions to unlock this one.", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Back(2.5f);

            // A 30 second bot flight must cover the 50 m in one flight, leaving the mission
            // complete with its reward still unclaimed.
            BotRun(30);
            Assert.True(Logged("mission_2_completed"));
            Assert.Equal(GameFramework.Mission.State.CompleteAndHasReward, fly.CurrentState);
            // Experience is compared with this reward alone, so the check holds only while the run
            // adds no other experience to the new save.
            Assert.Equal(fly.Info.ExpReward, State.Experience);
            Assert.True(GameHost.FindPath("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions").activeSelf);
            // Coins and batteries are read after this wait, so anything the end screen adds during
            // it is in the baseline and the checks below measure only the mission reward.
            GameHost.Wait(8);
            int coins = State.Coins, batteries = State.Battery;
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions", 4);
            Assert.Equal(MenuManager.Screens.Missions, CurrentScreen);
            // A finished mission's card shows a claim button; the first click pays coins and
            // batteries, sets Rewarded and logs an achievement report at 100 under the mission's
            // GooglePlayID.
            Assert.True(GameHost.FindPath(Cards + "#1/btn_claim").activeSelf);
            Click(Cards + "#1");
            Assert.Equal(coins + fly.Info.CoinsReward, State.Coins);
            Assert.Equal(batteries + fly.Info.BatteryReward, State.Battery);
            Assert.Equal(GameFramework.Mission.State.Rewarded, fly.CurrentState);
            Assert.True(Logged("Report achievement progress " + fly.Info.GooglePlayID + " 100"));
            // A second click on the same card pays nothing more: the coin total is still baseline
            // plus one reward.
            Click(Cards + "#1");
            Assert.Equal(coins + fly.Info.CoinsReward, State.Coins);
            // The mission at index 2 of the ordered list becomes ActiveUnlocked, and card #2 swaps
            // its lock for a play button.
            var next = MissionManager.Instance.MissionsOrderedList[2];
            Assert.Equal(GameFramework.Mission.State.ActiveUnlocked, next.CurrentState);
            // The disclaimer still shows the claimed mission until card #2 is clicked.
            Assert.Equal("Fly 50 m in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Assert.True(GameHost.FindPath(Cards + "#2/btn_play").activeSelf);
            Click(Cards + "#2");
            Assert.Equal("Collect 30 coins in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            // Clicking the already selected card a second time starts it, and after 7 seconds the
            // boosters screen shows.
            Click(Cards + "#2", 7);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            AssertNoErrors();
        }

        [Fact]
        public void AdditiveMissionsAddUpOverRuns()
        {
            // The first seven missions are marked Rewarded and the eighth ActiveUnlocked, so the
            // current mission is the additive one checked below.
            NewSaveAfterTutorial(state =>
            {
                foreach (var m in state.MissionStatus.Take(7)) m.MissionState = GameFramework.Mission.State.Rewarded;
                state.MissionStatus[7].MissionState = GameFramework.Mission.State.ActiveUnlocked;
            });
            var additive = MissionManager.Instance.GetCurrentMission();
            Assert.Equal("MissionFlyNMetersAdditive1", additive.ID);
            BotRun(4);
            // Blocks from the first run are read from the accumulator and must be above zero, or
            // the sum below would prove nothing.
            int first = SessionStatsManager.Instance.SessionStatsAccumulator.Blocks;
            Assert.True(first > 0);
            // Try Again starts a second run; six taps 0.45 s apart keep that flight going briefly.
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnTryAgain", 8);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            for (int i = 0; i < 6; i++)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.45f);
            }
            // This count comes from SessionStats, the current flight only, not from the
            // accumulator.
            int second = SessionStatsManager.Instance.SessionStats.Blocks;
            // Progress is the sum of both runs clamped to the requirement: with 12 and 5 blocks
            // and a requirement of 100 it is 17; with a requirement of 15 it is 15.
            Assert.Equal(Math.Min(first + second, additive.GetRequirement()), additive.GetProgressValue());
            Restart();
            // After the restart the accumulator holds only the first run's blocks; the blocks of
            // the unfinished second flight are not in it.
            Assert.Equal(first, SessionStatsManager.Instance.SessionStatsAccumulator.Blocks);
        }
    
        /// <summary>
        /// Upgrade slot states are told apart by whether a child's Image component is enabled, not
        /// by whether its GameObject is active.
        /// </summary>
        static bool Lit(string path) { return Find<UnityEngine.UI.Image>(path).enabled; }

        [Fact]
        public void UpgradesAreBoughtWithCoinsWithinTheHeroLevelAndTheNextRunUsesThem()
        {
            NewSaveAfterTutorial(state =>
            {
                state.Coins = 1200;
                state.Experience = 100;
            });
            Click("MenuManager/MainMenu/Panel/btnUpgrades");
            string panel = "MenuManager/UpgradesMenu/Panel/";
            Assert.Equal("More lives in every flight.", Text(panel + "upgrDisclamerText"));
            // With the Lives tab open first, slot 1 shows as owned, slot 2 as buyable and slot 3
            // as locked.
            Assert.True(Lit(panel + "upgrIcons_group/1/upgrade_icon") && Lit(panel + "upgrIcons_group/2/unlockable") && Lit(panel + "upgrIcons_group/3/locked_upgrade"));
            Assert.Equal("300", Text(panel + "btnUpgradeBuy/Text"));
            Click(panel + "btnUpgradeBuy");
            // Buying slot 2 at the shown price of 300 takes 1200 to 900 and raises Lives to level
            // 2.
            Assert.Equal(900, State.Coins);
            Assert.Equal(2, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Lives));
            Assert.True(Lit(panel + "upgrIcons_group/2/upgrade_icon"));
            // The next slot needs hero level 4, beyond what 100 experience gives, so a locked
            // button shows and clicking it changes neither coins nor screen.
            Assert.True(GameHost.FindPath(panel + "btnLocked").activeSelf);
            Assert.Equal("Hero level 4", Text(panel + "btnLocked/Text"));
            Click(panel + "btnLocked");
            Assert.Equal(900, State.Coins);
            Assert.Equal(MenuManager.Screens.Upgrades, CurrentScreen);

            // With 100 coins the 200 coin magnet upgrade can't be paid, so the locked buy button
            // shows and leads to the shop instead.
            State.Coins = 100;
            Click(panel + "tabs_group_on/container4/magnet");
            Assert.Equal("Pulls coins from further away.", Text(panel + "upgrDisclamerText"));
            Assert.True(GameHost.FindPath(panel + "btnUpgradeBuyLocked").activeSelf);
            Assert.Equal("200", Text(panel + "btnUpgradeBuyLocked/Text"));
            Click(panel + "btnUpgradeBuyLocked");
            Assert.Equal(MenuManager.Screens.Shop, CurrentScreen);
            Back(1);
            Assert.Equal(MenuManager.Screens.Upgrades, CurrentScreen);
            State.Coins = 900;
            Click(panel + "tabs_group_on/container4/magnet");
            Click(panel + "btnUpgradeBuy");
            Click(panel + "tabs_group_on/container3/cannon");
            Click(panel + "btnUpgradeBuy");
            Click(panel + "tabs_group_on/container2/rocketjump");
            Click(panel + "btnUpgradeBuy");
            // Magnet, cannon and rocket jump cost 200, 300 and 300, leaving 900 - 800 = 100 coins.
            Assert.Equal(900 - 200 - 300 - 300, State.Coins);

            Restart();
            // After a restart the bought levels are still there: Lives 2, Energy 2, Rocket 2,
            // Magnet 1.
            Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { Upgrade.UpgradeType.Lives, Upgrade.UpgradeType.Energy, Upgrade.UpgradeType.Rocket, Upgrade.UpgradeType.Magnet }
                .Select(UpgradeManager.GetCurrentUpgradeLevel));
            ToMainMenu();
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            // Starting a flight applies the bought levels: 3 lives, 3 energy, a cannon delay of 5
            // and a magnet value of 2.
            Assert.Equal(3, PlayerController.Instance.Life);
            Assert.Equal(3, PlayerController.Instance.Energy);
            Assert.Equal(5, PlayerController.Instance.CannonDelay);
            Assert.Equal(2, UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Magnet).GetCurrentValue());

            // The fifth slot is bought too.
            NewSaveAfterTutorial(state =>
            {
                // Lives starts at level 4 with 2300 experience and 4000 coins, so slot 5 is
                // buyable and its price takes every coin.
                state.UpgradeLevel.Find(u => u.UpgradeName == Upgrade.UpgradeType.Lives).UpgradeLevel = 4;
                state.Experience = 2300;
                state.Coins = 4000;
            });
            Click("MenuManager/MainMenu/Panel/btnUpgrades");
            Assert.True(Lit(panel + "upgrIcons_group/4/upgrade_icon") && Lit(panel + "upgrIcons_group/5/unlockable"));
            Click(panel + "btnUpgradeBuy");
            Assert.Equal(0, State.Coins);
            Assert.True(Lit(panel + "upgrIcons_group/5/upgrade_icon"));
            // Once the last slot is owned the buy button is hidden.
            Assert.False(GameHost.FindPath(panel + "btnUpgradeBuy").activeSelf);
        }

        [Fact]
        public void ExperienceAndLevelShowAsTheLevelupTableSays()
        {
            // 175 experience shows level 2 with a half-full bar: level 2 spans 100 to 250, and 75
            // of its 150 points is 0.5.
            NewSaveAfterTutorial(state => state.Experience = 175);
            Assert.Equal("2", Text("MenuManager/CurrencyMenu/Experience/levelText"));
            Assert.Equal(0.5f, Find<UnityEngine.UI.Image>("MenuManager/CurrencyMenu/Experience/bar").fillAmount, 3);
            State.Experience = 250;
            // One frame lets the currency bar pick up the changed experience before it is read.
            GameHost.Frames(1);
            Assert.Equal("3", Text("MenuManager/CurrencyMenu/Experience/levelText"));
            // At exactly 250 the level becomes 3 and the bar starts empty again.
            Assert.Equal(0, Find<UnityEngine.UI.Image>("MenuManager/CurrencyMenu/Experience/bar").fillAmount, 3);
            State.Experience = 100000;
            GameHost.Frames(1);
            Assert.Equal("10", Text("MenuManager/CurrencyMenu/Experience/levelText"));
            // 100000 experience shows level 10 with the bar full.
            Assert.Equal(1, Find<UnityEngine.UI.Image>("MenuManager/CurrencyMenu/Experience/bar").fillAmount);

            State.Experience = 0;
            // From zero experience, a 30 second run ends on level 1; after 3 more seconds the end
            // screen shows 50 of the 100 points level 1 needs, a bar of 0.5.
            BotRun(30);
            Assert.Equal("1", Text("MenuManager/GameEnd/GameEnd/middle_part/lvlText"));
            GameHost.Wait(3);
            Assert.Equal("50 / 100", Text("MenuManager/GameEnd/GameEnd/middle_part/progressBar/text"));
            Assert.Equal(0.5f, Find<UnityEngine.UI.Image>("MenuManager/GameEnd/GameEnd/middle_part/progressBar/bar").fillAmount, 2);
        }
    
        /// <summary>
        /// A hero's skin variation is seen through the name of the shared material on that hero's
        /// body mesh.
        /// </summary>
        static string BodyMaterial(int hero)
        {
            return Find<MeshRenderer>("protagonist/hero" + hero + "/root/body").sharedMaterial.name;
        }

        [Fact]
        public void SkinsAreBrowsedBoughtWithCoinsAndWornAfterARestart()
        {
            NewSaveAfterTutorial(state => state.Coins = 600);
            Click("MenuManager/MainMenu/Panel/btnSkin");
            string panel = "MenuManager/CustomMenu/Panel/";
            Assert.Equal(MenuManager.Screens.Skin, CurrentScreen);
            Assert.Equal("Classic", Text(panel + "NamePanel/nameText"));
            Assert.Equal("Unlocked", Text(panel + "Button/btnLock/Text"));
            Assert.Equal("hero1_v1_body", BodyMaterial(1));

            // Picking Crimson previews its material at once, before it is bought.
            Click(panel + "Items/item1");
            Assert.Equal("Crimson", Text(panel + "NamePanel/nameText"));
            Assert.Equal("<sprite=1>500", Text(panel + "Button/btnBuy/Text"));
            Assert.Equal("hero1_v2_body", BodyMaterial(1));
            Click(panel + "Button/btnBuy");
            // The 500 coin price takes 600 to 100, and the bought item becomes the current
            // variation, 1.
            Assert.Equal(100, State.Coins);
            Assert.Equal(1, State.CurrentSkinVariation);
            Assert.True(GameHost.FindPath(panel + "Button/btnLock").activeSelf);

            Click(panel + "Items/item2");
            // With 100 coins item2 can't be paid, so the buy button opens the shop and no coins
            // are taken.
            Click(panel + "Button/btnBuy");
            Assert.Equal(MenuManager.Screens.Shop, CurrentScreen);
            Assert.Equal(100, State.Coins);
            Back(1);
            Assert.Equal(MenuManager.Screens.Skin, CurrentScreen);

            // Switching hero activates hero2, hides hero1 and makes the player's root hero2's
            // root.
            Click(panel + "btnNextHero");
            Assert.Equal("Robot", Text(panel + "NamePanel/nameText"));
            Assert.True(GameHost.FindPath("protagonist/hero2").activeSelf);
            Assert.False(GameHost.FindPath("protagonist/hero1").activeSelf);
            Assert.Same(GameHost.FindPath("protagonist/hero2/root").transform, PlayerController.Instance.GetRoot());
            State.Coins = 3000;
            Click(panel + "Items/item1");
            Assert.Equal("<sprite=1>2500", Text(panel + "Button/btnBuy/Text"));
            Click(panel + "Items/item2");
            // Robot's item2 is not for sale: clicking its lock button takes no coins and grants no
            // skin.
            Assert.Equal("Coming soon", Text(panel + "Button/btnLock/Text"));
            Click(panel + "Button/btnLock");
            Assert.Equal(3000, State.Coins);
            Assert.False(SkinsManager.Instance.HasSkin(1, 2));
            Click(panel + "btnClose");
            // Closing the menu goes back to the worn hero1 with its bought Crimson material, not
            // the browsed Robot.
            Assert.True(GameHost.FindPath("protagonist/hero1").activeSelf);
            Assert.Equal("hero1_v2_body", BodyMaterial(1));

            QuitAndRestart();
            GameHost.Frames(2);
            // The chosen variation and material come back after a quit and restart, and the
            // player's root is hero1's again.
            Assert.Equal(1, State.CurrentSkinVariation);
            Assert.Equal("hero1_v2_body", BodyMaterial(1));
            Assert.Same(GameHost.FindPath("protagonist/hero1/root").transform, PlayerController.Instance.GetRoot());
        }

        /// <summary>A product id of the InAppPurchase table, by its ending.</summary>
        static string ProductId(string ending)
        {
            // Scans every row of the InAppPurchase table; Single throws when no id or more than
            // one id ends with the given ending, failing the test.
            var table = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.InAppPurchase>();
            return Enumerable.Range(0, table.GetLineCount()).Select(i => table.Get(i).PurchaseID).Single(id => id.EndsWith(ending));
        }

        [Fact]
        public void ShopPurchasesEndUnpaidAndThePaidMultiplierHidesItsCard()
        {
            NewSaveAfterTutorial(state => state.Coins = 10);
            Click("MenuManager/MainMenu/Panel/btnShop");
            string panel = "MenuManager/ShopMenu/Panel/";
            Assert.Equal("<sprite=1>5000 and <sprite=0>12", Text(panel + "item3/packDisclaimer"));
            Assert.Equal("Double coins forever!", Text(panel + "item1/packDisclaimer"));
            // Each of the four buys ends unpaid, yet each still raises purchase_counter, so the
            // counter counts attempts.
            foreach (var card in new[] { "item1", "item2", "item5", "itemBatteries" }) Click(panel + card + "/btnBuy");
            Assert.Equal(4, Log.Count(l => l.Contains("ended unpaid")));
            Assert.Equal(4, PlayerPrefs.GetInt("purchase_counter"));
            Click(panel + "btnRestore");
            Assert.True(Logged("restore ended: nothing to restore"));
            // Nothing unpaid changed the save: coins stay 10, batteries 6, no coin multiplier, and
            // the multiplier card can still be bought.
            Assert.Equal(10, State.Coins);
            Assert.Equal(6, State.Battery);
            Assert.False(State.IsCoinMultiplierEnabled);
            Assert.True(GameHost.FindPath(panel + "item1/btnBuy").activeSelf);

            InAppManager.Instance.MarkPaid(ProductId(".pack1"));
            // Marking pack1 paid adds 2000 coins: 10 becomes 2010.
            Assert.Equal(2010, State.Coins);
            InAppManager.Instance.MarkPaid(ProductId(".2x_coins"));
            // The shop is closed and opened again so the multiplier card shows sold out in place
            // of its buy button.
            Back(1);
            Click("MenuManager/MainMenu/Panel/btnShop");
            Assert.False(GameHost.FindPath(panel + "item1/btnBuy").activeSelf);
            Assert.True(GameHost.FindPath(panel + "item1/soldOut").activeSelf);
            PlayerController.Instance.AddCoins(3, true);
            // With the multiplier paid, adding 3 coins this way adds 6: 2010 becomes 2016.
            Assert.Equal(2016, State.Coins);
        }
    
        [Fact]
        public void TheRouletteSpinsAfterAVideoPaysItsSlotAndWaitsOutItsCooldown()
        {
            NewSaveAfterTutorial();
            // The wait lets the main menu show the mark on the roulette button that means a spin
            // is available.
            GameHost.Wait(1.5f);
            Assert.True(GameHost.FindPath("MenuManager/MainMenu/Panel/btnRoulette/explSign").activeSelf);
            Click("MenuManager/MainMenu/Panel/btnRoulette");
            string panel = "MenuManager/RouletteMenu/Panel/";
            Assert.Equal(MenuManager.Screens.Roulette, CurrentScreen);
            Assert.Equal("Watch a video to spin the wheel!", Text(panel + "mainText"));
            Assert.Equal("50", Text(panel + "rouletteGroup/roulette/slot0/coinsText"));
            Assert.Equal("3", Text(panel + "rouletteGroup/roulette/slot5/batteryText"));
            int coins = State.Coins, batteries = State.Battery;

            // Watching the video spins the wheel within 13 seconds, after which the roulette is no
            // longer available.
            Click(panel + "btnVideo", 13);
            Assert.True(Roulette.Roulette.IsAvailable() == false);
            var table = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Roulette>();
            var prizes = Enumerable.Range(0, table.GetLineCount()).Select(table.Get).ToList();
            // The gain must match one row of the Roulette table in both coins and batteries, e.g.
            // +50 coins and +0 batteries needs a row with 50 and 0.
            Assert.Contains(prizes, p => p.CoinPrize == State.Coins - coins && p.BatteryPrize == State.Battery - batteries);
            // The result text names the larger of the two gains.
            Assert.Contains(Math.Max(State.Coins - coins, State.Battery - batteries).ToString(), Text(panel + "mainText"));
            Assert.Contains("!", Text(panel + "mainText"));
            // The spin's time is stored as now, within a minute, and starts the cooldown.
            Assert.True(Math.Abs(DateTime.Now.Ticks - State.LastRoulettePlayTime) < TimeSpan.FromMinutes(1).Ticks);

            Click(panel + "btnVideo", 2);
            // A second video click during the cooldown shows no second video.
            Assert.Equal(1, Log.Count(l => l.Contains("rewarded video shown")));
            Click(panel + "btnClose");
            // Closing the roulette logs a notification permission request.
            Assert.True(Logged("[notifications] permission requested"));
            GameHost.Wait(1.5f);
            Assert.False(GameHost.FindPath("MenuManager/MainMenu/Panel/btnRoulette/explSign").activeSelf);
            Click("MenuManager/MainMenu/Panel/btnRoulette");
            // The cooldown text reads 14 or 15 minutes with two-digit seconds.
            Assert.Matches("^Next spin in 1[45]:[0-9][0-9]$", Text(panel + "mainText"));

            QuitAndRestart();
            Assert.False(Roulette.Roulette.IsAvailable());
            // The spin time is moved 16 minutes back and written to the store, so after the
            // restart the cooldown has passed.
            State.LastRoulettePlayTime = DateTime.Now.AddMinutes(-16).Ticks;
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            Assert.True(Roulette.Roulette.IsAvailable());
        }

        [Fact]
        public void TheDailyGiftPaysDoublesForAVideoAndWaitsADayAgain()
        {
            NewSave();
            // Rated and RatedVersion are set before the wait; the test then expects the main
            // screen with no popup in front of it.
            PlayerPrefs.SetInt("Rated", 1);
            PlayerPrefs.SetString("RatedVersion", Application.version);
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            // A claim 23 hours ago gives no gift on restart; one 25 hours ago does.
            State.LastDailyBonusPlayTime = DateTime.Now.AddHours(-23).Ticks;
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);

            State.LastDailyBonusPlayTime = DateTime.Now.AddHours(-25).Ticks;
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            int coins = State.Coins, batteries = State.Battery;
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Gift, CurrentScreen);
            int gotCoins = State.Coins - coins, gotBatteries = State.Battery - batteries;
            Assert.True(gotCoins + gotBatteries > 0);
            string description = Text("MenuManager/GiftPopup/Panel/description");
            // The text names the larger gift with its sprite, 1 for coins and 0 for batteries, and
            // a tie takes 0: 100 coins and 0 batteries reads "You got <sprite=1>100!".
            Assert.Equal(string.Format("You got {0}{1}!", gotCoins > gotBatteries ? "<sprite=1>" : "<sprite=0>", Math.Max(gotCoins, gotBatteries)), description);

            // The video doubles the gift, adding the same amounts again.
            Click("MenuManager/GiftPopup/Panel/btnVideo", 2);
            Assert.Equal(coins + 2 * gotCoins, State.Coins);
            Assert.Equal(batteries + 2 * gotBatteries, State.Battery);
            Assert.StartsWith("Doubled!", Text("MenuManager/GiftPopup/Panel/description"));
            // The video button is then disabled, and a further click adds nothing.
            Assert.False(Find<UnityEngine.UI.Button>("MenuManager/GiftPopup/Panel/btnVideo").interactable);
            Click("MenuManager/GiftPopup/Panel/btnVideo", 2);
            Assert.Equal(coins + 2 * gotCoins, State.Coins);
            Click("MenuManager/GiftPopup/Panel/btnContinue", 3);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            // Once continued, the gift is not available again, and a restart opens on the main
            // screen.
            Assert.False(GiftMenu.IsAvailable());
            QuitAndRestart();
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
        }

        [Fact]
        public void ProgressSurvivesAQuitAndTheCloudHoldsTheSameSave()
        {
            // CurrentSkin 1 with a skin for hero 1 is what makes the object named hero2 active
            // after the restart.
            NewSaveAfterTutorial(state =>
            {
                state.Coins = 777;
                state.Battery = 9;
                state.Skins.Add(new StoreData.Skin { Hero = 1, Variation = 0 });
                state.CurrentSkin = 1;
                state.UpgradeLevel.Find(u => u.UpgradeName == Upgrade.UpgradeType.Magnet).UpgradeLevel = 3;
            });
            // Music mute and language are set after the save edit, and both come back after the
            // quit.
            SoundManager.SetMusicMuted(true);
            I2.Loc.LocalizationManager.CurrentLanguage = "German";
            QuitAndRestart();
            ToMainMenu();
            Assert.Equal("777", Text("MenuManager/CurrencyMenu/CoinsText"));
            Assert.Equal("9", Text("MenuManager/CurrencyMenu/BatteryText"));
            Assert.Equal(3, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Magnet));
            Assert.Equal(GameFramework.Mission.State.Rewarded, MissionManager.Instance.GetMission("MissionCompleteTutorial").CurrentState);
            Assert.True(GameHost.FindPath("protagonist/hero2").activeSelf);
            Assert.True(SoundManager.GetMusicMuted());
            Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);

            // The phone's own save is lost; the cheat panel loads the copy the quit put in the cloud.
            System.IO.File.Delete(PlayerPrefs.FilePath);
            // With the local save file deleted the game starts from zero coins.
            Restart();
            Assert.Equal(0, State.Coins);
            // The cheat panel's Load snapshot brings back the copy the quit stored, and after a
            // restart the 777 coins return.
            GameHost.Gui("Cheats");
            GameHost.Gui("Load snapshot");
            Restart();
            Assert.Equal(777, State.Coins);
        }
    }
}

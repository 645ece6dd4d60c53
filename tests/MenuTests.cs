/*
 * Drives the menus through the host's scene. Click presses a button found by its hierarchy path,
 * Back goes back, and GameHost.Wait and Frames let game time pass; each test then checks
 * CurrentScreen, lines in Log, saved State or which objects are active. Tests start from NewSave
 * or NewSaveAfterTutorial, and Restart or QuitAndRestart begin a new run on the same save, which
 * is how a kept choice is checked. Several checks read log lines written by the stub services for
 * social, billing, ads and opening URLs, not real screens.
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
    /// <summary>The menu jobs, from the start, through the host's scene.</summary>
    public class MenuTests
    {
        [Fact]
        public void MainMenuButtonsOpenTheirScreens()
        {
            NewSaveAfterTutorial();
            // Each entry is button:screen; the screen part is parsed into MenuManager.Screens, and
            // Back with 2.5 seconds of time must bring the main menu back before the next pair.
            string[] screens = { "btnMissions:Missions", "btnUpgrades:Upgrades", "btnSkin:Skin", "btnShop:Shop", "btnSettings:Settings", "btnRoulette:Roulette" };
            foreach (var pair in screens)
            {
                string[] p = pair.Split(':');
                Click("MenuManager/MainMenu/Panel/" + p[0]);
                Assert.Equal(Enum.Parse<MenuManager.Screens>(p[1]), CurrentScreen);
                Back(2.5f);
                Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            }

            // The first press only signs in and stays on the main menu; once signed in, the same
            // button opens the PGS popup.
            Click("MenuManager/MainMenu/Panel/btnGameCenter");
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            Assert.True(GameCenterManager.IsLoggedIn());
            Click("MenuManager/MainMenu/Panel/btnGameCenter");
            Assert.Equal(MenuManager.Screens.PGS, CurrentScreen);
            Click("MenuManager/PGSPopup/Panel/btnAchievements");
            Click("MenuManager/PGSPopup/Panel/btnLeaderboards");
            // The achievements line comes from the game's own code, not from the Social stub,
            // whose line differs; the leaderboards line is the stub's ShowLeaderboardUI.
            Assert.True(Logged("Social platform show achievements UI") && Logged("Social: leaderboards shown"));
            Click("MenuManager/PGSPopup/Panel/btnClose", 2.5f);

            Click("MenuManager/MainMenu/Panel/btnMoreGames", 0.1f);
            Assert.True(Logged("Chartboost more apps shown"));
            // While the more-games view is up, quitting is blocked; two seconds later canQuit is
            // back on.
            Assert.False(MenuManager.canQuit);
            GameHost.Wait(2);
            Assert.True(MenuManager.canQuit);
            Click("MenuManager/MainMenu/Panel/btnAchievements");
            // There are two lines: one from the popup's button above and one from this main-menu
            // button.
            Assert.Equal(2, Log.Count(l => l.Contains("Social platform show achievements UI")));
            AssertNoErrors();
        }

        [Fact]
        public void BadgesFollowTheSave()
        {
            NewSave();
            ToMainMenu();
            // A new save shows only the skin badge; upgrades and missions have nothing new yet.
            Assert.False(GameHost.FindPath("MenuManager/MainMenu/Panel/btnUpgrades/newSign").activeSelf);
            Assert.False(GameHost.FindPath("MenuManager/MainMenu/Panel/btnMissions/newSign").activeSelf);
            Assert.True(GameHost.FindPath("MenuManager/MainMenu/Panel/btnSkin/newSign").activeSelf);

            // Experience, coins, a waiting tutorial reward and skins 0 and 1 with variants 0 to 2
            // marked watched are written with Dump; after Restart all three badges are expected to
            // flip.
            State.Experience = 100;
            State.Coins = 1000;
            MissionManager.Instance.GetMission("MissionCompleteTutorial").CurrentState = GameFramework.Mission.State.CompleteAndHasReward;
            for (int s = 0; s < 2; s++)
            {
                for (int v = 0; v < 3; v++) SkinsManager.Instance.SetSkinWatched(s, v);
            }
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            ToMainMenu();
            Assert.True(GameHost.FindPath("MenuManager/MainMenu/Panel/btnUpgrades/newSign").activeSelf);
            Assert.True(GameHost.FindPath("MenuManager/MainMenu/Panel/btnMissions/newSign").activeSelf);
            Assert.False(GameHost.FindPath("MenuManager/MainMenu/Panel/btnSkin/newSign").activeSelf);
        }
    
        /// <summary>
        /// A toggle's on and off art are separate Images, and the one showing is the one enabled.
        /// </summary>
        static bool Shown(string path)
        {
            return Find<UnityEngine.UI.Image>(path).enabled;
        }

        [Fact]
        public void SettingsToggleSoundAndMusicAndKeepThem()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            string panel = "MenuManager/SettingsMenu/Panel/";
            Assert.True(Shown(panel + "toggleSound_on") && !Shown(panel + "toggleSound_off"));
            Log.Clear();
            // Muting sound still logs the press sound; after the restart, unmuting logs none, as
            // that press comes while sound is still muted.
            Click(panel + "toggleSound_on");
            Assert.Contains("[sound] Button_Press", Log);
            Click(panel + "toggleMusic_on");
            Assert.True(SoundManager.GetSoundMuted() && SoundManager.GetMusicMuted());
            Assert.True(Shown(panel + "toggleSound_off") && !Shown(panel + "toggleSound_on"));
            Assert.True(Shown(panel + "toggleMusic_off") && !Shown(panel + "toggleMusic_on"));
            Click(panel + "toggleMusic_off");
            Assert.False(SoundManager.GetMusicMuted());

            // A new run must bring the toggles back as they were left: sound off, music on.
            QuitAndRestart();
            ToMainMenu();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            Assert.True(Shown(panel + "toggleSound_off") && Shown(panel + "toggleMusic_on"));
            Log.Clear();
            Click(panel + "toggleSound_off");
            Assert.False(SoundManager.GetSoundMuted());
            Assert.DoesNotContain("[sound] Button_Press", Log);
        }

        [Fact]
        public void SettingsLinksRestoreAndPlayServices()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            string panel = "MenuManager/SettingsMenu/Panel/";
            int coins = State.Coins;
            // With nothing bought, restore changes no coins and leaves the coin multiplier off.
            Click(panel + "btnRestore");
            Assert.True(Logged("[billing] restore ended: nothing to restore"));
            Assert.Equal(coins, State.Coins);
            Assert.False(State.IsCoinMultiplierEnabled);
            Click(panel + "btnFacebook");
            Click(panel + "btnMoreGames");
            Assert.True(Logged("OpenURL: https://www.facebook.com/") && Logged("OpenURL: market://search"));

            Click(panel + "btnGpsConnect");
            Assert.True(GameCenterManager.IsLoggedIn());
            Click(panel + "btnGpsAchievements");
            Click(panel + "btnGpsLeaderboards");
            Assert.True(Logged("Social platform show achievements UI") && Logged("Social: leaderboards shown"));
            // Disconnecting signs out at once, but the button hides only later: it is still shown
            // after 0.5 seconds and is gone, replaced by Connect, after one more.
            Click(panel + "btnGpsDisconnect", 0.5f);
            Assert.False(GameCenterManager.IsLoggedIn());
            Assert.True(GameHost.FindPath(panel + "btnGpsDisconnect").activeSelf);
            GameHost.Wait(1);
            Assert.False(GameHost.FindPath(panel + "btnGpsDisconnect").activeSelf);
            Assert.True(GameHost.FindPath(panel + "btnGpsConnect").activeSelf);
            AssertNoErrors();
        }
    
        [Fact]
        public void EachLanguageCardSwitchesTheTextsAndTheChoiceIsKept()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            Click("MenuManager/SettingsMenu/Panel/btnLanguage");
            Assert.Equal(MenuManager.Screens.Language, CurrentScreen);
            string grid = "MenuManager/LanguageMenu/Panel/language_scroll/Viewport/languageItems_grid/card_languageItem_";
            // A new save starts with the uk card selected.
            Assert.True(Find<Animator>(grid + "uk").GetBool("isSelected"));

            string[] cards = { "uk", "ru", "fr", "it", "ge", "es", "pt", "ja", "ko", "ch" };
            var seen = new System.Collections.Generic.HashSet<string>();
            foreach (var card in cards)
            {
                Click(grid + card, 0.1f);
                Assert.True(Find<Animator>(grid + card).GetBool("isSelected"));
                Assert.Equal(1, cards.Count(c => Find<Animator>(grid + c).GetBool("isSelected")));
                // HashSet.Add returns false on a repeat, so each of the ten languages must give a
                // different text for the same key.
                Assert.True(seen.Add(I2.Loc.ScriptLocalization.Get("mission_complete")));
            }
            Assert.Equal("Chinese", I2.Loc.LocalizationManager.CurrentLanguage);
            Click(grid + "ru");
            Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
            // The booster hint is switched on only to read its text in Russian, then off again.
            var boosterHint = GameHost.FindPath("MenuManager/BoostMenu");
            boosterHint.SetActive(true);
            Assert.Equal("Нажмите, чтобы начать", Text("MenuManager/BoostMenu/Text"));
            boosterHint.SetActive(false);

            Back(2.5f);
            Assert.Equal(MenuManager.Screens.Settings, CurrentScreen);
            Click("MenuManager/SettingsMenu/Panel/btnLanguage");
            // Reopening the menu marks the stored choice, ru, not the last card clicked in the
            // loop.
            Assert.True(Find<Animator>(grid + "ru").GetBool("isSelected"));
            Assert.False(Find<Animator>(grid + "ch").GetBool("isSelected"));

            QuitAndRestart();
            ToMainMenu();
            Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
            Click("MenuManager/MainMenu/Panel/btnMissions");
            // After the restart the language is still Russian, both for lookups and for text
            // already on the missions screen.
            Assert.Equal("Выполните предыдущие задания, чтобы открыть это.", I2.Loc.ScriptLocalization.Get("mission_locked_description"));
            Assert.StartsWith("Пролетите", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
        }

        [Fact]
        public void HelpAndCreditsOpenScrollAndGoBack()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            // The help scroll is moved off the top first, so opening Help must reset it to 1.
            Find<UnityEngine.UI.ScrollRect>("MenuManager/HelpMenu/Panel/scrollText").verticalNormalizedPosition = 0.3f;
            Click("MenuManager/SettingsMenu/Panel/btnHelp");
            Assert.Equal(MenuManager.Screens.Help, CurrentScreen);
            Assert.Equal(1f, Find<UnityEngine.UI.ScrollRect>("MenuManager/HelpMenu/Panel/scrollText").verticalNormalizedPosition);
            Back();
            Assert.Equal(MenuManager.Screens.Settings, CurrentScreen);

            Click("MenuManager/SettingsMenu/Panel/btnCredits");
            Assert.Equal(MenuManager.Screens.Credits, CurrentScreen);
            // Credits start with the app version, and opening them logs the about event.
            Assert.StartsWith("Version " + Application.version, Text("MenuManager/CreditsMenu/Panel/scrollText/ViewPort/creditsText"));
            Assert.True(Logged("menu_settings_about_open"));
            Back();
            Assert.Equal(MenuManager.Screens.Settings, CurrentScreen);
            Back();
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
        }
    
        [Fact]
        public void RatePromptComesOnTheFifthReturnAndNotAgainAfterRating()
        {
            NewSave();
            TutorialDone();
            Restart();
            ToMainMenu();
            // Three round trips to Missions leave the main menu in place; the fourth return brings
            // up the rate prompt.
            for (int i = 0; i < 3; i++)
            {
                Click("MenuManager/MainMenu/Panel/btnMissions");
                Back(2.5f);
                Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            }
            Click("MenuManager/MainMenu/Panel/btnMissions");
            Back(2.5f);
            Assert.Equal(MenuManager.Screens.Rate, CurrentScreen);
            // Backing out of the prompt is logged as a refusal.
            Back(2.5f);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            Assert.True(Logged("rate_game_REFUSE"));

            // After ResetRateParameters, it takes five returns from Settings for the prompt to
            // come back.
            RateMenu.ResetRateParameters();
            for (int i = 0; i < 5; i++)
            {
                Click("MenuManager/MainMenu/Panel/btnSettings");
                Back(2.5f);
            }
            Assert.Equal(MenuManager.Screens.Rate, CurrentScreen);
            Click("MenuManager/RatePopup/Panel/btnRate", 2.5f);
            Assert.True(Logged("OpenURL: market://details?id=" + Application.bundleIdentifier));
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            // Once the game is rated, twelve more returns never bring the prompt.
            for (int i = 0; i < 12; i++)
            {
                Click("MenuManager/MainMenu/Panel/btnSettings");
                Back(2.5f);
                Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            }
        }

        [Fact]
        public void BackKeyFollowsEachMenuAndQuitsFromTheMainMenu()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnUpgrades");
            // The locked button leaves the screen as it is, and the shop opened from the currency
            // bar goes back to Upgrades, not to the main menu.
            Click("MenuManager/UpgradesMenu/Panel/btnLocked");
            Assert.Equal(MenuManager.Screens.Upgrades, CurrentScreen);
            Click("MenuManager/CurrencyMenu/btnShop");
            Assert.Equal(MenuManager.Screens.Shop, CurrentScreen);
            Back();
            Assert.Equal(MenuManager.Screens.Upgrades, CurrentScreen);
            Back(2.5f);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            Click("MenuManager/MainMenu/Panel/btnSettings");
            Click("MenuManager/SettingsMenu/Panel/btnLanguage");
            Back();
            Assert.Equal(MenuManager.Screens.Settings, CurrentScreen);
            Back(2.5f);

            // Back 0.1 seconds after more games does not quit, but after 1.5 seconds Escape quits
            // within two frames, and quitting has left a copy of the save in the cloud folder.
            Click("MenuManager/MainMenu/Panel/btnMoreGames", 0.2f);
            Back(0.1f);
            Assert.False(Engine.HasQuit);
            GameHost.Wait(1.5f);
            GameHost.Key(KeyCode.Escape);
            GameHost.Frames(2);
            Assert.True(Engine.HasQuit);
            Assert.True(System.IO.File.Exists(iCloud.CloudFile));
        }

        [Fact]
        public void CheatPanelPagesChangeTheSave()
        {
            // The roulette is stamped as played now, so neither it nor the gift is available until
            // their timers are reset from the panel.
            NewSaveAfterTutorial(state => state.LastRoulettePlayTime = DateTime.Now.Ticks);
            // The panel's buttons can't be pressed before it is opened, so Gui gives false until
            // the first Cheats press.
            Assert.False(GameHost.Gui("battery +10"));
            Assert.True(GameHost.Gui("Cheats"));
            Assert.True(State.IsPlayerUseCheats);
            GameHost.Gui("battery +10");
            GameHost.Gui("coins +1000");
            GameHost.Gui("exp +100");
            GameHost.Frames(1);
            // A new save's 6 batteries plus 10 make 16, and 100 experience reaches level 2.
            Assert.Equal(16, State.Battery);
            Assert.Equal(1000, State.Coins);
            Assert.Contains("Level= 2", GUILayout.LastFrame);
            Assert.Contains("coins: 1000  batteries: 16  level: 2", GameHost.Show());
            GameHost.Wait(0.5f);
            Assert.Equal("1000", Text("MenuManager/CurrencyMenu/CoinsText"));

            // Each further Cheats press turns to the next page (missions, then upgrades, then gift
            // and roulette), and after the last page the frame holds only the two lines checked
            // below.
            GameHost.Gui("Cheats");
            Assert.Contains("Missions:", GUILayout.LastFrame);
            GameHost.Gui("Complete current mission");
            Assert.Equal(GameFramework.Mission.State.CompleteAndHasReward, MissionManager.Instance.GetCurrentMission().CurrentState);
            GameHost.Gui("Cheats");
            GameHost.Gui("Upgrade Magnet");
            Assert.Equal(1, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Magnet));
            GameHost.Gui("Reset Upgrades");
            Assert.Equal(0, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Magnet));
            GameHost.Gui("Cheats");
            GameHost.Gui("Show gift");
            Assert.Equal(MenuManager.Screens.Gift, CurrentScreen);
            Assert.False(GiftMenu.IsAvailable() || Roulette.Roulette.IsAvailable());
            GameHost.Gui("Reset gift timer");
            GameHost.Gui("Reset roulette timer");
            Assert.True(GiftMenu.IsAvailable() && Roulette.Roulette.IsAvailable());
            GameHost.Gui("Cheats");
            Assert.Equal(new[] { "[Cheats]", "!cheated game" }, GUILayout.LastFrame);
            // The reset timers are kept across a restart.
            Restart();
            Assert.True(GiftMenu.IsAvailable() && Roulette.Roulette.IsAvailable());

            GameHost.Gui("Cheats");
            // Resetting progress quits the game, and the next run starts with 0 coins and no cheat
            // mark.
            GameHost.Gui("reset progress");
            GameHost.Frames(1);
            Assert.True(Engine.HasQuit);
            Restart();
            Assert.Equal(0, State.Coins);
            Assert.False(State.IsPlayerUseCheats);
        }

        [Fact]
        public void BotPlaysARunAndTheTimeScaleIsApplied()
        {
            NewSaveAfterTutorial();
            var cheats = Find<CheatsManager>("Debug");
            // With TimeScale 2, one second of Wait moves Time.time by 2, checked to one decimal
            // place.
            cheats.TimeScale = 2;
            float before = Time.time;
            GameHost.Wait(1);
            Assert.Equal(before + 2, Time.time, 1);
            cheats.TimeScale = 1;

            // A tap on the main menu and eight seconds lead to the Boosters screen.
            GameHost.Tap(540, 960);
            GameHost.Wait(8);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            GameHost.Gui("Cheats");
            GameHost.Gui("Bot");
            // With the bot on, flight still waits for a tap; after it, twenty seconds give god
            // mode, the game screen and more than 15 blocks.
            GameHost.Wait(2);
            Assert.False(PlayerController.Instance.IsFlyStarted());
            GameHost.Tap(540, 960);
            GameHost.Wait(20);
            Assert.True(PlayerController.Instance.IsGodMode);
            Assert.True(PlayerController.Instance.IsFlyStarted());
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);
            Assert.True(SessionStatsManager.Instance.SessionStats.Blocks > 15);
        }

        [Fact]
        public void TheFpsMeterCountsOnceTheCheatPanelShowsIt()
        {
            NewSave();
            ToMainMenu();
            // Four Cheats presses reach the page with Show FPS, and after 1.2 seconds the meter
            // reads 60.
            for (int page = 0; page < 4; page++) GameHost.Gui("Cheats");
            GameHost.Gui("Show FPS");
            GameHost.Wait(1.2f);
            Assert.StartsWith("FPS = 60", Text("Debug/FPSMeter"));
        }

        [Fact]
        public void AnInterstitialComesOnReturningToTheMainMenuAfterNinetySeconds()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnSettings");
            // A return right after the start requests no interstitial.
            Back(2.5f);
            Assert.False(Logged("Ogury interstitial requested"));

            // The private static last-shown time is set 91 seconds back through reflection, past
            // the ninety seconds the test is named for.
            typeof(MainMenu).GetField("_lastAdsShownTime", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .SetValue(null, DateTime.Now.AddSeconds(-91));
            Click("MenuManager/MainMenu/Panel/btnSettings");
            Back(0.7f);
            // The first ad service finds no ad and the second shows one; quitting stays blocked
            // until that ad is dismissed a second later.
            Assert.True(Logged("Ogury found no ad"));
            Assert.True(Logged("Chartboost interstitial shown"));
            Assert.False(MenuManager.canQuit);
            GameHost.Wait(1);
            Assert.True(Logged("Chartboost interstitial dismissed"));
            Assert.True(MenuManager.canQuit);
        }
    }
}

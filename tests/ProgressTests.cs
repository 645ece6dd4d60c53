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
        const string Cards = "MenuManager/MissionMenu/Panel/cards_scroll/Viewport/cards_grid/";

        static MenuManager.Screens Screen { get { return MenuManager.Instance.GetCurrentScreen(); } }

        static void Click(string path, float wait = 1f)
        {
            GameHost.Click(path);
            GameHost.Wait(wait);
        }

        static void Back(float wait = 2.5f)
        {
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(wait);
        }

        static void NewSaveAfterTutorial(Action<StoreData.GameState> setUp = null)
        {
            NewSave();
            TutorialDone();
            PlayerPrefs.SetInt("Rated", 1);
            PlayerPrefs.SetString("RatedVersion", Application.version);
            setUp?.Invoke(State);
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            ToMainMenu();
        }

        /// <summary>A run flown by the cheat panel's bot for some seconds, then a death and the scores.</summary>
        static void BotRun(float seconds)
        {
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            PlayerController.Instance.IsGodMode = true;
            Find<CheatsManager>("Debug").IsBotEnabled = true;
            GameHost.Wait(seconds);
            Find<CheatsManager>("Debug").IsBotEnabled = false;
            PlayerController.Instance.IsGodMode = false;
            for (int i = 0; i < 20 && Screen != MenuManager.Screens.Revive; i++)
            {
                PlayerController.Instance.transform.position = new Vector3(10.5f, Laser.Instance.transform.position.y + 1, 0);
                GameHost.Wait(0.5f);
            }
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnClose");
            GameHost.Wait(5);
            Assert.Equal(MenuManager.Screens.Scores, Screen);
        }

        [Fact]
        public void AMissionDoneInARunIsClaimedOnceAndTheNextOneUnlocks()
        {
            NewSaveAfterTutorial();
            Click("MenuManager/MainMenu/Panel/btnMissions");
            var fly = MissionManager.Instance.GetMission("MissionFlyNMeters2");
            Assert.Equal("Fly 50 m in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Assert.Equal("0 / 50", Text("MenuManager/MissionMenu/Panel/progressBar/text"));
            Assert.True(GameHost.FindPath(Cards + "#1/btn_play").activeSelf);
            Assert.True(GameHost.FindPath(Cards + "#2/container_lock").activeSelf);
            Click(Cards + "#2");
            Assert.Equal("Complete the previous missions to unlock this one.", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Back();

            BotRun(30);
            Assert.True(Logged("mission_2_completed"));
            Assert.Equal(GameFramework.Mission.State.CompleteAndHasReward, fly.CurrentState);
            Assert.Equal(fly.Info.ExpReward, State.Experience);
            Assert.True(GameHost.FindPath("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions").activeSelf);
            GameHost.Wait(8);
            int coins = State.Coins, batteries = State.Battery;
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions", 4);
            Assert.Equal(MenuManager.Screens.Missions, Screen);
            Assert.True(GameHost.FindPath(Cards + "#1/btn_claim").activeSelf);
            Click(Cards + "#1");
            Assert.Equal(coins + fly.Info.CoinsReward, State.Coins);
            Assert.Equal(batteries + fly.Info.BatteryReward, State.Battery);
            Assert.Equal(GameFramework.Mission.State.Rewarded, fly.CurrentState);
            Assert.True(Logged("Report achievement progress " + fly.Info.GooglePlayID + " 100"));
            Click(Cards + "#1");
            Assert.Equal(coins + fly.Info.CoinsReward, State.Coins);
            var next = MissionManager.Instance.MissionsOrderedList[2];
            Assert.Equal(GameFramework.Mission.State.ActiveUnlocked, next.CurrentState);
            Assert.Equal("Fly 50 m in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Assert.True(GameHost.FindPath(Cards + "#2/btn_play").activeSelf);
            Click(Cards + "#2");
            Assert.Equal("Collect 30 coins in one flight", Text("MenuManager/MissionMenu/Panel/missionDisclamerText"));
            Click(Cards + "#2", 7);
            Assert.Equal(MenuManager.Screens.Boosters, Screen);
            AssertNoErrors();
        }

        [Fact]
        public void AdditiveMissionsAddUpOverRuns()
        {
            NewSaveAfterTutorial(state =>
            {
                foreach (var m in state.MissionStatus.Take(7)) m.MissionState = GameFramework.Mission.State.Rewarded;
                state.MissionStatus[7].MissionState = GameFramework.Mission.State.ActiveUnlocked;
            });
            var additive = MissionManager.Instance.GetCurrentMission();
            Assert.Equal("MissionFlyNMetersAdditive1", additive.ID);
            BotRun(4);
            int first = SessionStatsManager.Instance.SessionStatsAccumulator.Blocks;
            Assert.True(first > 0);
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnTryAgain", 8);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            for (int i = 0; i < 6; i++)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.45f);
            }
            int second = SessionStatsManager.Instance.SessionStats.Blocks;
            Assert.Equal(Math.Min(first + second, additive.GetRequirement()), additive.GetProgressValue());
            Restart();
            Assert.Equal(first, SessionStatsManager.Instance.SessionStatsAccumulator.Blocks);
        }
    }
}

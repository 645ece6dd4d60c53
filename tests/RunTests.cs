using System.Linq;
using Boosters;
using GameFramework;
using Host;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static Tests.TestWorld;

namespace Tests
{
    /// <summary>A run from the tap on the play area to the scores, through the host's scene.</summary>
    public class RunTests
    {
        static MenuManager.Screens Screen { get { return MenuManager.Instance.GetCurrentScreen(); } }

        static PlayerController Hero { get { return PlayerController.Instance; } }

        static StoreData.SessionStats Stats { get { return SessionStatsManager.Instance.SessionStats; } }

        static void Click(string path, float wait = 1f)
        {
            GameHost.Click(path);
            GameHost.Wait(wait);
        }

        /// <summary>A save past the tutorial; the tap on the play area, up to the boosters screen.</summary>
        static void ToBoosters(bool dismissAssistant = true)
        {
            NewSave();
            TutorialDone();
            PlayerPrefs.SetInt("Rated", 1);
            PlayerPrefs.SetString("RatedVersion", Application.version);
            Restart();
            ToMainMenu();
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            Assert.Equal(MenuManager.Screens.Boosters, Screen);
            if (dismissAssistant)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.5f);
            }
        }

        /// <summary>Taps on the play area, one every 0.45 s.</summary>
        static void Climb(int taps)
        {
            for (int i = 0; i < taps; i++)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.45f);
            }
        }

        static GameObject Spawn(string prefab, Vector3 offset)
        {
            return (GameObject)Object.Instantiate(PrefabHolder.Instance.GetPrefab(prefab), Hero.transform.position + offset, Quaternion.identity);
        }
    
        /// <summary>Plays the tutorial as a player would: taps, a swipe for the dash step, taps on the bubbles.</summary>
        static void PlayTutorial()
        {
            for (int i = 0; i < 400 && Screen != MenuManager.Screens.Scores; i++)
            {
                if (Screen == MenuManager.Screens.ReviveTutorial) Click("MenuManager/ReviveMenuTutorial/Panel/btnRevive", 2);
                if (i % 6 == 5) GameHost.Swipe(540, 500, 540, 900);
                else GameHost.Tap(540, 960);
                GameHost.Wait(0.4f);
            }
        }

        [Fact]
        public void TheFirstRunIsTheTutorialAndLaterRunsStartTheNormalWay()
        {
            NewSave();
            ToMainMenu();
            GameHost.Tap(100, 960);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Main, Screen);
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            Assert.True(Tutorial.Instance.IsTutorialNow());
            Assert.Equal(MenuManager.Screens.Game, Screen);
            Assert.Equal("Tap to start the flight", Text("MenuManager/TextTutorial/Text"));
            Assert.True(Coin.AllCoins.Count >= 8);
            Assert.NotNull(FindAny<TutorialAvoidablePack>());

            Hero.IsGodMode = true;
            PlayTutorial();
            Assert.Equal(MenuManager.Screens.Scores, Screen);
            Assert.True(Tutorial.Instance.IsTutorialCompleted());
            Assert.True(Logged("tutorial_new_step_Dash_started") && Logged("tutorial_new_step_4_completed"));
            Assert.Equal(GameFramework.Mission.State.CompleteAndHasReward, MissionManager.Instance.GetMission("MissionCompleteTutorial").CurrentState);
            Assert.True(GameHost.FindPath("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions").activeSelf);

            GameHost.Wait(3);
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions", 3);
            Assert.Equal(MenuManager.Screens.Missions, Screen);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(2.5f);
            GameHost.Tap(540, 960);
            Assert.False(Tutorial.Instance.IsTutorialNow());
            Assert.Equal("default", Find<Animation>("showoffPlatform").playingClip);
            GameHost.Wait(6.5f);
            Assert.True(Laser.IsActive);
            Assert.Equal(MenuManager.Screens.Boosters, Screen);
            Assert.True(IsOpen("BoostMenu"));
            AssertNoErrors();
        }
    }
}

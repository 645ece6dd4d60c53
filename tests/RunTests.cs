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
    
        [Fact]
        public void TapsJumpSideToSideAndSwipesDashUntilTheEnergyRunsOut()
        {
            ToBoosters();
            var body = Hero.GetComponent<Rigidbody2D>();
            GameHost.Tap(540, 960);
            GameHost.Frames(2);
            Assert.True(body.velocity.x < 0);
            Assert.True(Hero.IsFlyStarted());
            GameHost.Wait(0.4f);
            GameHost.Tap(540, 960);
            GameHost.Frames(2);
            Assert.True(body.velocity.x > 0);
            GameHost.Wait(0.5f);
            Assert.Equal(MenuManager.Screens.Game, Screen);

            int energy = Hero.Energy;
            GameHost.Swipe(540, 300, 540, 700);
            Assert.Equal(energy - 1, Hero.Energy);
            Assert.True(body.velocity.y > 15);
            GameHost.Swipe(540, 300, 540, 350);
            Assert.Equal(energy - 1, Hero.Energy);
            GameHost.Wait(0.5f);
            for (int i = 1; i < energy; i++)
            {
                GameHost.Key(KeyCode.S);
                GameHost.Wait(0.3f);
            }
            Assert.Equal(0, Hero.Energy);
            Assert.Equal(energy, Stats.Dash);
            Assert.False(GameHost.FindPath("MenuManager/NoEnergyText").activeSelf);
            GameHost.Key(KeyCode.S);
            Assert.True(GameHost.FindPath("MenuManager/NoEnergyText").activeSelf);
            Assert.True(Logged("[sound] Energy_Ends"));

            float start = Hero.transform.position.y;
            Climb(12);
            Assert.True(Hero.transform.position.y > start + 20);
            Assert.Contains("run: height " + Stats.Blocks + "  coins " + Stats.Coins + "  lives " + Hero.Life + "  energy " + Hero.Energy, GameHost.Show());
        }

        [Fact]
        public void TheLevelIsBuiltAheadAndClearedBehind()
        {
            ToBoosters();
            new DynamicLevelGenerator.RandomHelper(7);
            Hero.IsGodMode = true;
            Find<CheatsManager>("Debug").IsBotEnabled = true;
            var seen = new System.Collections.Generic.HashSet<string>();
            for (int second = 0; second < 60; second++)
            {
                GameHost.Wait(1);
                foreach (Transform t in PoolManager.Pools["Tunnel"]) seen.Add(t.name);
                if (GameHost.FindPath("Playground/Monsters").transform.childCount > 0) seen.Add("monster");
                if (GameHost.FindPath("Playground/Entities").transform.childCount > 0) seen.Add("energy");
                if (Coin.AllCoins.Count > 0) seen.Add("coin");
            }
            Assert.Subset(seen, new System.Collections.Generic.HashSet<string> { "tunnel", "Jumper", "laser", "monster", "energy", "coin" });
            float hero = Hero.transform.position.y;
            var walls = PoolManager.Pools["Walls"].Select(t => t.position.y).ToList();
            Assert.True(walls.Max() > hero + 20);
            Assert.True(walls.Min() > hero - 120, "lowest wall " + walls.Min() + " hero " + hero);
            Assert.True(Playground.Instance.GetLevelGenerator().GetGeneratedBlocksCount() > Stats.Blocks);
        }
    }
}

/*
 * Drives whole runs of the game through the host: taps, swipes, keys and clicks on scene paths,
 * with waits in seconds or frames between them. Each test then asserts on screens, the hero's
 * body, session stats, the saved state and the log. Most tests start from ToBoosters, a fresh save
 * past the tutorial. HoldHeroInTheAir then freezes the hero and clears the level's monsters,
 * energy and coins, and DieByMonsters drops monsters on the hero until the revive menu opens.
 * Tests share only the game's singletons and TestWorld's log and save, which every new save
 * resets, and they run one after another. Waits follow the game's own animations, so a shorter
 * wait can leave a screen not yet open when it is asserted.
 */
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
        /// <summary>
        /// Read again on every use, so after a scene reload it gives the new player. The scores
        /// test relies on this: it keeps the old value to check that the old player was destroyed.
        /// </summary>
        static PlayerController Hero { get { return PlayerController.Instance; } }

        /// <summary>
        /// The current run's counters (blocks, coins, kills, dashes), read through the session
        /// manager on each use.
        /// </summary>
        static StoreData.SessionStats Stats { get { return SessionStatsManager.Instance.SessionStats; } }

        /// <summary>A save past the tutorial; the tap on the play area, up to the boosters screen.</summary>
        static void ToBoosters(bool dismissAssistant = true, System.Action<StoreData.GameState> setUp = null)
        {
            // setUp edits the game state before it is dumped and the game restarted, so upgrades
            // or a best distance are already loaded when the menus open.
            NewSaveAfterTutorial(setUp);
            // The centre tap moves from the main menu towards the flight; seven seconds cover the
            // transition, after which the boosters screen must be up.
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            // The assistant bubble on the boosters screen pauses the game until tapped. Pass false
            // to keep it and assert on the bubble, as the booster test does.
            if (dismissAssistant)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.5f);
            }
        }

        /// <summary>Taps on the play area, one every 0.45 s.</summary>
        static void Climb(int taps)
        {
            // At 0.45 s per tap, 12 taps take 5.4 s of game time.
            for (int i = 0; i < taps; i++)
            {
                GameHost.Tap(540, 960);
                GameHost.Wait(0.45f);
            }
        }

        static GameObject Spawn(string prefab, Vector3 offset)
        {
            // The prefab appears at the hero's position plus the offset, so a zero offset puts it
            // right on the hero and forces a contact.
            return (GameObject)Object.Instantiate(PrefabHolder.Instance.GetPrefab(prefab), Hero.transform.position + offset, Quaternion.identity);
        }
    
        /// <summary>Plays the tutorial as a player would: taps, a swipe for the dash step, taps on the bubbles.</summary>
        static void PlayTutorial()
        {
            // Capped at 400 rounds (about 160 s at 0.4 s each), so a tutorial that never reaches
            // the scores fails on the assertions after it instead of hanging.
            for (int i = 0; i < 400 && CurrentScreen != MenuManager.Screens.Scores; i++)
            {
                // A tutorial death opens its own revive screen; its revive button is clicked, with
                // a 2 s wait, before this round's input.
                if (CurrentScreen == MenuManager.Screens.ReviveTutorial) Click("MenuManager/ReviveMenuTutorial/Panel/btnRevive", 2);
                // Every sixth round is an upward swipe (screen y 500 to 900) for the dash step;
                // the other rounds are taps.
                if (i % 6 == 5) GameHost.Swipe(540, 500, 540, 900);
                else GameHost.Tap(540, 960);
                GameHost.Wait(0.4f);
            }
        }

        [Fact]
        public void TheFirstRunIsTheTutorialAndLaterRunsStartTheNormalWay()
        {
            // NewSave without TutorialDone, so the first run from the main menu is the tutorial.
            NewSave();
            ToMainMenu();
            // A tap at x 100, away from the centre, must leave the main menu up; the centre tap
            // after it starts the run.
            GameHost.Tap(100, 960);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            Assert.True(Tutorial.Instance.IsTutorialNow());
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);
            Assert.Equal("Tap to start the flight", Text("MenuManager/TextTutorial/Text"));
            // The tutorial level is laid out from the start with at least eight coins and an
            // avoidable pack.
            Assert.True(Coin.AllCoins.Count >= 8);
            Assert.NotNull(FindAny<TutorialAvoidablePack>());

            // God mode is set before the scripted play; PlayTutorial still clicks through the
            // revive tutorial if it opens.
            Hero.IsGodMode = true;
            PlayTutorial();
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
            Assert.True(Tutorial.Instance.IsTutorialCompleted());
            Assert.True(Logged("tutorial_new_step_Dash_started") && Logged("tutorial_new_step_4_completed"));
            // Finishing the tutorial leaves its mission complete with the reward not yet claimed,
            // and the scores screen shows the button back to the missions.
            Assert.Equal(GameFramework.Mission.State.CompleteAndHasReward, MissionManager.Instance.GetMission("MissionCompleteTutorial").CurrentState);
            Assert.True(GameHost.FindPath("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions").activeSelf);

            GameHost.Wait(3);
            Click("MenuManager/GameEnd/GameEnd/bottom_part/btnBack2Missions", 3);
            Assert.Equal(MenuManager.Screens.Missions, CurrentScreen);
            // Escape from the missions goes back to the main menu. The next centre tap starts a
            // normal run: the platform plays its default clip, and after 6.5 s the laser is active
            // and the boosters screen is open.
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(2.5f);
            GameHost.Tap(540, 960);
            Assert.False(Tutorial.Instance.IsTutorialNow());
            Assert.Equal("default", Find<Animation>("showoffPlatform").playingClip);
            GameHost.Wait(6.5f);
            Assert.True(Laser.IsActive);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            Assert.True(IsOpen("BoostMenu"));
            AssertNoErrors();
        }
    
        [Fact]
        public void TapsJumpSideToSideAndSwipesDashUntilTheEnergyRunsOut()
        {
            ToBoosters();
            var body = Hero.GetComponent<Rigidbody2D>();
            // The first tap starts the flight with a push to the left (negative x), and the
            // second, 0.4 s later, pushes right. Two frames let the physics apply each velocity
            // before it is read.
            GameHost.Tap(540, 960);
            GameHost.Frames(2);
            Assert.True(body.velocity.x < 0);
            Assert.True(Hero.IsFlyStarted());
            GameHost.Wait(0.4f);
            GameHost.Tap(540, 960);
            GameHost.Frames(2);
            Assert.True(body.velocity.x > 0);
            GameHost.Wait(0.5f);
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);

            int energy = Hero.Energy;
            // A 400 px upward swipe is a dash: one energy is spent and upward speed goes above 15.
            // The 50 px swipe after it does not count, so the energy stays the same.
            GameHost.Swipe(540, 300, 540, 700);
            Assert.Equal(energy - 1, Hero.Energy);
            Assert.True(body.velocity.y > 15);
            GameHost.Swipe(540, 300, 540, 350);
            Assert.Equal(energy - 1, Hero.Energy);
            GameHost.Wait(0.5f);
            // The S key dashes too. energy - 1 more presses, 0.3 s apart, empty the bar; with 3
            // energy that is 2 presses, and Stats.Dash reaches 3.
            for (int i = 1; i < energy; i++)
            {
                GameHost.Key(KeyCode.S);
                GameHost.Wait(0.3f);
            }
            Assert.Equal(0, Hero.Energy);
            Assert.Equal(energy, Stats.Dash);
            Assert.False(GameHost.FindPath("MenuManager/NoEnergyText").activeSelf);
            // A dash with no energy left shows the no-energy text and logs the energy-ends sound.
            GameHost.Key(KeyCode.S);
            Assert.True(GameHost.FindPath("MenuManager/NoEnergyText").activeSelf);
            Assert.True(Logged("[sound] Energy_Ends"));

            float start = Hero.transform.position.y;
            // Twelve taps must lift the hero more than 20 units, and the host's Show output must
            // contain the run line built from the same stats.
            Climb(12);
            Assert.True(Hero.transform.position.y > start + 20);
            Assert.Contains("run: height " + Stats.Blocks + "  coins " + Stats.Coins + "  lives " + Hero.Life + "  energy " + Hero.Energy, GameHost.Show());
        }

        [Fact]
        public void TheLevelIsBuiltAheadAndClearedBehind()
        {
            ToBoosters();
            // Constructed with 7 and not stored, so only what its constructor does matters here.
            new DynamicLevelGenerator.RandomHelper(7);
            Hero.IsGodMode = true;
            // With god mode and the cheats' bot, the run plays itself for 60 one-second steps.
            Find<CheatsManager>("Debug").IsBotEnabled = true;
            var seen = new System.Collections.Generic.HashSet<string>();
            for (int second = 0; second < 60; second++)
            {
                GameHost.Wait(1);
                // Each second records the names of the pooled tunnel pieces and whether monsters,
                // energy or coins are present. Subset then requires every listed name among those
                // seen.
                foreach (Transform t in PoolManager.Pools["Tunnel"]) seen.Add(t.name);
                if (GameHost.FindPath("Playground/Monsters").transform.childCount > 0) seen.Add("monster");
                if (GameHost.FindPath("Playground/Entities").transform.childCount > 0) seen.Add("energy");
                if (Coin.AllCoins.Count > 0) seen.Add("coin");
            }
            Assert.Subset(seen, new System.Collections.Generic.HashSet<string> { "tunnel", "Jumper", "laser", "monster", "energy", "coin" });
            // After a minute the hero is past height 200 and the walls reach more than 20 units
            // above it. The lowest wall must be above 21, so the first chunk's walls have left the
            // pool. The generator must also have built more blocks than the hero has climbed.
            float hero = Hero.transform.position.y;
            var walls = PoolManager.Pools["Walls"].Select(t => t.position.y).ToList();
            Assert.True(hero > 200);
            Assert.True(walls.Max() > hero + 20);
            Assert.True(walls.Min() > 21, "the first chunk's walls are cleared");
            Assert.True(Playground.Instance.GetLevelGenerator().GetGeneratedBlocksCount() > Stats.Blocks);
        }

        [Fact]
        public void ALevelBalanceWithoutMonstersIsStillBuilt()
        {
            ToBoosters();
            foreach (var balance in new[] { Playground.Instance.Easy, Playground.Instance.Hard })
            {
                // All six monster and cannon probabilities are zeroed in both the easy and the
                // hard balance before the bot plays.
                balance.pCannon = balance.pBigCannon = balance.pMovingMonster = balance.pRectMonster = balance.pSpikyMonster = balance.pSpikyBigMonster = 0;
            }
            Hero.IsGodMode = true;
            Find<CheatsManager>("Debug").IsBotEnabled = true;
            // Thirty seconds of bot play must pass 60 blocks and keep walls 20 units ahead, with
            // no monster spawned and no error logged.
            GameHost.Wait(30);
            Assert.True(Stats.Blocks > 60);
            Assert.True(PoolManager.Pools["Walls"].Max(t => t.position.y) > Hero.transform.position.y + 20);
            Assert.Equal(0, GameHost.FindPath("Playground/Monsters").transform.childCount);
            AssertNoErrors();
        }
    
        /// <summary>The flight started and the hero held in the air, so things can be put beside it.</summary>
        static Rigidbody2D HoldHeroInTheAir()
        {
            // A tap starts the flight. After 0.3 s, gravity and velocity are zeroed and x is set
            // to 10.5, so the hero stays put while the test places things at its position.
            ToBoosters();
            GameHost.Tap(540, 960);
            GameHost.Wait(0.3f);
            var body = Hero.GetComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.velocity = Vector2.zero;
            Hero.transform.position = new Vector3(10.5f, Hero.transform.position.y, 0);
            // The level's own monsters and coins are taken away, so what the test puts there is alone.
            foreach (var go in Engine.SceneObjects.Where(o => o.GetComponent<EnemyBase>() != null || o.GetComponent<Energy>() != null).ToList())
            {
                // ToList takes the matches first, so the loop does not walk the scene list while
                // objects are destroyed.
                Object.Destroy(go);
            }
            // Coins are pooled, so they go back to the pool through Despawn. The frame after it
            // lets Unity's deferred destroys take effect before the caller spawns anything.
            foreach (var coin in PoolManager.Pools["Coins"].ToList()) PoolManager.Pools["Coins"].Despawn(coin);
            GameHost.Frames(1);
            return body;
        }

        static void SetUpgrade(Upgrade.UpgradeType type, int level)
        {
            // Changes only the live state. Callers of ToBoosters use it in setUp, so the change is
            // dumped before the restart.
            State.UpgradeLevel.Find(u => u.UpgradeName == type).UpgradeLevel = level;
        }

        [Fact]
        public void CoinsAndEnergyAreCollectedAndTheMagnetReachesFurther()
        {
            HoldHeroInTheAir();
            var coins = PoolManager.Pools["Coins"];
            // A coin 0.5 units to the side is picked up within two frames. A coin 2.5 units above
            // stays out of reach for a second at the new save's magnet level.
            coins.Spawn("coin1", Hero.transform.position + new Vector3(0.5f, 0, 0), Quaternion.identity);
            var far = coins.Spawn("coin1", Hero.transform.position + new Vector3(0, 2.5f, 0), Quaternion.identity);
            GameHost.Frames(2);
            Assert.Equal(1, Stats.Coins);
            GameHost.Wait(1);
            Assert.Equal(1, Stats.Coins);
            // With the magnet at level 2, the same far coin is pulled in within a second and
            // despawned.
            SetUpgrade(Upgrade.UpgradeType.Magnet, 2);
            GameHost.Wait(1);
            Assert.Equal(2, Stats.Coins);
            Assert.False(coins.IsSpawned(far));

            // From zero energy, a pickup adds one and counts once in Stats.Energy. At 2 energy, a
            // second pickup changes neither value.
            Hero.Energy = 0;
            Spawn("energy", Vector3.zero);
            GameHost.Wait(0.1f);
            Assert.Equal(1, Hero.Energy);
            Assert.Equal(1, Stats.Energy);
            Hero.Energy = 2;
            Spawn("energy", new Vector3(0, 0.5f, 0));
            GameHost.Wait(0.1f);
            Assert.Equal(2, Hero.Energy);
            Assert.Equal(1, Stats.Energy);
        }

        [Fact]
        public void MonstersHurtTheHeroOrAreDestroyedAndRocketsFireOnceReady()
        {
            HoldHeroInTheAir();
            // A Spiky on the hero costs a life and counts as a kill. It is destroyed, so Unity's
            // == null holds, and the shield comes on.
            int lives = Hero.Life;
            var first = Spawn("Spiky", Vector3.zero);
            GameHost.Wait(0.1f);
            Assert.Equal(lives - 1, Hero.Life);
            Assert.Equal(1, Stats.KillEnemy);
            Assert.True(first == null);
            Assert.True(Hero.shield.IsShieldOn());
            // A Cannon met while the shield is on costs no life but still counts. Two kills in a
            // row show the combo popup with x2 and a prize of 30, and it is gone 3 s later.
            var second = Spawn("Cannon", Vector3.zero);
            GameHost.Wait(0.1f);
            Assert.Equal(lives - 1, Hero.Life);
            Assert.Equal(2, Stats.KillEnemy);
            Assert.True(second == null);
            Assert.Equal("x2", Text("PopupsManager/comboPopup/Panel/textGroup/x"));
            Assert.Equal("30", Text("PopupsManager/comboPopup/Panel/comboPrize"));
            GameHost.Wait(3);
            Assert.False(PopupsManager.Instance.IsComboPopupShown());

            // A Spiky 7 units above is hit by a rocket within a second. A second Spiky at the same
            // spot survives for 3 s, while the rocket is not yet ready, and is gone 3.5 s later,
            // making the second rocket kill.
            var target = Spawn("Spiky", new Vector3(0, 7, 0));
            GameHost.Wait(1);
            Assert.True(target == null);
            Assert.Equal(1, Stats.KillEnemyByRocket);
            Assert.True(Logged("[sound] Rocket_Launch"));
            var next = Spawn("Spiky", new Vector3(0, 7, 0));
            GameHost.Wait(3);
            Assert.True(next != null);
            Assert.Equal(1, EnemyCounter.EnemyCountOnScreen);
            GameHost.Wait(3.5f);
            Assert.True(next == null);
            Assert.Equal(0, EnemyCounter.EnemyCountOnScreen);
            Assert.Equal(2, Stats.KillEnemyByRocket);
        }

        [Fact]
        public void AJumperThrowsTheHeroUp()
        {
            var body = HoldHeroInTheAir();
            // Gravity is back on, and a Jumper from the Tunnel pool 2 units below must be landed
            // on within 60 frames.
            body.gravityScale = 1;
            var jumper = PoolManager.Pools["Tunnel"].Spawn("Jumper", Hero.transform.position + new Vector3(0, -2, 0), Quaternion.identity);
            for (int i = 0; i < 60 && Stats.JumpOnJumper == 0; i++) GameHost.Frames(1);
            Assert.Equal(1, Stats.JumpOnJumper);
            // The throw is faster than 30 upward. The jumper-jump flag is off again after 3.5 s,
            // and by then the hero is more than 20 units above the jumper.
            Assert.True(body.velocity.y > 30);
            Assert.True(Hero.IsJumperJump);
            GameHost.Wait(3.5f);
            Assert.False(Hero.IsJumperJump);
            Assert.True(Hero.transform.position.y > jumper.position.y + 20);
        }
    
        [Fact]
        public void AfterALevelTheBossComesAndDashesKillItForTheBonusStage()
        {
            // The lives, energy and rocket upgrades are set to 4 in the save before the game
            // starts.
            ToBoosters(true, state => { SetUpgrade(Upgrade.UpgradeType.Lives, 4); SetUpgrade(Upgrade.UpgradeType.Energy, 4); SetUpgrade(Upgrade.UpgradeType.Rocket, 4); });
            var generator = Playground.Instance.GetLevelGenerator();
            // Played by hand: jumps, a dash now and then, dashes while the boss is just above, a video after a death.
            for (int i = 0; i < 200 && generator.CurState != DynamicLevelGenerator.State.CoinBonus && CurrentScreen != MenuManager.Screens.Scores; i++)
            {
                // A death's revive menu is answered with the video button and a 6 s wait, so the
                // run goes on.
                if (CurrentScreen == MenuManager.Screens.Revive) Click("MenuManager/ReviveMenu/Panel/buttons/btnVideo", 6);
                // Height of the boss above the hero, or -1 with no boss. With the boss at y 104
                // and the hero at y 100 it gives 4, inside the 0 to 6 band, so this round is a
                // dash swipe.
                float above = Boss.IsActive() ? Boss.Instance.transform.position.y - Hero.transform.position.y : -1;
                if ((above > 0 && above < 6) || i % 6 == 5) GameHost.Swipe(540, 500, 540, 900);
                else GameHost.Tap(540, 960);
                GameHost.Wait(0.45f);
            }
            // Killing the boss moves the generator to the coin bonus at stage 2 with a multiplier
            // of 2, so one coin added counts as two.
            Assert.Equal(1, Stats.KillBoss);
            Assert.Equal(DynamicLevelGenerator.State.CoinBonus, generator.CurState);
            Assert.Equal(2, Playground.Instance.StageMultiplier);
            Assert.Equal("Stage 2", Text("PopupsManager/stagePopup/Panel/windowHeaderText"));
            Assert.Equal("Coins x2", Text("PopupsManager/stagePopup/Panel/coinsText"));
            int coins = Stats.Coins;
            Hero.AddCoins(1, true);
            Assert.Equal(coins + 2, Stats.Coins);
        }

        [Fact]
        public void TheBestHeightMarkerAndTheLaserWarningShowAndTheLaserKills()
        {
            // BestDistance 40 is saved before the start. The marker, the only object in the Utils
            // pool, sits at y 120 and shows 40m.
            ToBoosters(true, state => state.BestDistance = 40);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.3f);
            var marker = PoolManager.Pools["Utils"].Single();
            Assert.Equal(120, marker.position.y);
            Assert.Equal("40m", Text("Pools/Utils/bestHeightMenu/Panel/bestDistValue"));

            // Hero frozen 14 units above the laser: the blaze starts fully clear, and once the
            // laser stops waiting its alpha rises above 0.3.
            var body = Hero.GetComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.velocity = Vector2.zero;
            var blaze = Find<UnityEngine.UI.Image>("BoostHelpers/LazerBlaze/blaze");
            Hero.transform.position = new Vector3(10.5f, Laser.Instance.transform.position.y + 14, 0);
            GameHost.Wait(0.2f);
            Assert.Equal(0, blaze.color.a);
            GameHost.Wait(1.5f);
            Assert.False(Laser.Instance.IsWaiting);
            Assert.True(blaze.color.a > 0.3f);
            // Up to 40 quarter-second waits (10 s) for the laser to kill the hero and open the
            // revive menu, after which the blaze is clear again.
            for (int i = 0; i < 40 && CurrentScreen != MenuManager.Screens.Revive; i++) GameHost.Wait(0.25f);
            Assert.Equal(MenuManager.Screens.Revive, CurrentScreen);
            Assert.True(Hero.IsPlayerDead);
            Assert.True(Logged("[sound] lazer"));
            Assert.Equal(0, blaze.color.a);

            // Moving the hero to y 300, far past the marker, must empty the Utils pool within two
            // frames.
            Hero.transform.position = new Vector3(10.5f, 300, 0);
            GameHost.Frames(2);
            Assert.Empty(PoolManager.Pools["Utils"]);
        }
    
        [Fact]
        public void BoostersAreBoughtFreeWithCoinsOrForAVideoAndActInTheRun()
        {
            // The assistant is kept: its bubble pauses the game until tapped, and that tap does
            // not start the flight.
            ToBoosters(false);
            Assert.Equal("Pick a booster before the flight! Tap to continue.", Text("PopupsManager/speechBubble/Panel/textSpeechBubble"));
            Assert.True(CoreSettings.GamePause);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            Assert.False(CoreSettings.GamePause);
            Assert.False(Hero.IsFlyStarted());

            string menu = "MenuManager/BoostMenu/Panel/", popup = "MenuManager/BoostPopup/Panel/";
            // The strong shield is free on this save, with no video offer. Buying it disables its
            // button and leaves all three free-booster counters at zero.
            Click(menu + "longShield");
            Assert.Equal(MenuManager.Screens.BoosterPopup, CurrentScreen);
            Assert.Equal("Strong Shield", Text(popup + "windowHeaderText"));
            Assert.Equal("Free", Text(popup + "buttons/btnUpgradeBuy/upgradeCost"));
            Assert.False(GameHost.FindPath(popup + "buttons/btnVideo").activeSelf);
            Click(popup + "buttons/btnUpgradeBuy");
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            Assert.False(Find<UnityEngine.UI.Button>(menu + "longShield").interactable);
            Assert.Equal(0, State.FreeBosterRapidReloadCount + State.FreeBosterDeadlyDashCount + State.FreeBosterRegenerationCount);

            // Rapid reload costs 100, and buying it opens the shop; Escape returns to the popup.
            Click(menu + "rocketReload");
            Assert.Equal("100", Text(popup + "buttons/btnUpgradeBuy/upgradeCost"));
            Click(popup + "buttons/btnUpgradeBuy");
            Assert.Equal(MenuManager.Screens.Shop, CurrentScreen);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.BoosterPopup, CurrentScreen);
            // The video button, then close, keeps the popup open for a moment. After 1.5 s the
            // boosters screen is back, and the cannon delay is half its earlier value.
            float delay = Hero.CannonDelay;
            Click(popup + "buttons/btnVideo", 0.2f);
            Click(popup + "btnClose", 0.5f);
            Assert.Equal(MenuManager.Screens.BoosterPopup, CurrentScreen);
            GameHost.Wait(1.5f);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            Assert.Equal(delay / 2, Hero.CannonDelay);

            // From 300 coins, regeneration costs 100 (300 to 200) and further dash 200 (200 to 0).
            // Four boosters are then active and the dash helper is shown.
            State.Coins = 300;
            Click(menu + "regen");
            Click(popup + "buttons/btnUpgradeBuy");
            Assert.Equal(200, State.Coins);
            Click(menu + "furtherDash");
            Assert.Equal("200", Text(popup + "buttons/btnUpgradeBuy/upgradeCost"));
            Click(popup + "buttons/btnUpgradeBuy");
            Assert.Equal(0, State.Coins);
            Assert.Equal(4, BoosterManagerSingleton.GetInstance().ActiveBoosters.Count);
            Assert.True(GameHost.FindPath("BoostHelpers/Group/dashHelper").activeInHierarchy);

            GameHost.Tap(540, 960);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);
            // With further dash, a long swipe in the run gives more than 25 upward.
            GameHost.Swipe(540, 300, 540, 800);
            Assert.True(Hero.GetComponent<Rigidbody2D>().velocity.y > 25);
            // The hero is frozen over a waiting laser in god mode, with one life and a 3 s shield.
            // The shield is still on after 5 s, and after 11 s regeneration has brought the lives
            // to 2.
            Hero.GetComponent<Rigidbody2D>().gravityScale = 0;
            Hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Hero.transform.position = new Vector3(10.5f, Laser.Instance.transform.position.y + 8, 0);
            Laser.Instance.IsWaiting = true;
            Hero.IsGodMode = true;
            Hero.Life = 1;
            Hero.shield.SetShieldForTime(3);
            GameHost.Wait(5);
            Assert.True(Hero.shield.IsShieldOn());
            GameHost.Wait(6);
            Assert.Equal(2, Hero.Life);
        }
    
        [Fact]
        public void RegenerationIsNotOfferedWithASingleLifeSlot()
        {
            // Lives upgrade 0 leaves one life slot. Regeneration is then locked, with its lock
            // icon shown, while further dash stays available.
            ToBoosters(true, state => SetUpgrade(Upgrade.UpgradeType.Lives, 0));
            Assert.False(Find<UnityEngine.UI.Button>("MenuManager/BoostMenu/Panel/regen").interactable);
            Assert.True(GameHost.FindPath("MenuManager/BoostMenu/Panel/regen/lock").activeSelf);
            Assert.True(Find<UnityEngine.UI.Button>("MenuManager/BoostMenu/Panel/furtherDash").interactable);
        }

        [Fact]
        public void PauseAndResumeWithTheirTogglesAndTheAppGoingToTheBackground()
        {
            ToBoosters();
            // The pause button on the boosters screen leaves that screen up. Once a tap starts the
            // flight, a tap at the corner (1000, 1840) opens the pause screen.
            GameHost.Click("MenuManager/GameMenu/btnPause");
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.5f);
            GameHost.Tap(1000, 1840);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Pause, CurrentScreen);
            Assert.True(CoreSettings.GamePause);
            // While paused the velocity is zero and the height stays the same over 2 s; the
            // mission text starts with the first mission.
            var body = Hero.GetComponent<Rigidbody2D>();
            Assert.Equal(Vector2.zero, body.velocity);
            float y = Hero.transform.position.y;
            Assert.StartsWith("Fly 50 m", Text("MenuManager/GamePauseMenu/Panel/missionDisclamerText"));
            // Clicking both "on" toggles mutes music and sound and shows the sound "off" image.
            GameHost.Click("MenuManager/GamePauseMenu/Panel/toggleMusic_on");
            GameHost.Click("MenuManager/GamePauseMenu/Panel/toggleSound_on");
            Assert.True(SoundManager.GetMusicMuted() && SoundManager.GetSoundMuted());
            Assert.True(Find<UnityEngine.UI.Image>("MenuManager/GamePauseMenu/Panel/toggleSound_off").enabled);
            GameHost.Wait(2);
            Assert.Equal(y, Hero.transform.position.y);
            GameHost.Click("MenuManager/GamePauseMenu/Panel/btnResume");
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);
            Assert.False(CoreSettings.GamePause);
            Assert.Equal(1, body.gravityScale);

            // The host's pause and resume commands stand for the app going to the background and
            // back. Pause opens the pause screen and writes the cloud file; after resume the game
            // stays on pause until Escape.
            GameHost.Run("pause", System.IO.TextWriter.Null);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Pause, CurrentScreen);
            Assert.True(System.IO.File.Exists(iCloud.CloudFile));
            GameHost.Run("resume", System.IO.TextWriter.Null);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Pause, CurrentScreen);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);
        }
    
        /// <summary>Monsters meet the hero, held in the air, until the revive menu opens.</summary>
        static void DieByMonsters()
        {
            // Up to ten tries, 3.5 s apart. Each one freezes the hero 8 units above a laser held
            // waiting and drops a Spiky on it.
            for (int i = 0; i < 10 && CurrentScreen != MenuManager.Screens.Revive; i++)
            {
                var body = Hero.GetComponent<Rigidbody2D>();
                body.gravityScale = 0;
                body.velocity = Vector2.zero;
                Laser.Instance.IsWaiting = true;
                Hero.transform.position = new Vector3(10.5f, Laser.Instance.transform.position.y + 8, 0);
                Spawn("Spiky", Vector3.zero);
                GameHost.Wait(3.5f);
            }
            Assert.Equal(MenuManager.Screens.Revive, CurrentScreen);
        }

        [Fact]
        public void DeathOpensTheReviveMenuAndBatteriesPayOneThenTwoThenFour()
        {
            HoldHeroInTheAir();
            DieByMonsters();
            string panel = "MenuManager/ReviveMenu/Panel/";
            // The first revive costs 1 battery and a video is offered, and the timer drops by one
            // each second. Paying takes a new save's 6 batteries down to 5.
            Assert.Equal("1", Text(panel + "buttons/btnBuyRevive/Text"));
            Assert.True(GameHost.FindPath(panel + "buttons/btnVideo").activeSelf);
            int timer = int.Parse(Text(panel + "textTimer"));
            GameHost.Wait(1);
            Assert.Equal(timer - 1, int.Parse(Text(panel + "textTimer")));
            GameHost.Click(panel + "buttons/btnBuyRevive");
            GameHost.Wait(2);
            Assert.Equal(5, State.Battery);
            Assert.False(Hero.IsPlayerDead);
            Assert.Equal(MenuManager.Screens.Game, CurrentScreen);

            GameHost.Wait(3);
            DieByMonsters();
            // On the second death the price is 2 and there is no video; paying leaves 3.
            Assert.Equal("2", Text(panel + "buttons/btnBuyRevive/Text"));
            Assert.False(GameHost.FindPath(panel + "buttons/btnVideo").activeSelf);
            GameHost.Click(panel + "buttons/btnBuyRevive");
            GameHost.Wait(5);
            Assert.Equal(3, State.Battery);

            DieByMonsters();
            // On the third death the price is 4 with only 3 batteries, so the batteries popup
            // opens. Its purchase ends unpaid, so the batteries stay at 3 and the revive menu
            // returns at 4.
            Assert.Equal("4", Text(panel + "buttons/btnBuyRevive/Text"));
            GameHost.Click(panel + "buttons/btnBuyRevive");
            GameHost.Wait(1);
            Assert.Equal(MenuManager.Screens.BatteriesPopup, CurrentScreen);
            GameHost.Click("MenuManager/BuyBatteriesPopup/Panel/btnBuy");
            GameHost.Wait(1);
            Assert.True(Log.Any(l => l.StartsWith("[billing] purchase") && l.EndsWith(".batteries ended unpaid")));
            Assert.Equal(3, State.Battery);
            Assert.Equal(MenuManager.Screens.Revive, CurrentScreen);
            Assert.Equal("4", Text(panel + "buttons/btnBuyRevive/Text"));

            // Closing the revive menu ends the run: the death animation, then the scores with the
            // blocks climbed. That count becomes the best distance and, like the batteries,
            // survives a Restart.
            int blocks = Stats.Blocks;
            // The meters' callback is set to null before the scores open, and no tween callback
            // error may be logged.
            Find<Meters>("MenuManager/GameEnd/GameEnd/lower_part").FlyCoinsStartForDistance = null;
            GameHost.Click(panel + "buttons/btnClose");
            GameHost.Wait(2);
            Assert.Equal("death_go_drawn", GameManager.Instance.GetCurrentDeath());
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
            GameHost.Wait(8);
            Assert.Equal(blocks.ToString(), Text("MenuManager/GameEnd/GameEnd/lower_part/distanceText"));
            Assert.False(Logged("an error inside a tween callback"));
            Assert.Equal(blocks, State.BestDistance);
            Restart();
            Assert.Equal(blocks, State.BestDistance);
            Assert.Equal(3, State.Battery);
        }

        [Fact]
        public void AVideoRevivesAndTheTimeoutClosesAndTheScoresDoubleTheCoinsForAVideo()
        {
            HoldHeroInTheAir();
            DieByMonsters();
            // After the video revive the countdown shows and the hero is still dead at 1.5 s. It
            // is alive 5 s later, with one revive counted.
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnVideo");
            GameHost.Wait(1.5f);
            Assert.True(GameHost.FindPath("MenuManager/CountDownCanvas").activeSelf);
            Assert.True(Hero.IsPlayerDead);
            GameHost.Wait(5);
            Assert.False(Hero.IsPlayerDead);
            Assert.Equal(1, Stats.ReviveCount);

            GameHost.Wait(3);
            DieByMonsters();
            // The second death offers no video, and the revive timer runs out within 9 s into the
            // scores.
            Assert.False(GameHost.FindPath("MenuManager/ReviveMenu/Panel/buttons/btnVideo").activeSelf);
            GameHost.Wait(9);
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
            GameHost.Wait(6);
            // session is the run's coins plus the distance reward. The x2 button adds that sum
            // once more to the saved coins (12 + 30 adds 42), then disables itself, and the total
            // survives a quit and restart.
            int coins = State.Coins;
            int session = Stats.Coins + SessionStatsManager.Instance.GetRewardForDistance();
            Assert.True(session > 0);
            GameHost.Click("MenuManager/GameEnd/GameEnd/lower_part/btnCoinsx2");
            GameHost.Wait(8);
            Assert.Equal(coins + session, State.Coins);
            Assert.False(Find<UnityEngine.UI.Button>("MenuManager/GameEnd/GameEnd/lower_part/btnCoinsx2").interactable);
            Assert.Equal(State.Coins.ToString(), Text("MenuManager/CurrencyMenu/CoinsText"));
            Back(4);
            QuitAndRestart();
            Assert.Equal(coins + session, State.Coins);
        }
    
        /// <summary>From the main menu: a run, a death, the revive menu closed, the scores.</summary>
        static void RunToScores()
        {
            // Seven seconds reach the boosters screen, and one tap starts the flight; no assistant
            // tap is made.
            GameHost.Tap(540, 960);
            GameHost.Wait(7);
            GameHost.Tap(540, 960);
            GameHost.Wait(0.3f);
            DieByMonsters();
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnClose");
            GameHost.Wait(5);
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
        }

        [Fact]
        public void TheScoresButtonsReloadTheSceneAndLandWhereTheySay()
        {
            HoldHeroInTheAir();
            DieByMonsters();
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnClose");
            GameHost.Wait(5);
            Assert.Equal(MenuManager.Screens.Scores, CurrentScreen);
            // Try again reloads the scene: the old player is destroyed, and the new run lands on
            // the boosters screen with the restart flight logged.
            var oldHero = Hero;
            GameHost.Click("MenuManager/GameEnd/GameEnd/bottom_part/btnTryAgain");
            GameHost.Wait(8);
            Assert.True(oldHero == null);
            Assert.Equal(MenuManager.Screens.Boosters, CurrentScreen);
            Assert.True(Logged("start_flight_restart"));

            GameHost.Tap(540, 960);
            GameHost.Wait(0.3f);
            DieByMonsters();
            GameHost.Click("MenuManager/ReviveMenu/Panel/buttons/btnClose");
            GameHost.Wait(5);
            // This Click names MenuManager and its RestartAndGoToUpgrades method, which reaches
            // the upgrades screen after the reload.
            GameHost.Click("MenuManager", "RestartAndGoToUpgrades");
            GameHost.Wait(4);
            Assert.Equal(MenuManager.Screens.Upgrades, CurrentScreen);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(2.5f);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);

            RunToScores();
            GameHost.Click("MenuManager", "RestartAndGoToMissions");
            GameHost.Wait(4);
            Assert.Equal(MenuManager.Screens.Missions, CurrentScreen);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(2.5f);

            RunToScores();
            // Escape from the scores goes to the main menu. After three reloads exactly one
            // MenuManager object exists.
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(4);
            Assert.Equal(MenuManager.Screens.Main, CurrentScreen);
            Assert.Equal(1, Engine.SceneObjects.Count(o => o.name == "MenuManager"));
            AssertNoErrors();
        }
    }
}

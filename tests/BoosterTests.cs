using Boosters;
using GameFramework;
using Host;
using Xunit;
using static Tests.TestWorld;

namespace Tests
{
    /// <summary>The game's own classes that were missing: boosters, prefab holder, play-services front.</summary>
    public class BoosterTests
    {
        static BoosterManagerSingleton Boosters { get { return BoosterManagerSingleton.GetInstance(); } }

        [Fact]
        public void EachBoosterChangesWhatItActsOn()
        {
            NewSave();
            ToMainMenu();
            var player = PlayerController.Instance;
            player.CannonDelay = 4;
            Boosters.ActivateBooster(BoosterManager.BoosterName.RapidReload);
            Assert.Equal(2, player.CannonDelay);

            float dash = player.DashYForce;
            Boosters.ActivateBooster(BoosterManager.BoosterName.DeadlyDash);
            Assert.Equal(dash * 1.5f, player.DashYForce);

            Boosters.ActivateBooster(BoosterManager.BoosterName.StrongShield);
            player.shield.SetShieldForTime(3);
            GameHost.Wait(5);
            Assert.True(player.shield.IsShieldOn());
            GameHost.Wait(1.5f);
            Assert.False(player.shield.IsShieldOn());

            Assert.Equal(3, Boosters.ActiveBoosters.Count);
            Assert.True(Boosters.IsBoosterActive(BoosterManager.BoosterName.DeadlyDash));
            Assert.False(Boosters.IsBoosterActive(BoosterManager.BoosterName.Regeneration));
            Boosters.Reset();
            Assert.Empty(Boosters.ActiveBoosters);
        }

        [Fact]
        public void RegenerationFollowsTheLivesUpgradeAndRestoresALife()
        {
            NewSave();
            ToMainMenu();
            var regeneration = Boosters.GetBooster(BoosterManager.BoosterName.Regeneration);
            Assert.True(regeneration.IsActual());
            State.UpgradeLevel.Find(u => u.UpgradeName == Upgrade.UpgradeType.Lives).UpgradeLevel = 0;
            Assert.False(regeneration.IsActual());
            State.UpgradeLevel.Find(u => u.UpgradeName == Upgrade.UpgradeType.Lives).UpgradeLevel = 1;

            var player = PlayerController.Instance;
            player.Life = 1;
            Boosters.ActivateBooster(BoosterManager.BoosterName.Regeneration);
            float seconds = regeneration.info.Value;
            for (float t = 0; t < seconds - 0.5f; t += GameHost.FrameTime)
            {
                GameHost.Frames(1);
                Boosters.Update();
            }
            Assert.Equal(1, player.Life);
            for (int i = 0; i < 60; i++)
            {
                GameHost.Frames(1);
                Boosters.Update();
            }
            Assert.Equal(2, player.Life);
        }

        [Fact]
        public void PrefabsAreFoundByName()
        {
            NewSave();
            Assert.Equal("energy", PrefabHolder.Instance.GetPrefab("energy").name);
            Assert.Equal("SpikyBig", PrefabHolder.Instance.GetPrefab("SpikyBig").name);
            Assert.Null(PrefabHolder.Instance.GetPrefab("dragon"));
        }

        [Fact]
        public void PlayServicesSignInAndUnlockReachGameCenter()
        {
            NewSave();
            Assert.False(GameCenterManager.IsLoggedIn());
            GameCenterManager.Login();
            Assert.True(GameCenter.GetInstance().IsLogined);
            Assert.True(GameCenterManager.IsLoggedIn());
            GameCenterManager.UnlockAchievement("gp.mission.01");
            Assert.True(Logged("Report achievement progress gp.mission.01 100"));
            GameCenterManager.Logout();
            Assert.False(GameCenterManager.IsLoggedIn());
        }
    }
}

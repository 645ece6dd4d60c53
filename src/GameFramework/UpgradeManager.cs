/*
 * Persistent singleton that builds one Upgrade per type from the design-data upgrade sheet when it
 * wakes and answers questions about current, unlockable and affordable levels. Current levels live
 * in the saved GameState's UpgradeLevel list, where Upgrade's constructor adds any missing entry,
 * so GetCurrentUpgradeLevel and IncUpgradeLevel expect Awake to have loaded that type first. Hero
 * level is derived from saved experience through ExperienceHelper. Some methods reach the manager
 * through Instance, which creates it on demand.
 */
using System.Collections.Generic;
using System.Linq;
using DesignData;
using DataPipeline;
using StoreData;
using UnityEngine;

namespace GameFramework
{
    public class UpgradeManager : MonoBehaviour
    {
        private static UpgradeManager _instance;
        public static UpgradeManager Instance
        {
            get
            {
                // AddComponent runs Awake at once, which assigns _instance, so later reads return
                // that same component.
                return _instance ?? new GameObject("UpgradeManager (Singletone)").AddComponent<UpgradeManager>();
            }
        }
        public Dictionary<Upgrade.UpgradeType, Upgrade> Upgrades = new Dictionary<Upgrade.UpgradeType, Upgrade>();

        private void Awake()
        {
            // A later copy destroys its own GameObject, leaving the first instance, which survives
            // scene loads.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            Upgrades = new Dictionary<Upgrade.UpgradeType, Upgrade>();

            var sheet = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Upgrade>();

            // Each sheet line is one level of one upgrade, so the order of a type's lines in the
            // sheet sets its level numbering.
            for (byte i = 0; i < sheet.GetLineCount(); ++i)
            {
                var upgradeLine = sheet.Get(i);
                LoadUpgrade(Upgrades, upgradeLine);
            }
        }

        //получить уровень прокачки, без проверок доступности по уровню героя
        public static int GetCurrentUpgradeLevel(Upgrade.UpgradeType upgradeName)
        {
            // First throws if the type has no status entry yet.
            var currentLvl = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().UpgradeLevel
                .First(x => x.UpgradeName == upgradeName).UpgradeLevel;
            return currentLvl;
        }
		
        //получить самый высокий уровень прокачки, доступный по уровню героя
		public int GetAvailableUpgradeLevel(Upgrade.UpgradeType upgradeName)
		{
			var helper = new ExperienceHelper();
            var heroLevel = helper.GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool
                .Get<GameState>().Experience);
			var upgrade = GetUpgrade(upgradeName);
			var gradesCount = upgrade.GetGradesCount();
			// Scans levels in order and stops at the first whose requirement exceeds the hero
			// level. Example: requirements 1, 3, 6 and hero level 4 return 1; if level 0 is
			// already locked, -1 is clamped to 0.
			for(int i = 0; i < gradesCount; i++)
			{
				var requiredLevel = upgrade.GetRequiredHeroLevel(i);
				if(requiredLevel > heroLevel)
				{
					return Mathf.Clamp(i - 1, 0, gradesCount - 1);
				}
			}

			// Every level's requirement is met, so the last level is returned.
			return gradesCount - 1;
		}

        public static int IncUpgradeLevel(Upgrade.UpgradeType upgradeName)
        {
            var maxLevel = Instance.GetUpgrade(upgradeName).GetGradesCount() - 1;
            var upgradeStatus = StoreDataSingleton.GetInstance().StoreDataPool
                .Get<GameState>().UpgradeLevel.First(x => x.UpgradeName == upgradeName);
            // At the last level the value comes back unchanged and no sound plays; neither coins
            // nor hero level is checked here.
            if (upgradeStatus.UpgradeLevel >= maxLevel)
            {
                return upgradeStatus.UpgradeLevel;
            }

            SoundManager.PlaySound("New_Level_Achieved");
            // Increments the stored status object in place, which changes the saved GameState.
            return ++upgradeStatus.UpgradeLevel;
        }

        public Upgrade GetUpgrade(Upgrade.UpgradeType upgradeType)
        {
            return Upgrades[upgradeType];
        }

        private void LoadUpgrade(Dictionary<Upgrade.UpgradeType, Upgrade> upgrades, DesignData.Upgrade upgradeLine)
        {
            // Throws if the sheet holds a type name that is not an UpgradeType member.
            var upgradeType = (Upgrade.UpgradeType)System.Enum.Parse(typeof(Upgrade.UpgradeType), upgradeLine.UpgradeType, true);

            // The first row of a type creates its Upgrade, which also registers its saved status.
            if (!upgrades.ContainsKey(upgradeType))
            {
                upgrades.Add(upgradeType, new Upgrade(upgradeType));
            }
            var upg = upgrades[upgradeType];
            upg.AddInfo(upgradeLine);
        }

        public bool IsEnoughMoneyForUpgrade(Upgrade.UpgradeType type)
        {
            var upg = Instance.GetUpgrade(type);
            // GetNextCost clamps, so at max level this compares against the last level's cost.
            var cost = upg.GetNextCost();

            var coins = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Coins;

            return coins >= cost;
        }

        public bool IsUpgradeAvailable(Upgrade.UpgradeType type)
        {
            var helper = new ExperienceHelper();
            var heroLevel = helper.GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool
                .Get<GameState>().Experience);

            var upg = GetUpgrade(type);
            var nextLevel = upg.GetNextRequiredHeroLevel();
            var currentLevel = GetCurrentUpgradeLevel(type);

            // Needs both room to grow and a met requirement: with 5 rows and current level 4 the
            // result is false whatever the hero level.
            return currentLevel < upg.GetGradesCount() - 1 && heroLevel >= nextLevel;
        }

        public bool IsAnyUpgradeAvailable()
        {
            // Stops at the first type that can be upgraded.
            return (IsUpgradeAvailable(Upgrade.UpgradeType.Lives) ||
                 IsUpgradeAvailable(Upgrade.UpgradeType.Energy) ||
                 IsUpgradeAvailable(Upgrade.UpgradeType.Magnet) ||
                 IsUpgradeAvailable(Upgrade.UpgradeType.Rocket));
        }
    }
}

/*
 * Keeps the design rows for one upgrade type and answers cost, required hero level and value
 * questions for a given level, the current level or the next one. Rows are appended through
 * AddInfo in load order, so a row's list index is its level. The constructor adds a level-0 status
 * for the type to the saved GameState if none exists, which UpgradeManager.GetCurrentUpgradeLevel
 * relies on. Next-level lookups clamp to the last level, so at max level they return that level's
 * own data.
 */
using System.Collections.Generic;
using System.Linq;
using DesignData;
using DataPipeline;
using StoreData;
using UnityEngine;

namespace GameFramework
{
    public class Upgrade
    {
        /// <summary>
        /// Values start at 1; UpgradeManager parses these names case-insensitively from the design
        /// sheet.
        /// </summary>
        public enum UpgradeType
        {
            Lives = 1,
            Energy = 2,
            Rocket = 3,
            Magnet = 4
        }

        /// <summary>
        /// Matches the four UpgradeType members.
        /// </summary>
        public static int UpgradesCount = 4;

        public UpgradeType UpgradeTp { get; private set; }
        private readonly List<DesignData.Upgrade> UpgradeInfo;

        public Upgrade(UpgradeType upgType)
        {
            UpgradeTp = upgType;
            UpgradeInfo = new List<DesignData.Upgrade>();

            //если статуса прокачки ещё нет, создаём его с нулевым уровнем
            if (StoreDataSingleton.GetInstance().StoreDataPool
                .Get<GameState>().UpgradeLevel
                .FirstOrDefault(x => x.UpgradeName == upgType) == null)
            {
                StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().UpgradeLevel.Add(
                    new UpgradeStatus() { UpgradeLevel = 0, UpgradeName = upgType });
            }
        }

        public int GetGradesCount()
        {
            return UpgradeInfo.Count;
        }

        public int GetRequiredHeroLevel(int level)
        {
            return UpgradeInfo[level].RequiredHeroLevel;
        }

        public int GetCost(int level)
        {
            // Out-of-range levels are pulled to the ends: with 5 rows, level 7 reads row 4 and
            // level -1 reads row 0.
            level = Mathf.Clamp(level, 0, GetGradesCount() - 1);
            return UpgradeInfo[level].Cost;
        }

        public float GetValue(int level)
        {
            return UpgradeInfo[level].Value;
        }

        public int GetNextRequiredHeroLevel()
        {
            var lvl = UpgradeManager.GetCurrentUpgradeLevel(UpgradeTp);
            // Example: current level 4 of 5 rows gives 5, clamped back to 4.
            lvl = Mathf.Clamp(lvl + 1, 0, GetGradesCount() - 1);
            return GetRequiredHeroLevel(lvl);
        }

        public int GetNextCost()
        {
            var lvl = UpgradeManager.GetCurrentUpgradeLevel(UpgradeTp);
            lvl = Mathf.Clamp(lvl + 1, 0, GetGradesCount() - 1);
            return GetCost(lvl);
        }

        public float GetCurrentValue()
        {
            // Unlike the next-level getters, this index is not clamped.
            var lvl = UpgradeManager.GetCurrentUpgradeLevel(UpgradeTp);
            return GetValue(lvl);
        }

        public void AddInfo(DesignData.Upgrade upgLine)
        {
            UpgradeInfo.Add(upgLine);
        }
    }
}

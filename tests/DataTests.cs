/*
 * Checks the save pool and the design tables through TestWorld's helpers. Each test starts from
 * NewSave and changes State or a pool table. Where a value must survive, the test writes the pool
 * with Dump and reloads it with Restart before asserting.
 */
using System.Linq;
using GameFramework;
using StoreData;
using UnityEngine;
using Xunit;
using static Tests.TestWorld;

namespace Tests
{
    /// <summary>The save pool and the design tables.</summary>
    public class DataTests
    {
        [Fact]
        public void CleanPutsNewTablesInPlace()
        {
            NewSave();
            var pool = StoreDataSingleton.GetInstance().StoreDataPool;
            State.Coins = 50;
            pool.Get<SessionStats>().Blocks = 7;
            // Clean<T> resets just the SessionStats table; Coins, kept in State, stays at 50.
            pool.Clean<SessionStats>();
            Assert.Equal(0, pool.Get<SessionStats>().Blocks);
            Assert.Equal(50, State.Coins);

            // Clean with no type resets every table, so after Dump and Restart the values read
            // back are a new save's: 0 coins, 6 batteries and one skin.
            pool.Clean();
            pool.Dump();
            Restart();
            Assert.Equal(0, State.Coins);
            Assert.Equal(6, State.Battery);
            Assert.Single(State.Skins);
        }

        [Fact]
        public void ATableSavedUnderAnotherVersionStartsNew()
        {
            NewSave();
            State.Coins = 999;
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            // The recorded version changes only after the data is written, and on Restart the 999
            // coins read back as 0, so a table under another version is dropped.
            PlayerPrefs.SetInt("Default.GameState.Version", 3);
            Restart();
            Assert.Equal(0, State.Coins);
        }

        [Fact]
        public void EveryMissionRowNamesAMissionClassAndANewSaveStartsWithTheTutorial()
        {
            NewSave();
            var table = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Mission>();
            var classes = typeof(GameFramework.Mission).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(GameFramework.Mission)) && !t.IsAbstract).Select(t => t.Name).ToList();
            var ids = Enumerable.Range(0, table.GetLineCount()).Select(i => table.Get(i)).ToList();
            // Both sides are sorted, so equality means a one-to-one match: a row without a class,
            // a class without a row or a duplicated ID fails.
            Assert.Equal(classes.OrderBy(c => c), ids.Select(m => m.ID).OrderBy(c => c));
            Assert.Equal("MissionCompleteTutorial", ids[0].ID);
            Assert.All(ids, m => Assert.True(m.Required > 0 && m.ExpReward > 0 && m.CoinsReward > 0 && m.GooglePlayID != ""));

            var missions = MissionManager.Instance.MissionsOrderedList;
            // The manager keeps the table's row order, which is why the first row, the tutorial,
            // is the one unlocked and current.
            Assert.Equal(ids.Select(m => m.ID), missions.Select(m => m.ID));
            Assert.Equal(GameFramework.Mission.State.ActiveUnlocked, missions[0].CurrentState);
            Assert.All(missions.Skip(1), m => Assert.Equal(GameFramework.Mission.State.Locked, m.CurrentState));
            Assert.Same(missions[0], MissionManager.Instance.GetCurrentMission());
        }

        [Fact]
        public void UpgradeGradesFollowTheSheetFromLevelZero()
        {
            NewSave();
            var table = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Upgrade>();
            var rows = Enumerable.Range(0, table.GetLineCount()).Select(i => table.Get(i)).Where(r => r.UpgradeType == "Magnet").ToList();
            var magnet = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Magnet);
            Assert.Equal(rows.Count, magnet.GetGradesCount());
            for (int level = 0; level < rows.Count; level++)
            {
                Assert.Equal(level, rows[level].LevelOfUpgrade);
                Assert.Equal(rows[level].Cost, magnet.GetCost(level));
                Assert.Equal(rows[level].Value, magnet.GetValue(level));
            }
            // Pairing each row with the next checks that every step costs strictly more.
            Assert.True(rows.Zip(rows.Skip(1), (a, b) => b.Cost > a.Cost).All(x => x));
            // Levels out of range are clamped: -1 gives the level 0 cost and Count+3 gives the
            // last row's cost.
            Assert.Equal(rows[0].Cost, magnet.GetCost(-1));
            Assert.Equal(rows.Last().Cost, magnet.GetCost(rows.Count + 3));
            Assert.Equal(0, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Magnet));
            // A new save sits at Magnet level 0, so the next cost is row 1 and the current value
            // is row 0, while Lives starts at level 1.
            Assert.Equal(rows[1].Cost, magnet.GetNextCost());
            Assert.Equal(rows[0].Value, magnet.GetCurrentValue());
            Assert.Equal(1, UpgradeManager.GetCurrentUpgradeLevel(Upgrade.UpgradeType.Lives));

            var booster = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Booster>().Get(0);
            Assert.Equal(0.5f, booster.Value);
        }
    }
}

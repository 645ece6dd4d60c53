/*
 * Holds persistent game state and its defaults: currency, upgrade levels, mission states, free
 * booster counts, timer ticks, best distance and owned skins. Small serializable records hold
 * missions, upgrades and skins. GameStateHelper adds an extension that reports whether any free
 * booster is left.
 */
using System;
using System.Collections.Generic;
using DataPipeline.StoreData;
using static GameFramework.Mission;
using static GameFramework.Upgrade;
using UnityEngine;
namespace StoreData
{
    [Serializable]
    public class GameState:IVersion
    {
        public List<MissionStatus> MissionStatus=new List<MissionStatus>();
        /// <summary>
        /// New players start with Lives, Energy and Rocket at level 1 and Magnet at 0. These field
        /// initializers run before the constructor body.
        /// </summary>
        public List<UpgradeStatus> UpgradeLevel=new List<UpgradeStatus>{
        
                                           new UpgradeStatus{UpgradeName=UpgradeType.Lives,UpgradeLevel=1},
                                           new UpgradeStatus{UpgradeName=UpgradeType.Energy,UpgradeLevel=1},
                                           new UpgradeStatus{UpgradeName=UpgradeType.Rocket,UpgradeLevel=1},
                                           new UpgradeStatus{UpgradeName=UpgradeType.Magnet,UpgradeLevel=0}
                                       };
        public int Coins;
        public int Battery;
        public int XPLevel;
        public int Experience;

        public bool IsCoinMultiplierEnabled;

        public bool IsPlayerUseCheats;

        #region Boosters

        public int FreeBosterRapidReloadCount;
        public int FreeBosterStrongShieldCount;
        public int FreeBosterRegenerationCount;
        public int FreeBosterDeadlyDashCount;

        #endregion

        /// <summary>
        /// Stored as DateTime ticks, in 100-nanosecond units. The roulette time defaults to 0.
        /// </summary>
        public long LastRoulettePlayTime;
        public long LastDailyBonusPlayTime;

        #region Mission

        public int CurrentMissionSessionCount;

        #endregion

        #region AchievementCount
        public int BestDistance;
        #endregion

        #region SkinState
        public List<Skin> Skins;

        public int CurrentSkin;
        public int CurrentSkinVariation;
         
        #endregion

        /// <summary>
        /// A fresh state starts at XP level 1 with a battery of 6, one of each free booster, and a
        /// single owned skin (hero 0, variation 0) that is also selected.
        /// </summary>
        public GameState()
        {

            XPLevel = 1;
            FreeBosterRapidReloadCount = 1;
            FreeBosterStrongShieldCount = 1;
            FreeBosterRegenerationCount = 1;
            FreeBosterDeadlyDashCount = 1;
            Battery = 6;
            // Uses local time at creation, so a new state starts the daily bonus timer now rather
            // than at tick 0.
            LastDailyBonusPlayTime = DateTime.Now.Ticks;
			BestDistance = 0;
            CurrentSkin = 0;
            CurrentSkinVariation = 0;
            Skins = new List<Skin>{new Skin{ Hero = 0, Variation = 0 }};
        }

        public int GetVersion()
        {
            return 0;
        }
    }

    [Serializable]
    public class MissionStatus
    {
        public string MissionName;
        /// <summary>
        /// The State type comes from GameFramework.Mission through the static import.
        /// </summary>
        public State MissionState;
    }
    [Serializable]
    public class UpgradeStatus
    {
        public UpgradeType UpgradeName;
        public int UpgradeLevel;
    }

    [Serializable]
    public class Skin
    {
        public int Hero;
        public int Variation;
    }

    public static class GameStateHelper
    {
        public static bool HaveFreeBoosters(this GameState gameState)
        {
            // True when the four counts sum to more than zero. With the defaults of 1 each, the
            // sum is 4.
            return gameState.FreeBosterRapidReloadCount + gameState.FreeBosterStrongShieldCount +
                   gameState.FreeBosterRegenerationCount + gameState.FreeBosterDeadlyDashCount > 0;
        }
    }
}
